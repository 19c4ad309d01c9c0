/*
 * Drives CircuitControl with synthetic mouse input over the in-memory Circuit. It checks element
 * dragging, wiring, rubber-band selection, wheel zoom, element-control reload and hover reports.
 * SetUp places a at (0,0) and b at (192,0) and fixes zoom and pan so that client points are
 * circuit points. Each test then reads positions, wires, selection and the command names the
 * circuit recorded.
 */
using System.Drawing;
using System.Windows.Forms;
using NUnit.Framework;
using Pridaren.Controls.Circuits;

namespace PridarenControls.Tests
{
    public class CircuitControlTests
    {
        /// <summary>
        /// Recreated in SetUp, so each test starts with only a and b and an empty command list.
        /// </summary>
        private Circuit m_circuit;
        private Element m_a, m_b;
        private TestCircuitControl m_control;

        [SetUp]
        public void SetUp()
        {
            m_circuit = new Circuit();
            m_a = m_circuit.Add("a", 0, 0);
            m_b = m_circuit.Add("b", 192, 0);
            m_control = new TestCircuitControl(m_circuit);
            // client = circuit coordinates; an element is a circle of radius 32 from its position
            m_control.Zoom = 1;
            m_control.Pan = Point.Empty;
        }

        [TearDown]
        public void TearDown()
        {
            // Releases the control's window handle and child controls after each test.
            m_control.Dispose();
        }

        [Test]
        public void DraggingAnElementSnapsItToTheGridInOneStep()
        {
            // From a's centre (32,32), the drag moves by (70,40), and a is expected at (64,32).
            // Both moves are reported under one command name.
            m_control.Drag(new Point(32, 32), new Point(102, 72));
            Assert.AreEqual(new Point(64, 32), m_a.Position);
            Assert.AreEqual(new[] { "Drag Elements" }, m_circuit.Commands.ToArray());
            Assert.AreSame(m_a, m_circuit.Selection.LastSelected);
        }

        [Test]
        public void WiresAreDrawnReroutedAndDroppedByTheirEnds()
        {
            // from a's rim (its output) to b's rim (its input)
            m_control.Drag(new Point(62, 32), new Point(194, 32));
            // Rims sit 30 from centre: a's centre is (32,32), so 62 is on its right side; b's
            // centre is (224,32), so 194 is on its left side.
            Assert.AreEqual(1, m_circuit.Wires.Count);
            IWire wire = m_circuit.Wires[0];
            Assert.AreSame(m_a, wire.OutputElement);
            Assert.AreSame(m_b, wire.InputElement);

            // b's input takes one wire only: dragging from its rim moves the wire's end to c
            Element c = m_circuit.Add("c", 192, 128);
            // c's centre is (224,160), so (194,160) is on its left rim, the same side as b's
            // input.
            m_control.Drag(new Point(194, 32), new Point(194, 160));
            Assert.AreSame(c, wire.InputElement);
            Assert.AreEqual(1, m_circuit.Wires.Count);

            // an end dropped where no pin is removes the wire
            m_control.Drag(new Point(194, 160), new Point(120, 250));
            // Nothing lies at (120,250), so the dragged end finds no pin.
            Assert.AreEqual(0, m_circuit.Wires.Count);
            // Drawing, moving and dropping the wire each record one "Drag Connection".
            Assert.AreEqual(new[] { "Drag Connection", "Drag Connection", "Drag Connection" }, m_circuit.Commands.ToArray());
        }

        [Test]
        public void RubberBandSelectsTheElementsItTouches()
        {
            m_circuit.Selection.Set(m_a);
            // The band from (150,10) to (300,100) overlaps b's circle about (224,32) but not a's,
            // which ends at x 64. The earlier selection of a is replaced.
            m_control.Drag(new Point(150, 10), new Point(300, 100));
            Assert.AreEqual(new ICircuitObject[] { m_b }, m_circuit.Selection.GetSnapshot());
        }

        [Test]
        public void WheelZoomKeepsThePointUnderTheMouse()
        {
            m_control.Zoom = 0.5f;
            PointF before = m_control.ClientToGraph(new Point(100, 50));
            // A wheel delta of 1200 is expected to take the zoom from 0.5 to 1 about the mouse
            // point.
            m_control.Wheel(new Point(100, 50), 1200);
            Assert.AreEqual(1f, m_control.Zoom, 1e-4);
            PointF after = m_control.ClientToGraph(new Point(100, 50));
            // Allows 1.5 graph units of drift from integer pan rounding.
            Assert.AreEqual(before.X, after.X, 1.5);
            Assert.AreEqual(before.Y, after.Y, 1.5);
            m_control.Wheel(new Point(100, 50), 1200);
            // The second wheel step is cut short at the maximum zoom.
            Assert.AreEqual(1.3333f, m_control.Zoom, 1e-4, "zoom stops at MaxZoom");
        }

        [Test]
        public void ReloadReplacesTheElementControls()
        {
            // With WithControl set, GetElementControl returns a new Control, so the circuit
            // control has a child control for a.
            m_a.Type = new ElementType { WithControl = true };
            m_circuit.Reload();
            int count = m_control.Controls.Count;
            m_circuit.Reload();
            // An unchanged count after a second Reload shows that the old element controls were
            // replaced, not added to.
            Assert.AreEqual(count, m_control.Controls.Count);
        }

        [Test]
        public void HoverOverAnElementReportsItAndItsPin()
        {
            IElement hovered = null;
            IPin pin = null;
            m_control.ElementHover += (s, e) => { hovered = e.Object; pin = e.Part; };
            // (62,32) lies on a's rim, 30 right of its centre, where its pin is.
            m_control.Move(new Point(62, 32));
            var watch = System.Diagnostics.Stopwatch.StartNew();
            // The hover event is expected only after window messages run, so the test pumps them
            // for up to 3 seconds.
            while (hovered == null && watch.ElapsedMilliseconds < 3000)
                Application.DoEvents();
            Assert.AreSame(m_a, hovered);
            // Every pin of the test element type is the shared Circuit.Pin.
            Assert.AreSame(Circuit.Pin, pin);
        }
    }
}
