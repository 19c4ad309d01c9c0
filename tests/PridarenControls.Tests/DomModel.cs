/*
 * Test DOM model. An XSD describes statecharts, circuits and timelines; a loader registers the
 * schema and maps each complex type to an interface class. Those classes present DomObject
 * attributes and children through the control-facing interfaces. Only the first Load call does
 * work, writing the schema into a fresh temp folder, so Type and Read may be called first in any
 * test. Links such as transition targets and wire ends are stored as DomUri attributes and
 * resolved again on each read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;

using Pridaren.Controls.Circuits;
using Pridaren.Controls.Statecharts;
using Pridaren.Dom;
using Pridaren.Dom.Internal;

namespace PridarenControls.Tests
{
    /// <summary>A small schema of statecharts and circuits, and the classes the DOM gives for its types.</summary>
    public static class DomModel
    {
        /// <summary>
        /// Target namespace shared by the schema and every test document.
        /// </summary>
        public const string Ns = "urn:test:controls";

        /// <summary>
        /// A statechart holds states and a size defaulting to 100. A state base holds transitions
        /// and a name. A state adds nested statecharts, and a pseudo-state adds a kind defaulting
        /// to Start. Transitions and wires link states or elements through "from" and "to" URIs. A
        /// circuit lists its elements before its wires. timeline, statechart and circuit are the
        /// three possible root elements.
        /// </summary>
        public const string Xsd = @"<?xml version='1.0'?>
<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' xmlns='urn:test:controls' targetNamespace='urn:test:controls' elementFormDefault='qualified'>
  <xs:complexType name='statechartType'>
    <xs:sequence><xs:element name='state' type='stateBaseType' minOccurs='0' maxOccurs='unbounded'/></xs:sequence>
    <xs:attribute name='size' type='xs:int' default='100'/>
  </xs:complexType>
  <xs:complexType name='stateBaseType'>
    <xs:annotation><xs:appinfo><pridaren.dom.editors name='name'/></xs:appinfo></xs:annotation>
    <xs:sequence><xs:element name='transition' type='transitionType' minOccurs='0' maxOccurs='unbounded'/></xs:sequence>
    <xs:attribute name='name' type='xs:string'/>
  </xs:complexType>
  <xs:complexType name='stateType'><xs:complexContent><xs:extension base='stateBaseType'>
    <xs:sequence><xs:element name='statechart' type='statechartType' minOccurs='0' maxOccurs='unbounded'/></xs:sequence>
  </xs:extension></xs:complexContent></xs:complexType>
  <xs:complexType name='pseudoStateType'><xs:complexContent><xs:extension base='stateBaseType'>
    <xs:attribute name='kind' type='xs:string' default='Start'/>
  </xs:extension></xs:complexContent></xs:complexType>
  <xs:complexType name='transitionType'>
    <xs:attribute name='from' type='xs:anyURI'/>
    <xs:attribute name='to' type='xs:anyURI'/>
  </xs:complexType>
  <xs:complexType name='circuitType'>
    <xs:sequence>
      <xs:element name='element' type='elementType' minOccurs='0' maxOccurs='unbounded'/>
      <xs:element name='wire' type='wireType' minOccurs='0' maxOccurs='unbounded'/>
    </xs:sequence>
  </xs:complexType>
  <xs:complexType name='elementType'>
    <xs:annotation><xs:appinfo><pridaren.dom.editors name='name'/></xs:appinfo></xs:annotation>
    <xs:attribute name='name' type='xs:string'/>
  </xs:complexType>
  <xs:complexType name='wireType'>
    <xs:attribute name='from' type='xs:anyURI'/>
    <xs:attribute name='to' type='xs:anyURI'/>
  </xs:complexType>
  <xs:complexType name='timelineType'>
    <xs:sequence><xs:element name='event' type='eventType' minOccurs='0' maxOccurs='unbounded'/></xs:sequence>
  </xs:complexType>
  <xs:complexType name='eventType'><xs:attribute name='name' type='xs:string'/></xs:complexType>
  <xs:element name='timeline' type='timelineType'/>
  <xs:element name='statechart' type='statechartType'/>
  <xs:element name='circuit' type='circuitType'/>
</xs:schema>";

        /// <summary>
        /// Calls Load first, so a lookup works even before any document has been read.
        /// </summary>
        public static DomComplexType Type(string name)
        {
            Load();
            return DomSchemaRegistry.GetComplexType(new XmlQualifiedName(name, Ns));
        }

        /// <summary>Reads the document text into a collection of a new repository</summary>
        public static DomCollection Read(string text)
        {
            Load();
            // A new GUID name per call keeps documents from overwriting each other in the shared
            // folder.
            string path = Path.Combine(s_folder, Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, text);
            var repository = new DomRepository();
            // The collection is read from the file first, then added to the new repository.
            DomCollection collection = repository.ReadCollection(new Uri(path));
            repository.Add(collection);
            return collection;
        }

        private static void Load()
        {
            // s_folder marks that loading is done; only the first call gets past this.
            if (s_folder != null)
                return;
            // A GUID-suffixed folder keeps runs from sharing or clashing over files.
            s_folder = Path.Combine(Path.GetTempPath(), "PridarenControlsTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(s_folder);
            File.WriteAllText(Path.Combine(s_folder, "controls.xsd"), Xsd);
            // The resolver points at the folder, so the bare name "controls.xsd" in the next line
            // is found there.
            DomSchemaRegistry.SchemaResolver = new Pridaren.Utilities.FileStreamResolver(s_folder);
            DomSchemaRegistry.Load("controls.xsd");
            // Registers an XML persister under "xml", the extension Read gives its files.
            DomPersister.RegisterPersister(new DomXmlPersister("xml"));
            // These Type calls re-enter Load, which returns at once because s_folder is already
            // set above.
            DomInterfaceRegistry.RegisterInterface<DomStatechart>(Type("statechartType"));
            DomInterfaceRegistry.RegisterInterface<DomState>(Type("stateType"));
            DomInterfaceRegistry.RegisterInterface<DomPseudoState>(Type("pseudoStateType"));
            DomInterfaceRegistry.RegisterInterface<DomTransition>(Type("transitionType"));
            DomInterfaceRegistry.RegisterInterface<DomCircuit>(Type("circuitType"));
            DomInterfaceRegistry.RegisterInterface<DomElement>(Type("elementType"));
            DomInterfaceRegistry.RegisterInterface<DomWire>(Type("wireType"));
            DomInterfaceRegistry.RegisterInterface<DomTimeline>(Type("timelineType"));
            DomInterfaceRegistry.RegisterInterface<DomEvent>(Type("eventType"));
        }

        private static string s_folder;
    }

    public class DomStatechart : DomObjectInterface, IStatechart
    {
        public int Size
        {
            // The schema default of 100 applies when the attribute is absent.
            get => (int)InternalObject.GetAttribute("size");
            set => InternalObject.SetAttribute("size", value);
        }
        /// <summary>
        /// Null for a root statechart, which has no parent; a nested one gives the state that holds
        /// it.
        /// </summary>
        public IState Parent => InternalObject.Parent?.CreateInterface<IState>();
        /// <summary>
        /// Gives a new wrapper over the live "state" children on each access; the tests remove
        /// states through it.
        /// </summary>
        public IList<IStateBase> States => new DomObjectInterfaceList<IStateBase>(InternalObject.GetChildren("state"));
        /// <summary>
        /// Makes a detached transition DomObject that is not yet added to any state.
        /// </summary>
        public ITransition CreateTransition() => new DomObject(DomModel.Type("stateBaseType").GetChild("transition")).CreateInterface<ITransition>();
        public IStatechart CreateStatechart() => new DomObject(DomModel.Type("stateType").GetChild("statechart")).CreateInterface<IStatechart>();
    }

    public class DomStateBase : DomObjectInterface, IStateBase
    {
        public Point TopLeft { get; set; }
        /// <summary>
        /// Position and size live only in this interface object, not in DOM attributes; the size
        /// starts at 80 by 40.
        /// </summary>
        public Size Size { get; set; } = new Size(80, 40);
        public IStatechart Parent => InternalObject.Parent?.CreateInterface<IStatechart>();
        public IList<ITransition> OutgoingTransitions => new DomObjectInterfaceList<ITransition>(InternalObject.GetChildren("transition"));
    }

    public class DomState : DomStateBase, IState
    {
        public string Name
        {
            get => (string)InternalObject.GetAttribute("name");
            set => InternalObject.SetAttribute("name", value);
        }
        public IList<IStatechart> Statecharts => new DomObjectInterfaceList<IStatechart>(InternalObject.GetChildren("statechart"));
    }

    public class DomPseudoState : DomStateBase, IPseudoState
    {
        /// <summary>
        /// Parses the kind attribute by enum member name, e.g. "Start" (the default) or "Final".
        /// </summary>
        public PseudostateType Type => (PseudostateType)Enum.Parse(typeof(PseudostateType), (string)InternalObject.GetAttribute("kind"));
    }

    /// <summary>A transition is a child of the state it leaves; "from" and "to" name its states.</summary>
    public class DomTransition : DomObjectInterface, ITransition
    {
        /// <summary>
        /// Event, Guard and Action are held only here and are not written to the DOM.
        /// </summary>
        public string Event { get; set; }
        public string Guard { get; set; }
        public string Action { get; set; }
        public IStateBase FromState
        {
            get => State("from");
            set => InternalObject.SetAttribute("from", new DomUri(value.InternalObject));
        }
        public float FromPosition { get; set; }
        public IStateBase ToState
        {
            get => State("to");
            set => InternalObject.SetAttribute("to", new DomUri(value.InternalObject));
        }
        public float ToPosition { get; set; }

        /// <summary>
        /// Null when the attribute is missing, is not a DomUri, or does not resolve.
        /// </summary>
        private IStateBase State(string name) => (InternalObject.GetAttribute(name) as DomUri)?.Resolve()?.CreateInterface<IStateBase>();
    }

    public class DomCircuit : DomObjectInterface, ICircuit
    {
        public IList<IElement> Elements => new DomObjectInterfaceList<IElement>(InternalObject.GetChildren("element"));
        public IList<IWire> Wires => new DomObjectInterfaceList<IWire>(InternalObject.GetChildren("wire"));

        public IWire Connect(IElement outputElement, IPin outputPin, IElement inputElement, IPin inputPin)
        {
            // Both ends are set before AddChild, so the wire is complete when it is added.
            DomObject wire = InternalObject.CreateChild("wire");
            // Both ends must be Pridaren.Controls.Circuits.Element, which gives access to the
            // DomObject the URI points at.
            wire.SetAttribute("from", new DomUri(((Pridaren.Controls.Circuits.Element)outputElement).InternalObject));
            wire.SetAttribute("to", new DomUri(((Pridaren.Controls.Circuits.Element)inputElement).InternalObject));
            InternalObject.AddChild("wire", wire);
            return wire.CreateInterface<IWire>();
        }

        /// <summary>
        /// Removes through a fresh wrapper over the "wire" children.
        /// </summary>
        public void Disconnect(IWire wire) => Wires.Remove(wire);
    }

    public class DomElement : Pridaren.Controls.Circuits.Element
    {
        /// <summary>
        /// The name is read-only from the attribute, the type is always the shared StateType, and
        /// the position is kept only in this object.
        /// </summary>
        public override string Name => (string)InternalObject.GetAttribute("name");
        public override IElementType Type => Circuit.StateType;
        public override Point Position { get; set; }
        public override bool Hidden => false;
    }

    /// <summary>A wire from one element's only output to another's only input.</summary>
    public class DomWire : DomObjectInterface, IWire
    {
        public IElement OutputElement
        {
            get => End("from");
            set => InternalObject.SetAttribute("from", new DomUri(((Pridaren.Controls.Circuits.Element)value).InternalObject));
        }
        /// <summary>
        /// Both pins are fixed to Circuit.Pin, and setting them does nothing.
        /// </summary>
        public IPin OutputPin { get => Circuit.Pin; set { } }
        public IElement InputElement
        {
            get => End("to");
            set => InternalObject.SetAttribute("to", new DomUri(((Pridaren.Controls.Circuits.Element)value).InternalObject));
        }
        public IPin InputPin { get => Circuit.Pin; set { } }
        public string Label { get; set; }

        /// <summary>
        /// Null when the end attribute is missing or does not resolve to an element.
        /// </summary>
        private IElement End(string name) => (InternalObject.GetAttribute(name) as DomUri)?.Resolve()?.CreateInterface<IElement>();
    }

    /// <summary>
    /// These carry no members; they exist so the timeline types have interface classes to register.
    /// </summary>
    public class DomTimeline : DomObjectInterface, Pridaren.Controls.Timelines.ITimeline
    {
    }

    public class DomEvent : DomObjectInterface, Pridaren.Controls.Timelines.IEvent
    {
    }
}
