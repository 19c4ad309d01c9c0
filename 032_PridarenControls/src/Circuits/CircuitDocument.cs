/*
 * Keeps a circuit's DOM tree and each element's wire lists in step, and turns DOM change
 * notifications into typed element and wire events for the circuit control and other listeners.
 * Each element holds Inputs and Outputs lists that the DOM does not store. Reload rebuilds them
 * from every wire of the root circuit and its sub-circuits, and the child, attribute and reload
 * handlers patch them as wires and elements come and go or as a wire's end is repointed. The
 * handlers react only to objects in MasterCollection, and both constructors create the selection
 * adaptors before Reload, which clears them.
 */
using System;
using System.Collections.Generic;

using Pridaren.Editors.Commands;
using Pridaren.Editors.Selection;
using Pridaren.Collections;
using Pridaren.Dom;
using Pridaren.Dom.Editors;

namespace Pridaren.Controls.Circuits
{
    public partial class CircuitDocument : DomDocument, ICircuitDocument
    {
        /// <summary>
        /// Builds its own CircuitControl from the given style, while the second constructor reuses
        /// a control the caller supplies.
        /// </summary>
        public CircuitDocument(DomCollection collection, CircuitStyle style, DomDocumentEditor editor)
            : base(collection, editor)
        {
            // Both adaptors are typed views over the same underlying Selection, and they must
            // exist before Reload because Reload clears them.
            m_elementSelection = new DomSelectionAdaptor<IElement>(Selection);
            m_wireSelection = new DomSelectionAdaptor<IWire>(Selection);
            RaiseObjectEvents();

            // Reload runs before the control is created or assigned, so the element wire lists are
            // already built when the control first gets the document.
            Reload();

            m_circuitControl = new CircuitControl(this, style);
            // The control's caption is the document's path name.
            m_circuitControl.Text = PathName;
        }

        /// <summary>
        /// Set-up matches the first constructor, except that the control is taken as given and only
        /// its Text is overwritten.
        /// </summary>
        public CircuitDocument(DomCollection collection, DomDocumentEditor editor, CircuitControl circuitControl)
            :base(collection, editor)
        {
            m_elementSelection = new DomSelectionAdaptor<IElement>(Selection);
            m_wireSelection = new DomSelectionAdaptor<IWire>(Selection);
            RaiseObjectEvents();

            Reload();

            m_circuitControl = circuitControl;
            m_circuitControl.Text = PathName;
        }

        public override System.Windows.Forms.Control Control
        {
            get { return m_circuitControl; }
        }

        public CircuitControl CircuitControl
        {
            get { return m_circuitControl; }
        }

        public ICircuit Circuit
        {
            get { return m_circuit; }
        }

        public Multiselection<IElement> ElementSelection
        {
            get { return m_elementSelection; }
        }

        public Multiselection<IWire> WireSelection
        {
            get { return m_wireSelection; }
        }

        /// <summary>
        /// Runs the delegate through the document's Recorder under the given name, so the edits it
        /// makes are recorded as one logical command.
        /// </summary>
        public void DoLogicalCommand(System.Threading.ThreadStart command, string name)
        {
            Recorder.DoLogicalCommand(command, name);
        }

        #region ICircuitDocument Members

        /// <summary>
        /// Each event is raised with index -1 and with the item passed as both arguments, and only
        /// for objects in MasterCollection.
        /// </summary>
        public event EventHandler<Editors.Models.ItemInsertedEventArgs<IElement>> ElementInserted;
        public event EventHandler<Editors.Models.ItemRemovedEventArgs<IElement>> ElementRemoved;
        public event EventHandler<Editors.Models.ItemChangedEventArgs<IElement>> ElementChanged;

        public event EventHandler<Editors.Models.ItemInsertedEventArgs<IWire>> WireInserted;
        public event EventHandler<Editors.Models.ItemRemovedEventArgs<IWire>> WireRemoved;
        public event EventHandler<Editors.Models.ItemChangedEventArgs<IWire>> WireChanged;

        /// <summary>
        /// Raised after the wire lists have been rebuilt on a collection reload, with the reload's
        /// CollectionEventArgs as its argument.
        /// </summary>
        public event EventHandler Reloaded;

        #endregion

