// Stand-in for Sce.Atf.Controls.GraphControl of the Authoring Tools Framework (outside code that no
// registry serves); written from its callers: a control showing a graph through a pan and zoom
// transform (client = graph * zoom + pan), which tracks the mouse for the derived controls (first
// and current point, drag threshold, rubber-band rectangle), pans or zooms while they ask it to,
// pans by itself while a drag leaves the control (AutoPan) and frames rectangles.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Sce.Atf.Controls
{
    public class GraphControl : Control
    {
        public GraphControl()
        {
            SetStyle(ControlStyles.Selectable, true);
            m_autoPanTimer = new Timer { Interval = 50 };
            m_autoPanTimer.Tick += autoPanTimer_Tick;
        }

        /// <summary>The graph-to-client transform; a new matrix at each call.</summary>
        public virtual Matrix Transform
        {
            get { return new Matrix(m_xZoom, 0, 0, m_yZoom, m_pan.X, m_pan.Y); }
        }

        /// <summary>Gets the horizontal zoom; sets both zooms.</summary>
        public float Zoom
        {
            get { return m_xZoom; }
            set { SetZoom(value, value); }
        }

        public float XZoom
        {
            get { return m_xZoom; }
            set { SetZoom(value, UniformZoom ? value : m_yZoom); }
        }

        public float YZoom
        {
            get { return m_yZoom; }
            set { SetZoom(UniformZoom ? value : m_xZoom, value); }
        }

        public float MinZoom { get; set; } = 0.01f;

        public float MaxZoom { get; set; } = 100;

        /// <summary>Whether framing keeps one zoom for both axes.</summary>
        public bool UniformZoom { get; set; } = true;

        /// <summary>Whether a drag past the control's edge pans the view.</summary>
        public bool AutoPan { get; set; }

        public Point Pan
        {
            get { return m_pan; }
            set
            {
                if (m_pan != value)
                {
                    m_pan = value;
                    OnPan();
                    Invalidate();
                }
            }
        }

        public bool IsPanning { get; protected set; }

        public bool IsZooming { get; protected set; }

        public bool IsMultiSelecting { get; protected set; }

        /// <summary>Whether panning keeps to the axis along which the drag has gone further.</summary>
        public bool Constrain { get; set; }

        /// <summary>Whether a button is held and the mouse has gone past the drag threshold.</summary>
        public bool IsDragging { get { return m_mouseDown && m_dragOverThreshold; } }

        /// <summary>Whether the mouse went past the drag threshold since the button was pressed.</summary>
        public bool DragOverThreshold { get { return m_dragOverThreshold; } }

        /// <summary>The client point where the button was pressed.</summary>
        public Point FirstPoint { get; private set; }

        /// <summary>The client point of the last mouse event.</summary>
        public Point CurrentPoint { get; private set; }

        /// <summary>The client point the drag has reached.</summary>
        public Point DragPoint { get { return CurrentPoint; } }

        public Point DragDelta
        {
            get { return new Point(CurrentPoint.X - FirstPoint.X, CurrentPoint.Y - FirstPoint.Y); }
        }

        /// <summary>The client rectangle between the first and the current point.</summary>
        public Rectangle SelectionRect
        {
            get
            {
                return Rectangle.FromLTRB(
                    Math.Min(FirstPoint.X, CurrentPoint.X), Math.Min(FirstPoint.Y, CurrentPoint.Y),
                    Math.Max(FirstPoint.X, CurrentPoint.X), Math.Max(FirstPoint.Y, CurrentPoint.Y));
            }
        }

        public PointF ClientToGraph(Point p)
        {
            return GdiUtil.InverseTransform(Transform, (PointF)p);
        }

        public RectangleF ClientToGraph(RectangleF r)
        {
            return GdiUtil.InverseTransform(Transform, r);
        }

        /// <summary>Zooms and pans so that the client rectangle fills the control, with a margin.</summary>
        public void Frame(RectangleF clientRect)
        {
            // Nothing to frame, or no room yet to frame it in
            if (clientRect.Width <= 0 && clientRect.Height <= 0 || ClientSize.Width <= 0 || ClientSize.Height <= 0)
                return;
            Matrix transform = Transform;
            RectangleF graphRect = GdiUtil.InverseTransform(transform, clientRect);
            float width = Math.Max(1, ClientSize.Width - 2 * FrameMargin);
            float height = Math.Max(1, ClientSize.Height - 2 * FrameMargin);
            // The zoom that makes the rectangle fill the control, from its size at the current zoom.
            float xZoom = clientRect.Width > 0 ? m_xZoom * width / clientRect.Width : m_xZoom;
            float yZoom = clientRect.Height > 0 ? m_yZoom * height / clientRect.Height : m_yZoom;
            if (UniformZoom)
                xZoom = yZoom = Math.Min(xZoom, yZoom);
            SetZoom(xZoom, yZoom);

            // Pans the rectangle's centre to the control's centre.
            var centre = new PointF(graphRect.X + graphRect.Width / 2, graphRect.Y + graphRect.Height / 2);
            PointF client = GdiUtil.Transform(Transform, centre);
            Pan = new Point(
                m_pan.X + (int)(ClientSize.Width / 2f - client.X),
                m_pan.Y + (int)(ClientSize.Height / 2f - client.Y));
        }

        /// <summary>Pans by as little as brings the client rectangle into view.</summary>
        public void EnsureVisible(Rectangle clientRect)
        {
            Rectangle view = ClientRectangle;
            int dx = 0, dy = 0;
            if (clientRect.Right > view.Right)
                dx = view.Right - clientRect.Right;
            if (clientRect.Left + dx < view.Left)
                dx = view.Left - clientRect.Left;
            if (clientRect.Bottom > view.Bottom)
                dy = view.Bottom - clientRect.Bottom;
            if (clientRect.Top + dy < view.Top)
                dy = view.Top - clientRect.Top;
            Pan = new Point(m_pan.X + dx, m_pan.Y + dy);
        }

        /// <summary>Pans the client rectangle into view.</summary>
        public void PanToRect(Rectangle clientRect)
        {
            EnsureVisible(clientRect);
        }

        protected virtual void OnPan()
        {
        }

        protected virtual void OnZoom()
        {
        }

        /// <summary>Called after each step of panning while a drag is past the control's edge.</summary>
        protected virtual void OnAutoPan()
        {
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            m_mouseDown = true;
            m_dragOverThreshold = false;
            FirstPoint = CurrentPoint = m_lastPoint = e.Location;
            Capture = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            CurrentPoint = e.Location;
            if (m_mouseDown && !m_dragOverThreshold)
            {
                Size threshold = SystemInformation.DragSize;
                m_dragOverThreshold = Math.Abs(CurrentPoint.X - FirstPoint.X) > threshold.Width / 2
                    || Math.Abs(CurrentPoint.Y - FirstPoint.Y) > threshold.Height / 2;
            }
            if (IsPanning)
            {
                int dx = e.X - m_lastPoint.X, dy = e.Y - m_lastPoint.Y;
                if (Constrain)
                {
                    if (Math.Abs(DragDelta.X) >= Math.Abs(DragDelta.Y))
                        dy = 0;
                    else
                        dx = 0;
                }
                Pan = new Point(m_pan.X + dx, m_pan.Y + dy);
            }
            else if (IsZooming)
            {
                // Dragging down zooms in, about the point where the drag began.
                float factor = 1 + (e.Y - m_lastPoint.Y) / 100f;
                PointF pivot = ClientToGraph(FirstPoint);
                SetZoom(m_xZoom * factor, m_yZoom * factor);
                PointF moved = GdiUtil.Transform(Transform, pivot);
                Pan = new Point(m_pan.X + (int)(FirstPoint.X - moved.X), m_pan.Y + (int)(FirstPoint.Y - moved.Y));
            }
            else if (IsMultiSelecting)
            {
                Invalidate();
            }
            else if (AutoPan && IsDragging && !ClientRectangle.Contains(e.Location))
            {
                m_autoPanTimer.Start();
            }
            m_lastPoint = e.Location;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            bool repaint = IsMultiSelecting;
            m_mouseDown = false;
            m_dragOverThreshold = false;
            IsPanning = IsZooming = IsMultiSelecting = Constrain = false;
            m_autoPanTimer.Stop();
            Capture = false;
            if (repaint)
                Invalidate();
        }

        /// <summary>Draws the rubber-band rectangle while the derived control is multi-selecting.</summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (IsMultiSelecting)
            {
                using (var pen = new Pen(ForeColor) { DashStyle = DashStyle.Dot })
                {
                    Rectangle r = SelectionRect;
                    e.Graphics.DrawRectangle(pen, r);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_autoPanTimer.Dispose();
            base.Dispose(disposing);
        }

        private void SetZoom(float xZoom, float yZoom)
        {
            xZoom = Math.Max(MinZoom, Math.Min(MaxZoom, xZoom));
            yZoom = Math.Max(MinZoom, Math.Min(MaxZoom, yZoom));
            if (xZoom != m_xZoom || yZoom != m_yZoom)
            {
                m_xZoom = xZoom;
                m_yZoom = yZoom;
                OnZoom();
                Invalidate();
            }
        }

        /// <summary>Pans towards the pointer while a drag stays outside the control.</summary>
        private void autoPanTimer_Tick(object sender, EventArgs e)
        {
            Point p = PointToClient(MousePosition);
            Rectangle view = ClientRectangle;
            if (!IsDragging || view.Contains(p))
            {
                m_autoPanTimer.Stop();
                return;
            }
            int dx = p.X < view.Left ? AutoPanStep : p.X > view.Right ? -AutoPanStep : 0;
            int dy = p.Y < view.Top ? AutoPanStep : p.Y > view.Bottom ? -AutoPanStep : 0;
            // The first point moves with the graph, so drag offsets stay in step with the view.
            FirstPoint = new Point(FirstPoint.X + dx, FirstPoint.Y + dy);
            CurrentPoint = p;
            Pan = new Point(m_pan.X + dx, m_pan.Y + dy);
            OnAutoPan();
        }

        private const int FrameMargin = 16;
        private const int AutoPanStep = 8;

        private float m_xZoom = 1;
        private float m_yZoom = 1;
        private Point m_pan;
        private bool m_mouseDown;
        private bool m_dragOverThreshold;
        private Point m_lastPoint;
        private readonly Timer m_autoPanTimer;
    }
}
