/*
 * Checks the DOM-backed statechart, circuit and timeline documents, built from XML through
 * DomModel. Open registers each document with DomEditorContext, as an editor would, and remembers
 * it for TearDown to close. The tests check how transitions and wires follow moves and removals,
 * how the control-side selection maps to the document's path selection, the statechart popup
 * commands, timeline event reports and selection, and the validator's rules.
 */
using System.Collections.Generic;
using System.Drawing;
using NUnit.Framework;
using Pridaren.Collections;
using Pridaren.Controls.Circuits;
using Pridaren.Controls.Statecharts;
using Pridaren.Controls.Timelines;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Commands;

namespace PridarenControls.Tests
{
    public class DocumentTests
    {
        /// <summary>
        /// The document the current test opened, or null; TearDown closes it.
        /// </summary>
        private DomEditorContext m_context;

        /// <summary>Opens the document as its editor would, so that it hears its collection's changes.</summary>
        private T Open<T>(T document) where T : DomEditorContext
        {
            DomEditorContext.OpenContext(document);
            m_context = document;
            return document;
        }

        [TearDown]
        public void TearDown()
        {
            if (m_context != null)
                DomEditorContext.CloseContext(m_context);
            // Cleared so that a later test which opens nothing does not close this document again.
            m_context = null;
        }

        /// <summary>
        /// A start pseudo-state with a transition to a, states a and b (b also goes to a), and c
        /// holding one empty nested statechart. Each transition is a child of the state it leaves,
        /// and "#name" refers to a state by name.
        /// </summary>
        private const string Chart = @"<?xml version='1.0'?>
<statechart xmlns='urn:test:controls' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'>
  <state xsi:type='pseudoStateType' name='start'><transition from='#start' to='#a'/></state>
  <state xsi:type='stateType' name='a'/>
  <state xsi:type='stateType' name='b'><transition from='#b' to='#a'/></state>
  <state xsi:type='stateType' name='c'><statechart/></state>
</statechart>";

        /// <summary>
        /// Elements x, y and z, with one wire from x to y.
        /// </summary>
        private const string Wires = @"<?xml version='1.0'?>
<circuit xmlns='urn:test:controls'><element name='x'/><element name='y'/><element name='z'/><wire from='#x' to='#y'/></circuit>";

        [Test]
        public void DeletingAStateDropsTransitionsIntoItButMovingOneKeepsThem()
        {
            var document = Open(new StatechartDocument(DomModel.Read(Chart), new StatechartRenderer(SystemFonts.DefaultFont), null));
            IStatechartDocument chart = document;
            IList<IStateBase> states = chart.Root.States;
            // Indexes follow document order: start, a, b, c.
            IStateBase start = states[0], a = states[1], b = states[2];
            IStatechart region = states[3].As<IState>().Statecharts[0];

            Assert.AreSame(a, start.OutgoingTransitions[0].ToState);
            // Moves b into c's nested statechart; b's transition to a must still resolve after the
            // move.
            chart.ReparentStates(new[] { b }, region);
            Assert.AreSame(region, b.Parent);
            Assert.AreSame(a, b.OutgoingTransitions[0].ToState);

            var removed = new List<IStatechartObject>();
            chart.ObjectRemoved += (s, e) => removed.Add(e.Item);
            // Removing a is expected to drop the transitions into it from start and from b, and to
            // report a itself first through ObjectRemoved.
            states.Remove(a);
            Assert.IsEmpty(start.OutgoingTransitions);
            Assert.IsEmpty(b.OutgoingTransitions);
            Assert.AreSame(a, removed[0]);
        }

        [Test]
        public void TheControlsSelectionIsTheDocumentsSelection()
        {
            var document = Open(new StatechartDocument(DomModel.Read(Chart), new StatechartRenderer(SystemFonts.DefaultFont), null));
            IStatechartDocument chart = document;
            IStateBase b = chart.Root.States[2];
            chart.Selection.Set(b);
            // Selecting through the chart shows up as a document path ending in b's DomObject, and
            // as b in StateSelection.
            Assert.AreSame(b.InternalObject, document.Selection.LastSelected.Last);
            Assert.AreSame(b, document.StateSelection.LastSelected);

            // The reverse direction: a path set on the document becomes state a in the chart's
            // selection.
            document.Selection.Set(new Path<DomObject>(chart.Root.States[1].InternalObject.GetPath()));
            Assert.AreSame(chart.Root.States[1], chart.Selection.LastSelected);
        }

        [Test]
        public void WiresStayInTheirElementsListsAsTheyChange()
        {
            var document = Open(new CircuitDocument(DomModel.Read(Wires), new FsmCircuitStyle(SystemFonts.DefaultFont), null));
            ICircuitDocument circuitDocument = document;
            ICircuit circuit = circuitDocument.Circuit;
            IElement x = circuit.Elements[0], y = circuit.Elements[1], z = circuit.Elements[2];
            IWire wire = circuit.Wires[0];
            CollectionAssert.AreEqual(new[] { wire }, x.Outputs);
            CollectionAssert.AreEqual(new[] { wire }, y.Inputs);

            var inserted = new List<ICircuitObject>();
            circuitDocument.ObjectInserted += (s, e) => inserted.Add(e.Item);
            // Circuit.Pin is only a placeholder for the DOM circuit, whose wires report
            // Circuit.Pin for both ends anyway.
            IWire second = circuit.Connect(y, Circuit.Pin, z, Circuit.Pin);
            CollectionAssert.AreEqual(new[] { second }, inserted);
            CollectionAssert.AreEqual(new[] { second }, z.Inputs);

            // Retargeting the input end moves the wire from y's inputs to z's.
            wire.InputElement = z;
            Assert.IsEmpty(y.Inputs);
            CollectionAssert.AreEquivalent(new[] { wire, second }, z.Inputs);

            // an element's removal takes its wires with it
            circuit.Elements.Remove(z);
            // Both wires ended in z, so both go, and x's only output goes with them.
            Assert.IsEmpty(circuit.Wires);
            Assert.IsEmpty(x.Outputs);
        }

