/*
 * Checks the curve control: painting after the plot area has shrunk to nothing, dragging a control
 * point while X order is kept, and rubber-band selection. Curve, Channel and Point implement the
 * curve interfaces over plain lists. TestCurveControl feeds left-button drags and paint calls
 * straight into the protected handlers.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NUnit.Framework;
using Pridaren.Controls.Curves;

namespace PridarenControls.Tests
{
    public class CurveControlTests
    {
        private class Curve : ICurve
        {
            public string Name => "speed";
            public List<IChannel> Channels = new List<IChannel>();
            /// <summary>
            /// Returns the live list, so channels added after assignment are seen.
            /// </summary>
            public IList<IChannel> GetChannels() => Channels;
        }

        private class Channel : IChannel
        {
            public string Name => "x";
            public string XLabel => "time";
            public string YLabel => "value";
            public IList<IControlPoint> ControlPoints { get; } = new List<IControlPoint>();
            public bool Dirty { get; set; }
            /// <summary>
            /// Makes a point without inserting it; only InsertControlPoint and RemoveControlPoint
            /// change the list.
            /// </summary>
            public IControlPoint CreateControlPoint(float x, float y) => new Point { X = x, Y = y };
            public void InsertControlPoint(int index, IControlPoint point) => ControlPoints.Insert(index, point);
            public void RemoveControlPoint(IControlPoint point) => ControlPoints.Remove(point);
        }

        /// <summary>
        /// This name hides System.Drawing.Point inside the test class, so client points are written
        /// fully qualified.
        /// </summary>
        private class Point : IControlPoint
        {
            public float X { get; set; }
            public float Y { get; set; }
            public object Tag => null;
        }

        private class TestCurveControl : CurveControl
        {
            public TestCurveControl() : base(new CurveStyle()) { }

            /// <summary>
            /// Left-button press, a move to the integer midpoint, a move to the end, and a release.
            /// </summary>
            public void Drag(System.Drawing.Point from, System.Drawing.Point to)
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
                OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, (from.X + to.X) / 2, (from.Y + to.Y) / 2, 0));
                OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0));
            }

            /// <summary>
            /// Paints into a caller's Graphics over the whole client area, with no window on
            /// screen.
            /// </summary>
            public void PaintOn(Graphics g) => OnPaint(new PaintEventArgs(g, ClientRectangle));
        }

        [Test]
        public void PaintsAfterThePlotAreaShrinksToNothing()
        {
            using (var control = new TestCurveControl())
            using (var bitmap = new Bitmap(200, 200))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                control.Size = new Size(200, 200);
                // After laying out at 200 wide, the width drops to 32; painting must then not
                // throw.
                control.Size = new Size(32, 200);
                Assert.DoesNotThrow(() => control.PaintOn(g));
            }
        }

        [Test]
        public void PointsAreDraggedKeepingXOrderAndRubberBandSelected()
        {
            var channel = new Channel();
            channel.ControlPoints.Add(new Point { X = 0, Y = 0 });
            channel.ControlPoints.Add(new Point { X = 100, Y = 100 });
            channel.ControlPoints.Add(new Point { X = 200, Y = 0 });
            var curve = new Curve();
            curve.Channels.Add(channel);
            using (var control = new TestCurveControl())
            {
                control.Curves = new List<ICurve> { curve };
                // graph (x, y) is at client (50 + x, 300 - y)
                control.Pan = new System.Drawing.Point(50, 300);
                IControlPoint middle = channel.ControlPoints[1];

                // Client (150,200) is graph (100,100), the middle point; client (180,150) is graph
                // (130,150).
                control.Drag(new System.Drawing.Point(150, 200), new System.Drawing.Point(180, 150));
                Assert.AreEqual(130, middle.X, 0.5);
                Assert.AreEqual(150, middle.Y, 0.5);
                // The channel is expected to be marked dirty by the drag.
                Assert.IsTrue(channel.Dirty);

                // past its right neighbour the point stays where it was
                control.Drag(new System.Drawing.Point(180, 150), new System.Drawing.Point(340, 150));
                // Client 340 is graph x 290, past the neighbour at 200, so X stays at 130.
                Assert.AreEqual(130, middle.X, 0.5);

                // The band spans graph x -10 to 140 and y -10 to 160. It holds (0,0) and (130,150)
                // but not (200,0).
                control.Drag(new System.Drawing.Point(40, 310), new System.Drawing.Point(190, 140));
                // The order of the selection is not compared.
                CollectionAssert.AreEquivalent(new[] { channel.ControlPoints[0], middle }, control.Selection);
            }
        }
    }
}
