/*
 * Drives a statechart control with synthetic left-button drags and checks the in-memory chart it
 * edits. Each test gets a fresh chart with states a at (0,0) and b at (200,0), both 100×60, and a
 * control built over that chart. The tests check moving, resizing, dropping into composite regions
 * under a pan offset, and drawing or re-ending transitions. The document's Commands list records
 * each logical command the control issues, in order.
 */
using System.Drawing;
using NUnit.Framework;
using Pridaren.Controls.Statecharts;

namespace PridarenControls.Tests
{
    public class StatechartControlTests
    {
        /// <summary>
        /// Recreated in SetUp, so no test sees another test's edits.
        /// </summary>
        private Chart m_chart;
        private State m_a, m_b;
        private TestStatechartControl m_control;

        [SetUp]
        public void SetUp()
        {
            m_chart = new Chart();
            m_a = m_chart.Top.Add("a", 0, 0, 100, 60);
            m_b = m_chart.Top.Add("b", 200, 0, 100, 60);
            m_control = new TestStatechartControl(m_chart);
        }

        [TearDown]
        public void TearDown()
        {
            // The control is a WinForms control, so it is disposed after every test.
            m_control.Dispose();
        }

        [Test]
        public void StatesMoveAndResizeInOneStepEach()
        {
            // The drag offset is (20,100), so a's top-left moves from (0,0) to (20,100).
            m_control.Drag(new Point(50, 40), new Point(70, 140));
            Assert.AreEqual(new Point(20, 100), m_a.TopLeft);
            // After the move, a spans (20,100) to (120,160), so this drag starts on its
            // bottom-right corner; adding the offset (40,30) to 100×60 gives 140×90.
            m_control.Drag(new Point(120, 160), new Point(160, 190));
            Assert.AreEqual(new Size(140, 90), m_a.Size);
            // Each gesture should reach the document as exactly one named logical command.
            Assert.AreEqual(new[] { "Drag States", "Resize State" }, m_chart.Commands.ToArray());
        }

        [Test]
        public void StateDroppedInACompositeStateMovesIntoItsRegion()
        {
            // The composite c spans y 100 to 250, so the drop point (150,200) lies inside it.
            State composite = m_chart.Top.Add("c", 0, 100, 300, 150);
            var region = new Region(composite);
            composite.Statecharts.Add(region);
            // The offset is (-100,160), taking b's top-left from (200,0) to (100,160); the
            // assertion below expects that position unchanged after reparenting.
            m_control.Drag(new Point(250, 40), new Point(150, 200));
            CollectionAssert.AreEqual(new[] { m_b }, region.States);
            CollectionAssert.DoesNotContain(m_chart.Top.States, m_b);
            Assert.AreEqual(new Point(100, 160), m_b.TopLeft);
        }

        [Test]
        public void StateDroppedInAPannedViewMovesIntoTheRegionUnderThePointer()
        {
            State composite = m_chart.Top.Add("c", 0, 100, 300, 150);
            var region = new Region(composite);
            composite.Statecharts.Add(region);
            State d = m_chart.Top.Add("d", 350, 150, 100, 60);
            // chart (x, y) is at client (x, y - 100)
            m_control.Pan = new Point(0, -100);
            // With the pan, client (380,80) is chart (380,180), inside d at 350..450 by 150..210,
            // and the drop at client (150,60) is chart (150,160), inside c.
            m_control.Drag(new Point(380, 80), new Point(150, 60));
            CollectionAssert.AreEqual(new[] { d }, region.States);
            // The drop must reuse c's existing region and not add another one.
            Assert.AreEqual(1, composite.Statecharts.Count);
        }

        [Test]
        public void TransitionsAreDrawnBetweenBordersAndTheirEndsMoved()
        {
            // from a's right side to b's left side
            m_control.Drag(new Point(100, 30), new Point(200, 30));
            // The transition just drawn is expected to be the last selected object.
            var transition = (ITransition)m_chart.Selection.LastSelected;
            Assert.AreSame(m_a, transition.FromState);
            Assert.AreSame(m_b, transition.ToState);
            Assert.AreEqual(1.5f, transition.FromPosition, 0.01f);
            Assert.AreEqual(3.5f, transition.ToPosition, 0.01f);
            CollectionAssert.AreEqual(new[] { transition }, m_a.OutgoingTransitions);

            // its end dragged onto a's bottom, then dropped on empty space, which removes it
            m_control.Drag(new Point(200, 30), new Point(50, 60));
            // Dropping the end on a's bottom edge at y 60 makes a both source and target.
            Assert.AreSame(m_a, transition.ToState);
            Assert.AreEqual(2.5f, transition.ToPosition, 0.01f);
            // (400,250) lies outside both a and b.
            m_control.Drag(new Point(50, 60), new Point(400, 250));
            Assert.IsEmpty(m_a.OutgoingTransitions);
        }
    }
}
