/*
 * Hosts an interactive curve editor in a WinForms graph view, drawing every channel of the active
 * curve over a gradient background with scales, grids and axes, in a y-up coordinate system. Mouse
 * handlers pick, drag, insert, delete and rubber-band select control points of the active channel,
 * and pan or zoom while Alt is held. The shared fields for the active curve and channel, the
 * selection, the picked point and the drag snapshot tie input handling, painting and hit testing
 * together. A one-shot hover timer shows a point tooltip, either through StartHover or through a
 * default hover form. A cached bounding rectangle of the active curve feeds Frame and raises
 * TransformChanged when it grows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;

using Sce.Atf;
using Sce.Atf.Controls;
using Pridaren.VectorMath;

using Pridaren.Editors.Models;


namespace Pridaren.Controls.Curves
{
    /// <summary>
    /// A control that displays curves.
    /// Scrolling is accomplished by alt-dragging the left
    /// mouse button.  Alt-dragging with the right mouse button scales the curves.</summary>
    public class CurveControl : GraphControl
    {
        /// <summary>
        /// Constructor</summary>
        /// <param name="curveStyle">The curve style to be used to draw the curves</param>
        public CurveControl(CurveStyle curveStyle)
        {
            // The timer fires 500 ms after the cursor settles on a new control point; the tick
            // handler stops it, so each hover shows at most once until the timer is started again.
            _hoverTimer = new System.Windows.Forms.Timer();
            _hoverTimer.Interval = 500;
            _hoverTimer.Tick += new System.EventHandler(hoverTimer_Tick);

            // Assigning through the property subscribes to the style's Redraw event, so style
            // changes repaint the control.
            CurveStyle = curveStyle;

            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);

            // Every selection change hides any hover tooltip and repaints, so selection highlights
            // stay current.
            _selection.Changed += new System.EventHandler(selection_SelectionChanged);
            // Non-uniform zoom lets the X and Y axes scale independently; the wheel handler and
            // Frame rely on this default.
            UniformZoom = false;
            MaxZoom = 800;
            AutoPan = true;

            // Child panels and labels are created last, so the style and selection are already set
            // up when layout runs.
            InitializeComponents();
        }

        /// <summary>
        /// Relases the unmanaged resources used by the CurveControl and optionally releases the managed resources</summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Setting the property to null disposes the current style and unhooks its Redraw
                // handler.
                CurveStyle = null;
                m_bkgBrush.Dispose();
                if (m_axisPen != null) m_axisPen.Dispose();
                EndHover();
                _hoverTimer.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Gets or sets the CurveStyle</summary>
        public CurveStyle CurveStyle
        {
            get { return _curveStyle; }
            set
            {
                // The control owns its style: replacing it unhooks and disposes the previous one,
                // so a caller must not reuse a style after swapping it out.
                if (value != _curveStyle)
                {
                    if (_curveStyle != null)
                    {
                        _curveStyle.Redraw -= new System.EventHandler(style_Redraw);
                        _curveStyle.Dispose();
                    }
                    _curveStyle = value;
                    if (_curveStyle != null)
                        _curveStyle.Redraw += new System.EventHandler(style_Redraw);
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the list of curves</summary>
        public IList<ICurve> Curves
        {
            get { return _curves; }
            set
            {
                // Assigning the same list again returns early, so the active curve is not reset to
                // the first curve.
                if (_curves == value)
                    return;

                if (value == null)
                {
                    // A null list hides the curve drop-down and clears the active curve, which in
                    // turn clears the active channel and selection.
                    _curves = null;                    
                    ActiveCurve = null;
                    m_curvesCmbo.DataSource = null;
                    m_curvesCmbo.Visible = false;
                    return;
                }

                _curves = value;

                // The drop-down is shown only for two or more curves. With fewer it is
                // hidden and its data source is cleared.
                if (_curves.Count > 1)
                {
                    m_curvesCmbo.DataSource = _curves;
                    m_curvesCmbo.Visible = true;
                }
                else
                {
                    m_curvesCmbo.DataSource = null;
                    m_curvesCmbo.Visible = false;
                }

                // A new list always activates its first curve, and that curve's first channel
                // becomes the active channel.
                if (_curves.Count > 0)
                    ActiveCurve = _curves[0];
                else
                    ActiveCurve = null;
            }
        }

        /// <summary>
        /// Gets or sets the minimum number of points that must be in an active channel</summary>
        public int MinimumPoints
        {
            get { return _minimumPoints; }
            set { _minimumPoints = value; }
        }

        /// <summary>
        /// Gets or sets the x and y major tick mark spacing, in pixels</summary>
        /// <remarks>Setting the spacing is currently not supported</remarks>
        public int MajorTickSpacing
        {
            get { return _majorTickSpacing; }
            set
            {
                // not currently supported to set the spacing
                if (value != _majorTickSpacing)
                {
                    // The value is overwritten rather than stored, so _majorTickSpacing keeps its
                    // initial 60 and only a repaint results.
                    value = _majorTickSpacing;
                    Invalidate();
                }
            }
        }
        
        /// <summary>
        /// Gets the selection</summary>
        public Sce.Atf.Selection<IControlPoint> Selection
        {
            get { return _selection; }
        }
        /// <summary>
        /// Gets the picked control point</summary>
        public IControlPoint PickedPoint
        {
            get { return _pickedPoint; }
        }

        /// <summary>
        /// Gets the transform matrix</summary>
        public override System.Drawing.Drawing2D.Matrix Transform
        {
            get
            {
                // Flipping y before appending the base pan/zoom makes graph y grow upward on
                // screen: graph point (2, 3) first becomes (2, -3) and then gets the base scale
                // and offset.
                Matrix m = new Matrix();
                m.Scale(1, -1); // Reverses the y axis to conform to math conventions
                m.Multiply(base.Transform, MatrixOrder.Append);
                return m;
            }
        }

        /// <summary>
        /// Event that occurs when the Active Curve's state changes</summary>
        public event System.EventHandler ActiveCurveChanged;

        /// <summary>
        /// Event that occurs when the graph bounds change</summary>
        public event System.EventHandler TransformChanged;

        /// <summary>
        /// Occurs when control should show a hovering view window</summary>
        public event System.EventHandler<Sce.Atf.Controls.HoverEventArgs<IChannel, IControlPoint>> StartHover;

        /// <summary>
        /// Occurs when control should no longer show a hovering view window</summary>
        public event System.EventHandler StopHover;

        /// <summary>
        /// Adjust the current curve's frame</summary>
        public void Frame()
        {
            // With no active curve there are no bounds to frame, so the call does nothing.
            if (_activeCurve != null)
            {
                // Bounds are recomputed from all channels of the active curve, then mapped to
                // client space through the y-flipping transform before framing.
                SetBounds();
                RectangleF rect = GdiUtil.Transform(Transform, _bounds);
                bool current = UniformZoom;
                // Uniform zoom is forced only while framing and then restored, so the caller's
                // zoom mode survives.
                UniformZoom = true;
                base.Frame(rect);
                UniformZoom = current;
            }
        }
        /// <summary>
        /// Raises StartHover event, or show default hovering view window
        /// if no event is hooked</summary>
        /// <param name="e">Hover event args</param>
        protected virtual void OnStartHover(Sce.Atf.Controls.HoverEventArgs<IChannel, IControlPoint> e)
        {
            // A hooked StartHover handler replaces the default tooltip; without one a hover form
            // is built and kept so OnStopHover can close it.
            if (StartHover != null)
                StartHover(this, e);
            else
                m_hoverForm = GetHoverForm(e.Part);
        }        
        /// <summary>
        /// Raises StopHover event. If StopHover is unhooked, closes
        /// and disposes the hovering view window</summary>
        /// <param name="e">Event args</param>
        protected virtual void OnStopHover(EventArgs e)
        {
            // The default hover form is closed even when StopHover has handlers, since the form
            // belongs to this control.
            if (m_hoverForm != null)
            {
                m_hoverForm.Close();
                m_hoverForm.Dispose();
                m_hoverForm = null;
            }
            if (StopHover != null)
                StopHover(this, e);
        }
        /// <summary>
        /// Raises the  ResizeEvent</summary>
        /// <param name="e">The event args</param>
        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);

            Rectangle rect = ClientRectangle;
            // The plot area leaves out a strip of m_panelSize on the left and at the bottom; for a
            // 400 by 400 client and a panel size of 32 it becomes X=32, Y=0, 368 wide and 368
            // high.
            rect = new Rectangle(rect.X + m_panelSize, rect.Y, rect.Width - m_panelSize, rect.Height - m_panelSize);
            m_clientRect = rect;

            m_xLabel.Location = new Point(m_panelSize, 1);
            // Right-aligns the coordinate readout: with rect.Right 400, a label width of 200 and a
            // panel size of 32 it sits at x = 168.
            m_coordLabel.Location = new Point(rect.Right - m_coordLabel.Width - m_panelSize, 1);

            Color start = Color.FromArgb(255, 255, 225);
            Color end = Color.FromArgb(230, 230, 100);
            // A zero-sized area would make the gradient brush throw. In that case the old brush
            // is kept until the next non-empty resize.
            if (rect.Width == 0 || rect.Height == 0)
                return;

            // The gradient brush is rebuilt on each non-empty resize so it spans the current plot
            // rectangle.
            if (m_bkgBrush != null) m_bkgBrush.Dispose();
            m_bkgBrush = new LinearGradientBrush(rect, start, end, LinearGradientMode.Vertical);
        }

        /// <summary>
        /// Raises the MouseDownEvent</summary>
        /// <param name="e">Event args</param>
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Taking focus lets modifier keys and later input reach this control; any pending
            // hover is cancelled before the press is handled.
            Focus();
            EndHover();

            // Alt turns the press into view navigation only: left pans, right zooms, and Shift
            // additionally constrains the motion; no point editing happens.
            if ((ModifierKeys & Keys.Alt) != 0)
            {
                if (e.Button == MouseButtons.Left)
                {
                    IsPanning = true;
                }
                else if (e.Button == MouseButtons.Right)
                {
                    IsZooming = true;
                }

                if ((ModifierKeys & Keys.Shift) != 0)
                {
                    Constrain = true;
                }
            }
            else if (e.Button == MouseButtons.Left && _activeChannel != null)
            {
                _dragPoints = null;
                // Hit testing uses FirstPoint, the press position, in client coordinates against
                // each point's client-space bounds.
                _pickedPoint = FindControlPointHit(FirstPoint);

                if (_pickedPoint != null)
                {
                    // Clicking an unselected point makes it the only selection; clicking one
                    // already selected keeps the rest of the selection so a multi-point drag can
                    // start.
                    if (!_selection.Contains(_pickedPoint))
                        _selection.Set(_pickedPoint);
                    else
                        _selection.Add(_pickedPoint);
                    if ((ModifierKeys & Keys.Control) != 0)
                    {
                        // Ctrl-click deletes the point only while the channel holds more than
                        // MinimumPoints points; with the default of 0 this allows removing down to
                        // an empty channel.
                        if (_activeChannel.ControlPoints.Count > _minimumPoints)
                        {
                            _activeChannel.RemoveControlPoint(_pickedPoint);
                            _selection.Remove(_pickedPoint);
                        }                        
                    }
                    else
                    {
                        // The selection is copied into an array at press time, so the set of
                        // points dragged stays fixed even if the selection changes during the
                        // drag.
                        _dragPoints = new IControlPoint[_selection.Count];

                        int i = 0;
                        foreach (IControlPoint p in _selection)
                        {
                            _dragPoints[i++] = p;
                        }
                    }
                }
                else if ((ModifierKeys & Keys.Control) != 0)
                {
                    // Ctrl-click on empty space converts the cursor to graph coordinates and asks
                    // the style where a point belongs; a negative index means no insertion.
                    PointF p = GdiUtil.InverseTransform(Transform, CurrentPoint);
                    int index = _curveStyle.GetInsertionIndex(_activeChannel.ControlPoints, p);
                    if (index >= 0)
                    {
                        IControlPoint newPoint = _activeChannel.CreateControlPoint(p.X, p.Y);
                        _activeChannel.InsertControlPoint(index, newPoint);
                    }
                }
                else
                {
                    // A plain left press off any point starts a rubber-band selection, which is
                    // finished in OnMouseUp.
                    IsMultiSelecting = true;
                }
            }
        }

        /// <summary>
        /// Raises the MouseMoveEvent</summary>
        /// <param name="e">Event args</param>
        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Points move only after the base control reports the drag has passed its threshold,
            // so small jitter on a click does not shift them.
            if (DragOverThreshold)
            {
                if (_dragPoints != null)
                {
                    OffsetSelection();
                    Invalidate();
                }
            }
            else if (!IsDragging && _dragPoints == null && e.Button == MouseButtons.None)
            {
                // Hover tracking runs only while no button is down and nothing is being dragged;
                // moving onto a different point restarts the timer, and moving off all points ends
                // the hover.
                IControlPoint hit = FindControlPointHit(CurrentPoint);
                if (hit != _hoverPoint)
                {
                    _hoverPoint = hit;
                    if (_hoverPoint != null)
                    {
                        _hoverPoint = hit;
                        _hoverTimer.Start();
                    }
                    else
                    {
                        EndHover();
                    }
                }
            }

            // The readout shows the cursor in graph coordinates, with y increasing upward because
            // of the flipped Transform.
            PointF p = GdiUtil.InverseTransform(Transform, CurrentPoint);
            m_coordLabel.Text = string.Format("({0} , {1})", p.X, p.Y);

        }

        /// <summary>
        /// Raises the MouseUpEvent</summary>
        /// <param name="e">Event args</param>
        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            if (IsMultiSelecting)
            {
                // Without Ctrl or Shift the rubber band replaces the selection; with Shift it
                // adds, and with Ctrl it toggles each point it touches.
                if ((ModifierKeys & Keys.Control) == 0 &&
                    (ModifierKeys & Keys.Shift) == 0)
                {
                    _selection.Clear();
                }
                if (_activeChannel != null)
                {
                    Rectangle selectionRect = SelectionRect;
                    using (Graphics g = CreateGraphics())
                    {
                        // The Graphics transform is set here, but PointBounds transforms points
                        // itself, so the intersection test is done in client coordinates against
                        // SelectionRect.
                        g.Transform = Transform;
                        foreach (IControlPoint cp in _activeChannel.ControlPoints)
                        {
                            RectangleF transformedPointBounds =
                                PointBounds(new PointF(cp.X, cp.Y));
                            if (transformedPointBounds.IntersectsWith(selectionRect))
                            {
                                if ((ModifierKeys & Keys.Control) != 0)
                                {
                                    _selection.Toggle(cp);
                                }
                                else
                                {
                                    _selection.Add(cp);
                                }
                            }
                        }
                    }
                }
            }

            if (e.Button == MouseButtons.Left)
            {
                if (DragOverThreshold)
                {
                    if (_dragPoints != null)
                    {
                        // Finishing a real drag marks the active channel dirty once, rather than
                        // on every mouse move.
                        _activeChannel.Dirty = true;
                        _dragPoints = null;
                    }
                }
                else if (_pickedPoint == null)
                {
                    // A click that picked no point and did not drag may switch the active channel
                    // to one under the cursor; the current active channel is tested first and so
                    // wins over overlaps.
                    IChannel hit = FindChannelHit(CurrentPoint);
                    if (hit != null && hit != _activeChannel)
                        ActiveChannel = hit;
                }

                // The drag snapshot is always dropped on left release, which also stops the
                // crosshair from being painted.
                _dragPoints = null;

                Cursor = Cursors.Arrow;
                Invalidate();
            }
            base.OnMouseUp(e);
        }
        
        /// <summary>
        /// Raises the MouseLeaveEvent</summary>
        /// <param name="e">Event args</param>
        protected override void OnMouseLeave(System.EventArgs e)
        {            
            EndHover();
            base.OnMouseLeave(e);
            // Clearing the readout shows the cursor is no longer over the plot.
            m_coordLabel.Text = "";
        }

        /// <summary>
        /// Raises the MouseWheelEvent</summary>
        /// <param name="e">Event args</param>
        protected override void OnMouseWheel(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // The pivot is the cursor position with pan and zoom removed, so recomputing Pan
            // afterwards keeps the same point under the cursor.
            PointF pivot = new PointF((e.X - Pan.X) / Zoom,
                (e.Y - Pan.Y) / Zoom);
            // A standard wheel notch of 120 gives a factor of 1.1 and -120 gives 0.9; both axes
            // use the same factor, so their ratio is kept.
            float yDelta = 1 + e.Delta / 1200.0f;
            YZoom *= yDelta;
            XZoom *= yDelta;
            // For e.X = 100, Pan.X = 20 and Zoom 2, the pivot is 40; if Zoom then reads 2.2, Pan.X
            // becomes 100 - 88 = 12, keeping that point at x = 100.
            Pan = new Point((int)(e.X - pivot.X * Zoom),
                (int)(e.Y - pivot.Y * Zoom));
            Invalidate();
        }

        /// <summary>
        /// Raises the AutoPanEvent</summary>
        protected override void OnAutoPan()
        {
            // While the view auto-pans during a drag the cursor's graph position changes without
            // mouse movement, so the dragged points are moved again to stay under it.
            if (_dragPoints != null)
            {
                OffsetSelection();
                Invalidate();
            }
        }
        
        /// <summary>
        /// Raises the Zoom event</summary>
        protected override void OnZoom()
        {
            base.OnZoom();
            OnTransformChanged();
        }
        
        /// <summary>
        /// Raises the Pan event</summary>
        protected override void OnPan()
        {
            base.OnPan();
            OnTransformChanged();
        }
        /// <summary>
        /// Raises the Paint event</summary>
        /// <param name="e">PaintEventArgs</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Paint order matters: background, scales and grids, then axes, then inactive
            // channels, and the active channel last so it and its selection draw on top.
            base.OnPaint(e);
            Matrix transform = Transform;
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            e.Graphics.FillRectangle(m_bkgBrush, m_clientRect);

            RectangleF transformedBounds = ClientToGraph(m_clientRect);
            // y-axis scale
            ChartUtil.DrawVerticalScale(transform, transformedBounds, true, MajorTickSpacing, 0, Pens.DarkGray, Font, SystemBrushes.WindowText, e.Graphics);
            // x-axis scale
            ChartUtil.DrawHorizontalScale(transform, transformedBounds, false, MajorTickSpacing, 0, Pens.DarkGray, Font, SystemBrushes.WindowText, e.Graphics); ;

            // Horizontal and vertical gridline
            ChartUtil.DrawHorizontalScaleGrid(transform, transformedBounds, _majorTickSpacing, Pens.LightGray, e.Graphics);
            ChartUtil.DrawVerticalScaleGrid(transform, transformedBounds, _majorTickSpacing, Pens.LightGray, e.Graphics);

            // The axes are drawn through the graph origin mapped to client space, stretched across
            // the whole control.
            PointF originPoint = GdiUtil.Transform(transform, new PointF(0, 0));
            e.Graphics.DrawLine(m_axisPen, 0, originPoint.Y, Width, originPoint.Y);
            e.Graphics.DrawLine(m_axisPen, originPoint.X, 0, originPoint.X, Height);

            if (_activeCurve != null)
            {
                IList<IChannel> activeEditChannels = _activeCurve.GetChannels();
                foreach (IChannel curve in activeEditChannels)
                {
                    // When the control is disabled the active channel is drawn with the others in
                    // the plain style and gets no selection highlight.
                    if (curve != _activeChannel || !Enabled)
                        _curveStyle.DrawChannel(curve, false, e.Graphics, transform, null);
                }

                if (_activeChannel != null && Enabled)
                {
                    _curveStyle.DrawChannel(_activeChannel, true, e.Graphics, transform, _selection);
                } 

                // During a drag a crosshair and an x/y label follow the picked point; _pickedPoint
                // is set whenever _dragPoints is, since both come from the same press.
                if (_dragPoints != null)
                {
                    IControlPoint s = _pickedPoint;
                    PointF c = GdiUtil.Transform(transform, new PointF(s.X, s.Y));
                    Point p = new Point((int)c.X, (int)c.Y);
                    e.Graphics.DrawLine(SystemPens.ControlDark, 0, p.Y, Width, p.Y);
                    e.Graphics.DrawLine(SystemPens.ControlDark, p.X, 0, p.X, Height);
                    ChartUtil.DrawXYLabel(s.X, s.Y, p, SystemBrushes.Info, SystemPens.ControlDarkDark, Font, SystemBrushes.WindowText, e.Graphics);
                }
            }
        }

        /// <summary>
        /// Raises the ActiveCurveChanged event</summary>
        protected virtual void OnActiveCurveChanged()
        {
            if (ActiveCurveChanged != null)
                ActiveCurveChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the graph bounds change event</summary>
        protected virtual void OnTransformChanged()
        {
            if (TransformChanged != null)
                TransformChanged(this, EventArgs.Empty);
        }
        /// <summary>
        /// A style change may alter point sizes or shapes, so any hover is cancelled before
        /// repainting.
        /// </summary>
        private void style_Redraw(object sender, EventArgs e)
        {
            EndHover();
            Invalidate();
        }
        
        private void curve_InsertedPoint(object sender, ItemInsertedEventArgs<IControlPoint> e)
        {
            EndHover();
            // An inserted point only grows the cached bounds, which is cheaper than recomputing
            // them from all channels.
            ExpandBounds(e.Item);
            Invalidate();
        }
        
        private void curve_RemovedPoint(object sender, ItemRemovedEventArgs<IControlPoint> e)
        {
            // Removing a point does not shrink the cached bounds; they stay as they were until the
            // next full recompute.
            EndHover();
            Invalidate();
        }

        private void curve_ChangedPoint(object sender, Pridaren.Editors.Models.ItemChangedEventArgs<IControlPoint> e)
        {
            EndHover();
            ExpandBounds(e.NewItem);
            Invalidate();
        }

        private void curve_Reloaded(object sender, EventArgs e)
        {
            EndHover();
            // Selected points of a reloaded active channel may no longer exist, so the selection
            // is cleared; reloads of other channels keep it.
            if (sender == _activeChannel)
            {
                _selection.Clear();
            }
            // Reloaded data can move every point, so the bounds are recomputed in full; this needs
            // a non-null active curve.
            SetBounds();
            Invalidate();
        }

        private void selection_SelectionChanged(object sender, EventArgs e)
        {
            EndHover();
            Invalidate();
        }

        private void hoverTimer_Tick(object sender, EventArgs e)
        {
            // EndHover stops the timer, making each tick a one-shot, and closes any hover still
            // shown before the new one opens.
            EndHover();
            if (_hoverPoint != null)
            {
                _startHover = true;
                OnStartHover(new HoverEventArgs<IChannel, IControlPoint>(
                    _activeChannel, _hoverPoint));
            }
        }

        private HoverBase GetHoverForm(IControlPoint cp)
        {
            StringBuilder sb = new StringBuilder();
            // The tooltip lists the point's coordinates and, when present, its tag on a second
            // line.
            sb.AppendLine(string.Format("x={0}  y={1}", cp.X, cp.Y));
            if (cp.Tag != null)
                sb.AppendLine("Tag=" + cp.Tag);
            HoverBase form = new HoverLabel(sb.ToString());
            Point p = Control.MousePosition;
            // The form is placed 12 pixels below and to the left of the cursor, so it does not
            // cover the hovered point.
            form.Location = new Point(p.X - (form.Width + 12), p.Y + 12);
            // Showing without focus keeps keyboard input and mouse tracking on the curve control.
            form.ShowWithoutFocus();
            return form;
        }

        private IControlPoint FindControlPointHit(PointF p)
        {
            if (_activeChannel != null)
            {
                // Points are tested in channel order and the first whose client-space bounds
                // contain p wins, so earlier points take priority where bounds overlap.
                foreach (IControlPoint cp in _activeChannel.ControlPoints)
                {
                    RectangleF bounds = PointBounds(new PointF(cp.X, cp.Y));
                    if (bounds.Contains(p.X, p.Y))
                        return cp;
                }
            }
            return null;
        }

        private IChannel FindChannelHit(PointF clientPoint)
        {
            Matrix m = Transform;
            Vec2F p = new Vec2F(clientPoint.X, clientPoint.Y);
            if (_activeChannel != null)
            {
                // The active channel is tested before the others so a click on overlapping
                // channels keeps the current one.
                if (ChannelHit(_activeChannel, p, m))
                    return _activeChannel;
            }
            if (_activeCurve != null)
            {
                IList<IChannel> activeEditChannels = _activeCurve.GetChannels();
                foreach (IChannel curve in activeEditChannels)
                {
                    if (ChannelHit(curve, p, m))
                        return curve;
                }
            }

            return null;
        }

        private bool ChannelHit(IChannel curve, Vec2F clientPoint, Matrix canvasToClient)
        {
            IList<IControlPoint> controlPoints = curve.ControlPoints;

            // Each pair of neighbouring control points is treated as a straight segment in client
            // space; a channel with fewer than two points can never be hit.
            for (int i = 0; i < controlPoints.Count - 1; i++)
            {
                IControlPoint p0 = controlPoints[i];
                IControlPoint p1 = controlPoints[i + 1];
                PointF transformedP0 = new PointF(p0.X, p0.Y);
                PointF transformedP1 = new PointF(p1.X, p1.Y);
                transformedP0 = GdiUtil.Transform(canvasToClient, transformedP0);
                transformedP1 = GdiUtil.Transform(canvasToClient, transformedP1);
                Seg2F seg = new Seg2F(
                    new Vec2F(transformedP0.X, transformedP0.Y),
                    new Vec2F(transformedP1.X, transformedP1.Y));

                // The click counts as a hit when its distance to the segment's projected point is
                // under the style's pick tolerance, in pixels.
                Vec2F project = Seg2F.Project(seg, clientPoint);
                if ((project - clientPoint).Length < _curveStyle.PickTolerance)
                    return true;
            }
            return false;
        }

        private void OffsetSelection()
        {
            // The offset moves the picked point onto the cursor, and every other dragged point
            // moves by the same amount so their relative layout is kept.
            PointF p = ClientToGraph(CurrentPoint);

            // For a picked point at (1, 2) and a cursor at graph (1.5, 2), the offset is (0.5, 0)
            // and each dragged point shifts 0.5 along x.
            PointF offset = new PointF(p.X - _pickedPoint.X, p.Y - _pickedPoint.Y);

            foreach (IControlPoint cp in _dragPoints)
            {
                cp.X += offset.X;
                cp.Y += offset.Y;
            }

            // If the style rejects the moved channel, the same offset is subtracted again, so the
            // points stay at their last valid position for this move.
            if (!_curveStyle.IsValide(_activeChannel.ControlPoints))
            {
                foreach (IControlPoint cp in _dragPoints)
                {
                    cp.X -= offset.X;
                    cp.Y -= offset.Y;
                }
            }
        }

        /// <summary>
        /// Gets the enclosing rect of a point in client space</summary>
        /// <param name="p">Point in graph space</param>
        /// <returns>Rect of the point</returns>
        public RectangleF PointBounds(PointF p)
        {
            // The graph point is mapped to client space first, so the style sizes point markers in
            // pixels regardless of zoom.
            return _curveStyle.PointBounds(
                GdiUtil.Transform(Transform, p));
        }
        /// <summary>
        /// Requires a non-null active curve; with no channels _bounds keeps its previous value but
        /// TransformChanged is still raised.
        /// </summary>
        private void SetBounds()
        {
            bool first = true;
            RectangleF b = new RectangleF();
            IList<IChannel> activeEditChannels = _activeCurve.GetChannels();
            foreach (IChannel curve in activeEditChannels)
            {
                if (first)
                {
                    // The first channel's bounds seed the union, so the empty default rectangle at
                    // the origin is not folded in.
                    b = GetBounds(curve);
                    first = false;
                }
                else
                {
                    b = RectangleF.Union(b, GetBounds(curve));
                }
                _bounds = b;
            }

            OnTransformChanged();
        }
        private void ExpandBounds(IControlPoint p)
        {
            bool changed = false;
            // For bounds (0, 0, 1, 1) and point (3, -2): xDist is 3, over the width, so Width
            // becomes 3; yDist is -2, so Y becomes -2 and Height grows to 3, giving (0, -2, 3, 3).
            float xDist = p.X - _bounds.Left;
            if (xDist < 0)
            {
                _bounds.X = p.X;
                // Moving the left edge left by -xDist must widen the rectangle by the same amount
                // so the right edge stays put.
                _bounds.Width -= xDist;
                changed = true;
            }
            else if (xDist > _bounds.Width)
            {
                _bounds.Width = xDist;
                changed = true;
            }

            float yDist = p.Y - _bounds.Top;
            if (yDist < 0)
            {
                _bounds.Y = p.Y;
                _bounds.Height -= yDist;
                changed = true;
            }
            else if (yDist > _bounds.Height)
            {
                _bounds.Height = yDist;
                changed = true;
            }

            // TransformChanged is raised only when the point lay outside the old bounds.
            if (changed)
                OnTransformChanged();
        }

        private RectangleF GetBounds(IChannel curve)
        {
            // With no control points the minimums stay float.MaxValue and the maximums
            // float.MinValue, so the width and height come out as negative infinity.
            float minX = float.MaxValue;
            float maxX = float.MinValue;
            float minY = float.MaxValue;
            float maxY = float.MinValue;
            foreach (IControlPoint p in curve.ControlPoints)
            {
                minX = Math.Min(minX, p.X);
                maxX = Math.Max(maxX, p.X);
                minY = Math.Min(minY, p.Y);
                maxY = Math.Max(maxY, p.Y);
            }

            return new RectangleF(minX, minY, maxX - minX, maxY - minY);
        }
        
        private void EndHover()
        {
            // Stop notifications are sent only for a hover that actually started, while the timer
            // is stopped in every case so a pending hover cannot fire later.
            if (_startHover)
            {
                _startHover = false;
                OnStopHover(EventArgs.Empty);
            }
            _hoverTimer.Stop();
        }

        #region properties
        
        private ICurve ActiveCurve
        {
            get
            {
                return _activeCurve;
            }
            set
            {   
                // Null is accepted without checking the list; a non-null curve must already be in
                // Curves, otherwise this throws.
                if (value != null)
                {
                    if (value == _activeCurve)
                        return;
                    if (!_curves.Contains(value))
                        throw new Exception("The curve does not exist, please add the curve first");
                }
                
                _activeCurve = value;
                // Switching curves always activates the first channel of the new curve, or none if
                // it has no channels.
                if ((_activeCurve != null) && (_activeCurve.GetChannels().Count > 0))
                    ActiveChannel = _activeCurve.GetChannels()[0];
                else
                    ActiveChannel = null;
                // ActiveCurveChanged is raised on every assignment that gets here, including
                // setting null when already null.
                OnActiveCurveChanged();
                Invalidate();
            }
        }

        private IChannel ActiveChannel
        {
            get 
            { 
                return _activeChannel; 
            }
            set
            {
                if (value == _activeChannel)
                    return;

                // A channel must belong to the active curve, so ActiveCurve has to be set before
                // any of its channels can be made active.
                if (value != null && !_activeCurve.GetChannels().Contains(value))
                    throw new Exception("The Channel does not exist");
                
                _activeChannel = value;
                // Selection and picked point refer to the old channel's points, so both are reset
                // on every switch.
                _selection.Clear();
                _pickedPoint = null;
                if (_activeChannel != null)
                {
                    // When the channel becomes null the labels keep their previous text; only a
                    // non-null channel updates them.
                    m_curveNameLabel.Text = _activeCurve.Name + ": " + _activeChannel.Name;
                    m_xLabel.Text = _activeChannel.XLabel;
                    // The left panel paints the channel's Y label itself, so it needs its own
                    // repaint.
                    m_leftPanel.Invalidate();
                }
                Invalidate();
            }
        }
        #endregion

        #region Initialize Components
        private void InitializeComponents()
        {
            // Layout is suspended while the panels, drop-down and labels are built and added, then
            // run once at the end.
            this.SuspendLayout();

            Color bkgColor = SystemColors.ControlLight;

            m_leftPanel = new Panel();
            m_leftPanel.Name = "m_leftPanel";
            m_leftPanel.BackColor = bkgColor;
            // Each side panel is m_panelSize thick; OnResize trims the plot rectangle by that same
            // size.
            m_leftPanel.Size = new Size(m_panelSize, 10);
            m_leftPanel.Dock = DockStyle.Left;
            m_leftPanel.TabStop = false;

            m_bottomPanel = new Panel();
            m_bottomPanel.Name = "m_bottomPanel";
            m_bottomPanel.BackColor = bkgColor;
            m_bottomPanel.Dock = DockStyle.Bottom;
            m_bottomPanel.Size = new Size(10, m_panelSize);
            m_bottomPanel.TabStop = false;


            m_rightPanel = new Panel();
            m_rightPanel.Name = "m_rightPanel";
            m_rightPanel.BackColor = bkgColor;
            m_rightPanel.Dock = DockStyle.Right;
            m_rightPanel.Size = new Size(m_panelSize, 10);
            m_rightPanel.TabStop = false;

            m_topPanel = new Panel();
            m_topPanel.Name = "m_topPanel";
            m_topPanel.BackColor = bkgColor;
            m_topPanel.Dock = DockStyle.Top;
            m_topPanel.Size = new Size(10, m_panelSize);
            m_topPanel.TabStop = false;

            m_curvesCmbo = new ComboBox();
            m_curvesCmbo.DropDownStyle = ComboBoxStyle.DropDownList;
            m_curvesCmbo.FormattingEnabled = true;
            m_curvesCmbo.Name = "m_curvesCmbo";
            m_curvesCmbo.Size = new System.Drawing.Size(121, 26);
            m_curvesCmbo.Location = new Point(1, 1);
            m_curvesCmbo.Anchor = (AnchorStyles.Top | AnchorStyles.Left);
            // The drop-down starts hidden; the Curves setter shows it only once two or more curves
            // are assigned.
            m_curvesCmbo.Visible = false;
            m_topPanel.Controls.Add(m_curvesCmbo);
            
            m_curveNameLabel = new Label();
            m_curveNameLabel.Name = "m_curveNameLabel";
            m_curveNameLabel.BackColor = bkgColor;
            // The curve name label starts just right of the drop-down, 4 pixels past its width
            // plus the panel size.
            m_curveNameLabel.Location = new Point(m_panelSize + m_curvesCmbo.Width + 4, 1);
            m_curveNameLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left);
            m_curveNameLabel.AutoSize = true;
            m_curveNameLabel.TextAlign = ContentAlignment.MiddleCenter;
            m_topPanel.Controls.Add(m_curveNameLabel);

            m_xLabel = new Label();
            m_xLabel.Name = "m_xLabel";
            m_xLabel.BackColor = bkgColor;
            m_xLabel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            m_xLabel.Size = new Size(10, m_panelSize - 4);
            m_xLabel.AutoSize = true;
            m_xLabel.TextAlign = ContentAlignment.TopLeft;
            m_bottomPanel.Controls.Add(m_xLabel);

            m_coordLabel = new Label();
            m_coordLabel.Name = "m_coordLabel";
            m_coordLabel.BackColor = Color.WhiteSmoke;
            m_coordLabel.Size = new Size(200, m_panelSize - 4);
            m_coordLabel.TextAlign = ContentAlignment.MiddleCenter;
            m_bottomPanel.Controls.Add(m_coordLabel);

            this.Controls.Add(m_rightPanel);
            this.Controls.Add(m_topPanel);
            this.Controls.Add(m_leftPanel); //important--want separate left and button panels so they don't overlap
            this.Controls.Add(m_bottomPanel);
            this.ClientSize = new System.Drawing.Size(400, 400);
            
            this.MinimumSize = new System.Drawing.Size(10, 10);
            this.BackColor = Color.FromArgb(255, 255, 200);
            this.ResumeLayout();
            this.PerformLayout(); 
            
            // Handlers are hooked after layout, so building the controls does not trigger a
            // repaint or a curve switch.
            m_leftPanel.Paint += new PaintEventHandler(m_leftPanel_Paint);
            m_curvesCmbo.SelectedValueChanged += new EventHandler(m_curvesCmbo_SelectedValueChanged);
        }

        private void m_curvesCmbo_SelectedValueChanged(object sender, EventArgs e)
        {
            // Only a real change of curve is applied; a null or already active item is ignored.
            ICurve newActive = m_curvesCmbo.SelectedItem as ICurve;
            if (newActive != null && newActive != ActiveCurve)
                ActiveCurve = newActive;
        }

        private void m_leftPanel_Paint(object sender, PaintEventArgs e)
        {
            if (_activeChannel != null)
            {
                // The Y label is drawn rotated to vertical text, starting m_panelSize down from
                // the top of the left panel.
                StringFormat format = new StringFormat();
                format.FormatFlags = StringFormatFlags.DirectionVertical;
                e.Graphics.DrawString(_activeChannel.YLabel, Font, Brushes.Black,
                    new PointF(4, m_panelSize), format);
            }
        }
        #endregion

        #region fields
        /// <summary>
        /// The style owned by this control; it draws channels, sizes point markers and checks point
        /// edits.
        /// </summary>
        private CurveStyle _curveStyle;
        private IChannel _activeChannel;
        private ICurve _activeCurve;
        /// <summary>
        /// Lower limit on point count for Ctrl-click deletion; it defaults to 0.
        /// </summary>
        private int _minimumPoints;
        private IList<ICurve> _curves;
        private IControlPoint _pickedPoint;
        /// <summary>
        /// Snapshot of the points being dragged; null whenever no point drag is in progress.
        /// </summary>
        private IControlPoint[] _dragPoints;
        private System.Windows.Forms.Timer _hoverTimer;
        /// <summary>
        /// Set when a hover has been started, so EndHover knows whether to send a stop
        /// notification.
        /// </summary>
        private bool _startHover;
        /// <summary>
        /// The point the cursor currently rests on, or null; read when the hover timer fires.
        /// </summary>
        private IControlPoint _hoverPoint;
        private HoverBase m_hoverForm;
        /// <summary>
        /// Plot area in client pixels, updated by OnResize and used for the background fill and the
        /// scale range.
        /// </summary>
        private RectangleF m_clientRect;

        private System.Windows.Forms.Panel m_leftPanel;
        private System.Windows.Forms.Panel m_bottomPanel;
        private System.Windows.Forms.Panel m_rightPanel;
        private System.Windows.Forms.Panel m_topPanel;
        private System.Windows.Forms.Label m_xLabel;
        private System.Windows.Forms.Label m_coordLabel;
        private Label m_curveNameLabel;
        private System.Windows.Forms.ComboBox m_curvesCmbo;

        /// <summary>
        /// Cached graph-space bounds of the active curve, starting as a unit square at the origin
        /// until first computed.
        /// </summary>
        private RectangleF _bounds = new RectangleF(0, 0, 1, 1);
        private Selection<IControlPoint> _selection = new Selection<IControlPoint>();

        /// <summary>
        /// Initial translucent grey fill, used until the first non-empty resize replaces it with
        /// the gradient brush.
        /// </summary>
        Brush m_bkgBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(64, 64, 64, 64));

        /// <summary>
        /// Spacing of major ticks and grid lines in pixels.
        /// </summary>
        private int _majorTickSpacing = 60;

        /// <summary>
        /// Thickness in pixels of each side panel, also used to inset the plot rectangle and
        /// labels.
        /// </summary>
        private int m_panelSize = 32;
        /// <summary>
        /// Thick pen for the x and y axes through the graph origin; disposed with the control.
        /// </summary>
        private Pen m_axisPen = new Pen(Color.DarkGray, 4);

        #endregion
    }
}