        /// <summary>
        /// Besides raising a change event, this keeps element wire lists correct when a wire
        /// attribute holding a DomUri is repointed. The old value's element loses the wire and the
        /// new value's element gains it, in Outputs if that element is now the wire's OutputElement
        /// and in Inputs otherwise. Example: a wire's output end moves from A to C. A holds the
        /// wire in Outputs and is no longer OutputElement, so the wire leaves A.Outputs, and C now
        /// equals OutputElement, so it joins C.Outputs.
        /// </summary>
        protected override void OnAttributeChanged(object sender, AttributeEventArgs e)
        {
            if (e.DomObject.Collection == MasterCollection)
            {
                IWire wire = e.DomObject.CreateInterface<IWire>();
                if (wire != null)
                {
                    // Attribute values that are not a DomUri, or that do not resolve to an
                    // element, leave every wire list unchanged.
                    DomUri uri = e.OldValue as DomUri;
                    if (uri != null)
                    {
                        DomObject domObject = uri.ResolvedObject;
                        if (domObject != null)
                        {
                            IElement element = domObject.CreateInterface<IElement>();
                            if (element != null)
                            {
                                // The wire's attributes already hold the new value, so the old
                                // element is an output end only if it holds the wire in Outputs
                                // and is no longer the current output element.
                                if (wire.OutputElement != element && element.Outputs.Contains(wire))
                                {
                                    element.Outputs.Remove(wire);
                                }
                                else
                                {
                                    element.Inputs.Remove(wire);
                                }
                            }
                        }
                    }
                    uri = e.NewValue as DomUri;
                    if (uri != null)
                    {
                        DomObject domObject = uri.ResolvedObject;
                        if (domObject != null)
                        {
                            IElement element = domObject.CreateInterface<IElement>();
                            if (element != null)
                            {
                                if (wire.OutputElement == element)
                                {
                                    element.Outputs.Add(wire);
                                }
                                else
                                {
                                    element.Inputs.Add(wire);
                                }
                            }
                        }
                    }
                }

                // Raised for every attribute change in MasterCollection, whether or not the object
                // is a wire.
                DomObjectChanged(e.DomObject);
            }
        }

        protected override void OnValueChanged(object sender, ValueEventArgs e)
        {
            if (e.DomObject.Collection == MasterCollection)
            {
                DomObjectChanged(e.DomObject);
            }
        }

