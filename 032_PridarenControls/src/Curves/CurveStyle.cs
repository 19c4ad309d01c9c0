using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

using Sce.Atf;

namespace Pridaren.Controls.Curves
{
    /// <summary>
    /// Draws and picks channels for the curve control: a line through the control points, whose x
    /// values must rise from one point to the next, and square handles on the active channel</summary>
    public class CurveStyle : IDisposable
    {
        /// <summary>Raised when a setting that changes the drawing changes</summary>
        public event EventHandler Redraw;

        /// <summary>Half the side of a point's handle, in pixels</summary>
        public int PointSize
        {
            get { return m_pointSize; }
            set { m_pointSize = value; OnRedraw(); }
        }

        /// <summary>How near to a channel's line, in pixels, a click picks it</summary>
        public float PickTolerance
        {
            get { return m_pickTolerance; }
            set { m_pickTolerance = value; OnRedraw(); }
        }

        public Color ChannelColor
        {
            get { return m_channelPen.Color; }
            set { m_channelPen.Color = value; OnRedraw(); }
        }

        /// <summary>Draws the channel through the graph-to-client transform; the active one with handles,
        /// filled where the point is selected</summary>
        public virtual void DrawChannel(IChannel channel, bool active, Graphics g, Matrix transform, Selection<IControlPoint> selection)
        {
            IList<IControlPoint> points = channel.ControlPoints;
            var clientPoints = new PointF[points.Count];
            for (int i = 0; i < points.Count; i++)
                clientPoints[i] = GdiUtil.Transform(transform, new PointF(points[i].X, points[i].Y));
            Pen pen = active ? m_activePen : m_channelPen;
            if (clientPoints.Length > 1)
                g.DrawLines(pen, clientPoints);
            if (!active)
                return;
            for (int i = 0; i < clientPoints.Length; i++)
            {
                RectangleF r = PointBounds(clientPoints[i]);
                if (selection != null && selection.Contains(points[i]))
                    g.FillRectangle(Brushes.OrangeRed, r);
                g.DrawRectangle(pen, r.X, r.Y, r.Width, r.Height);
            }
        }

        /// <summary>The index at which a point at p keeps x rising, or -1 where a point has the same x</summary>
        public virtual int GetInsertionIndex(IList<IControlPoint> points, PointF p)
        {
            for (int i = 0; i < points.Count; i++)
            {
                if (points[i].X == p.X)
                    return -1;
                if (points[i].X > p.X)
                    return i;
            }
            return points.Count;
        }

        /// <summary>Whether x rises from each point to the next</summary>
        public virtual bool IsValide(IList<IControlPoint> points)
        {
            for (int i = 1; i < points.Count; i++)
                if (points[i].X <= points[i - 1].X)
                    return false;
            return true;
        }

        /// <summary>The handle of a point at the client point</summary>
        public virtual RectangleF PointBounds(PointF clientPoint)
        {
            return new RectangleF(clientPoint.X - m_pointSize, clientPoint.Y - m_pointSize, 2 * m_pointSize, 2 * m_pointSize);
        }

        public void Dispose()
        {
            m_channelPen.Dispose();
            m_activePen.Dispose();
        }

        protected virtual void OnRedraw()
        {
            Redraw?.Invoke(this, EventArgs.Empty);
        }

        private int m_pointSize = 4;
        private float m_pickTolerance = 4;
        private readonly Pen m_channelPen = new Pen(Color.Gray, 1);
        private readonly Pen m_activePen = new Pen(Color.Blue, 2);
    }
}