        [Test]
        public void MovingAWiresOutputEndTakesItFromTheOldElementsOutputs()
        {
            var document = Open(new CircuitDocument(DomModel.Read(Wires), new FsmCircuitStyle(SystemFonts.DefaultFont), null));
            ICircuit circuit = ((ICircuitDocument)document).Circuit;
            IElement x = circuit.Elements[0], z = circuit.Elements[2];
            IWire wire = circuit.Wires[0];
            // The same rule for the output end: x loses the wire and z gains it.
            wire.OutputElement = z;
            Assert.IsEmpty(x.Outputs);
            CollectionAssert.AreEqual(new[] { wire }, z.Outputs);
        }

        /// <summary>
        /// Adds nothing to DomEditor; an instance is passed to the commands.
        /// </summary>
        private class Editor : DomEditor
        {
        }

        private class Commands : StatechartCommands
        {
            /// <summary>
            /// Opens the protected DoCommand to the test, always passing true as its third
            /// argument.
            /// </summary>
            public bool Do(object tag, DomEditor editor) => DoCommand(tag, editor, true);
        }

        [Test]
        public void CommandsAddAStatechartToTheSelectedStateAndDeleteEmptyOnes()
        {
            var document = Open(new StatechartDocument(DomModel.Read(Chart), new StatechartRenderer(SystemFonts.DefaultFont), null));
            var editor = new Editor();
            editor.Rebind();
            IState a = ((IStatechartDocument)document).Root.States[1].As<IState>();
            document.Selection.Set(new Path<DomObject>(a.InternalObject.GetPath()));
            var commands = new Commands();
            object[] tags = new List<object>(commands.GetPopupCommandTags(null, a.InternalObject)).ToArray();
            // Going by the calls below, the first tag adds a statechart to a and the second
            // deletes an empty one.
            Assert.AreEqual(2, tags.Length);

            Assert.IsTrue(commands.Do(tags[0], editor));
            Assert.AreEqual(1, a.Statecharts.Count);
            // The expected 32 differs from the schema default of 100 for size.
            Assert.AreEqual(32, a.Statecharts[0].Size);
            Assert.IsTrue(commands.Do(tags[1], editor));
            Assert.IsEmpty(a.Statecharts);
            // Once a has no statecharts, the delete command returns false.
            Assert.IsFalse(commands.Do(tags[1], editor), "nothing left to delete");
        }

        [Test]
        public void TimelineDocumentReportsItsEventsAndSelectsThem()
        {
            var document = Open(new TimelineDocument(DomModel.Read("<timeline xmlns='urn:test:controls'/>"), null, null));
            Assert.IsInstanceOf<DomTimeline>(document.Timeline);
            var inserted = new List<DomObject>();
            document.ObjectInserted += (s, e) => inserted.Add(e.Item);
            DomObject root = document.MasterCollection.RootDomObject;
            DomObject ev = root.CreateChild("event");
            // The child is created outside, added inside the logical command, and is expected to
            // be reported once.
            document.DoLogicalCommand(() => root.AddChild("event", ev), "Add Event");
            CollectionAssert.AreEqual(new[] { ev }, inserted);

            document.Select(ev.CreateInterface<IEvent>() as IDomObjectInterface);
            // AreSame against a second CreateInterface call, so the same interface object is
            // expected for the same DomObject.
            Assert.AreSame(ev.CreateInterface<IEvent>(), document.SelectedEvents.LastSelected);
        }

        [Test]
        public void ValidatorAllowsOneStartFinalOrHistoryAStatechartAndNothingOutOfFinal()
        {
            DomCollection collection = DomModel.Read(Chart);
            // Subscribing before any edit lets the validator see the additions below.
            new StatechartValidator().Subscribe(collection.Repository);
            DomObject root = collection.RootDomObject;
            // Its kind defaults to Start, and the chart already has one start, so adding this one
            // must throw.
            DomObject start = new DomObject(root.Type.GetChild("state"), DomModel.Type("pseudoStateType"));
            Assert.Throws<InvalidCommandException>(() => root.AddChild("state", start));

            DomObject final = new DomObject(root.Type.GetChild("state"), DomModel.Type("pseudoStateType"));
            final.SetAttribute("kind", "Final");
            // A final state is accepted, but a transition leaving it, with "from" pointing at
            // final itself, must be refused.
            root.AddChild("state", final);
            DomObject transition = final.CreateChild("transition");
            transition.SetAttribute("from", new DomUri(final));
            Assert.Throws<InvalidCommandException>(() => final.AddChild("transition", transition));
        }
    }
}