        /// <summary>
        /// An element gets its empty wire lists before ElementInserted fires, and a wire is added
        /// to its end elements' lists before WireInserted fires. Children that are neither are
        /// ignored.
        /// </summary>
        protected override void OnChildInserted(object sender, ChildEventArgs e)
        {
            if (e.Parent.Collection == MasterCollection)
            {
                IElement element = e.NewChild.CreateInterface<IElement>();
                if (element != null)
                {
                    AddElement(element);

                    if (ElementInserted != null)
                    {
                        ElementInserted(this, new Editors.Models.ItemInsertedEventArgs<IElement>(-1, element, element));
                    }
                }
                else
                {
                    // This is tried only when the child is not an element, so an object exposing
                    // both interfaces is handled as an element.
                    IWire wire = e.NewChild.CreateInterface<IWire>();
                    if (wire != null)
                    {
                        AddWire(wire);
                        if (WireInserted != null)
                        {
                            WireInserted(this, new Editors.Models.ItemInsertedEventArgs<IWire>(-1, wire, wire));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// RemoveElement detaches the element's wires before ElementRemoved is raised.
        /// </summary>
        protected override void OnChildRemoved(object sender, ChildEventArgs e)
        {
            if (e.Parent.Collection == MasterCollection)
            {
                IElement element = e.OldChild.CreateInterface<IElement>();
                if (element != null)
                {
                    RemoveElement(element);

                    if (ElementRemoved != null)
                    {
                        ElementRemoved(this, new Editors.Models.ItemRemovedEventArgs<IElement>(-1, element, element));
                    }
                }
                else
                {
                    IWire wire = e.OldChild.CreateInterface<IWire>();
                    if (wire != null)
                    {
                        RemoveWire(wire);
                        if (WireRemoved != null)
                        {
                            WireRemoved(this, new Editors.Models.ItemRemovedEventArgs<IWire>(-1, wire, wire));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only a reload of this document's own collection rebuilds state, and Reload finishes
        /// before listeners hear Reloaded.
        /// </summary>
        protected override void OnCollectionReloaded(object sender, CollectionEventArgs e)
        {
            if (e.OldCollection == MasterCollection)
            {
                Reload();
                if (Reloaded != null)
                {
                    Reloaded(this, e);
                }
            }
        }

        /// <summary>
        /// Re-reads the root circuit and clears both selections, which may refer to old objects. It
        /// then rebuilds element wire lists for the root circuit and, when the root is
        /// hierarchical, for each sub-circuit.
        /// </summary>
        private void Reload()
        {
            m_circuit = MasterCollection.RootDomObject.CreateInterface<ICircuit>();

            ElementSelection.Clear();
            WireSelection.Clear();

            // The root circuit is loaded first, then each sub-circuit, all into the same
            // per-element lists.
            Reload(m_circuit);

            IHierarchicalCircuit hierarchy = MasterCollection.RootDomObject.CreateInterface<IHierarchicalCircuit>();
            if (hierarchy != null)
            {
                foreach (ISubCircuit subCircuit in hierarchy.SubCircuits)
                {
                    Reload(subCircuit);
                }
            }
        }

        /// <summary>
        /// Nulling each element's lists before AddElement forces fresh empty lists, so wires from
        /// an earlier load are not counted twice. Wires are added back only after every element has
        /// been reset.
        /// </summary>
        private void Reload(ICircuit circuit)
        {
            foreach (IElement element in circuit.Elements)
            {
                Element e = (Element)element;
                e.Inputs = null;
                e.Outputs = null;
                AddElement(element);
            }

            foreach (IWire wire in circuit.Wires)
            {
                AddWire(wire);
            }
        }

        /// <summary>
        /// Element is checked before wire, so one DOM object raises at most one change event, and
        /// objects of any other kind raise none.
        /// </summary>
        private void DomObjectChanged(DomObject domObject)
        {
            IElement element = domObject.CreateInterface<IElement>();
            if (element != null)
            {
                if (ElementChanged != null)
                {
                    ElementChanged(this, new Editors.Models.ItemChangedEventArgs<IElement>(-1, element, element));
                }
            }
            else
            {
                IWire wire = domObject.CreateInterface<IWire>();
                if (wire != null)
                {
                    if (WireChanged != null)
                    {
                        WireChanged(this, new Editors.Models.ItemChangedEventArgs<IWire>(-1, wire, wire));
                    }
                }
            }
        }

        /// <summary>
        /// Gives an element empty Inputs and Outputs only when it has none yet, so calling it again
        /// keeps existing wires. It casts to Element, so every IElement passed here must be that
        /// class.
        /// </summary>
        private void AddElement(IElement element)
        {
            Element e = (Element)element;

            if (e.Inputs == null)
            {
                e.Inputs = new List<IWire>();
                e.Outputs = new List<IWire>();
            }
        }

        /// <summary>
        /// Deletes every wire attached to the element from the DOM, then sets the element's lists
        /// to null.
        /// </summary>
        private void RemoveElement(IElement element)
        {
            // Inputs and Outputs are copied into a separate list first, because removing a wire
            // from the DOM can run OnChildRemoved and RemoveWire, which edit those same lists
            // during the loop.
            List<IWire> connectedWires = new List<IWire>(element.Inputs);
            connectedWires.AddRange(element.Outputs);
            foreach (IWire wire in connectedWires)
            {
                // Removes from whichever circuit holds the wire, top-level or sub-circuit.
                m_circuit.Wires.Remove(wire);
                // The hierarchy is looked up again from the root DOM object for each wire.
                IHierarchicalCircuit hierarchy = MasterCollection.RootDomObject.CreateInterface<IHierarchicalCircuit>();
                if (hierarchy != null)
                {
                    foreach (ISubCircuit subCircuit in hierarchy.SubCircuits)
                    {
                        subCircuit.Wires.Remove(wire);
                    }
                }
            }

            // Null lists mark the element as detached, and RemoveWire checks for null so a later
            // removal of a wire touching this element does not fail.
            Element e = (Element)element;
            e.Inputs = null;
            e.Outputs = null;
        }

        /// <summary>
        /// Adds the wire to its InputElement's Inputs and its OutputElement's Outputs. It first
        /// makes sure both ends have lists, even if the wire arrives before its elements were seen.
        /// </summary>
        private void AddWire(IWire wire)
        {
            AddElement(wire.InputElement);
            Element inputElement = (Element)wire.InputElement;
            inputElement.Inputs.Add(wire);

            AddElement(wire.OutputElement);
            Element outputElement = (Element)wire.OutputElement;
            outputElement.Outputs.Add(wire);
        }

        /// <summary>
        /// Either end may already have null lists after RemoveElement, so each removal is guarded.
        /// </summary>
        private void RemoveWire(IWire wire)
        {
            Element inputElement = (Element)wire.InputElement;
            if (inputElement.Inputs != null)
            {
                inputElement.Inputs.Remove(wire);
            }
            Element outputElement = (Element)wire.OutputElement;
            if (outputElement.Outputs != null)
            {
                outputElement.Outputs.Remove(wire);
            }
        }

        private DomSelectionAdaptor<IElement> m_elementSelection;
        private DomSelectionAdaptor<IWire> m_wireSelection;

        /// <summary>
        /// Holds the root circuit read in Reload, and RemoveElement deletes wires from it.
        /// </summary>
        private ICircuit m_circuit;

        private CircuitControl m_circuitControl;
    }
}
