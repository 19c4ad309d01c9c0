/*
 * Lays out, draws and hit-tests a nested statechart, all in chart coordinates. Layout grows
 * composite states until they fit their children. Draw paints the states recursively, then every
 * transition found by GetTransitions, then any dragged transition. Pick and the other pick methods
 * map a point to a transition end or line, a state part or a region. GetRegionBounds,
 * GetBorderPoint and HeaderHeight are the geometry shared by drawing and picking, so both agree on
 * where headers, regions and borders lie. HeaderHeight follows the font, so a font change raises
 * Changed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

using Sce.Atf;

namespace Pridaren.Controls.Statecharts
{
    /// <summary>
    /// Lays out, draws and picks a statechart in chart coordinates for the statechart control. A state
    /// is a box with its name in a header; its statecharts are regions side by side below the header,
    /// each as wide as its Size, with a divider between them. Pseudo-states are circles. Transitions
    /// are arrows between points on the states' borders.</summary>
    public class StatechartRenderer : IDisposable
    {
        public StatechartRenderer(Font font)
        {
            m_font = font;
        }

        /// <summary>Raised when a setting changes the drawing, so the control lays out and redraws</summary>
        public event EventHandler Changed;

        public Font Font
        {
            get { return m_font; }
            set
            {
                m_font = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The transition whose end is being dragged; it is drawn as DragTransition instead</summary>
        public ITransition OriginalTransition { get; set; }

        /// <summary>The transition being dragged; a missing end is drawn at DragPoint</summary>
        public ITransition DragTransition { get; set; }

        /// <summary>Where the pointer is during a drag, in chart coordinates</summary>
        public Point DragPoint { get; set; }

        /// <summary>
        /// A drag is in progress exactly while DragTransition is set; clearing it ends the drag.
        /// </summary>
        public bool IsDraggingTransition
        {
            get { return DragTransition != null; }
        }

        public Rectangle GetBounds(IStateBase state)
        {
            return new Rectangle(state.TopLeft, state.Size);
        }

        /// <summary>The union of the states' bounds; empty for no states</summary>
        public Rectangle GetBounds(IEnumerable<IStateBase> states)
        {
            Rectangle result = Rectangle.Empty;
            bool first = true;
            foreach (IStateBase state in states)
            {
                // The first state's bounds seed the union, so Rectangle.Empty at (0,0) is not
                // folded in to stretch the result to the origin.
                result = first ? GetBounds(state) : Rectangle.Union(result, GetBounds(state));
                first = false;
            }
            return result;
        }

        /// <summary>Grows regions and composite states, innermost first, until they hold their states</summary>
        public void Layout(IStatechart root, Graphics g)
        {
            // Only the root's direct states are walked here. Deeper states are handled by the
            // recursive call on each region before this state's own size is worked out, so inner
            // regions are already grown when their extents are measured.
            foreach (IStateBase state in root.States)
            {
                var composite = state as IState;
                if (composite == null || composite.Statecharts.Count == 0)
                    continue;
                foreach (IStatechart region in composite.Statecharts)
                    Layout(region, g);

                int left = state.TopLeft.X;
                // The bottom starts just below the header plus a margin, so an empty composite
                // state still has room for its header.
                int bottom = state.TopLeft.Y + HeaderHeight + Margin;
                foreach (IStatechart region in composite.Statecharts)
                {
                    // Width needed from the region's left edge to its rightmost child, plus a
                    // margin. Example: left 100 and a child whose Right is 180 need 180 - 100 + 16
                    // = 96; a region of Size 80 grows to 96, while one of 120 keeps 120. Regions
                    // never shrink.
                    int needed = Margin;
                    foreach (IStateBase child in region.States)
                    {
                        Rectangle r = GetBounds(child);
                        needed = Math.Max(needed, r.Right - left + Margin);
                        bottom = Math.Max(bottom, r.Bottom + Margin);
                    }
                    if (region.Size < needed)
                        region.Size = needed;
                    // Regions sit side by side, so the next one starts where this one's Size ends;
                    // left finishes at the right edge of the last region.
                    left += region.Size;
                }
                // The state only grows: its width to cover all regions, its height to cover the
                // lowest child plus margin. It is assigned only when the size actually differs.
                var size = new Size(Math.Max(state.Size.Width, left - state.TopLeft.X), Math.Max(state.Size.Height, bottom - state.TopLeft.Y));
                if (size != state.Size)
                    state.Size = size;
            }
        }

        /// <summary>
        /// The dragTransition argument, not the DragTransition property, is what gets drawn last.
        /// OriginalTransition is skipped in the loop, so the transition being edited is not shown
        /// twice.
        /// </summary>
        public void Draw(IStatechart root, Graphics g, Selection<IStatechartObject> selection, ITransition dragTransition)
        {
            DrawStates(root, g, selection);
            foreach (ITransition transition in GetTransitions(root))
            {
                if (transition == OriginalTransition)
                    continue;
                Pen pen = m_transitionPen;
                // The most recently selected object gets the solid pen; other selected ones get
                // the dotted pen.
                if (selection != null && selection.Contains(transition))
                    pen = selection.LastSelected == transition ? m_lastHighlightPen : m_highlightPen;
                DrawTransition(transition, pen, g);
            }
            if (dragTransition != null)
                DrawTransition(dragTransition, m_transitionPen, g);
        }

        /// <summary>Picks transition ends and lines first, then the innermost state part at the point;
        /// elsewhere the root statechart</summary>
        public HitRecord Pick(IStatechart root, Point p)
        {
            // Transitions are tested before states, so a line crossing a state box wins. Within
            // each transition the destination end is tried first, then the source end, then the
            // line, so a click near an end picks the end rather than the line.
            foreach (ITransition transition in GetTransitions(root))
            {
                PointF from = GetBorderPoint(transition.FromState, transition.FromPosition);
                PointF to = GetBorderPoint(transition.ToState, transition.ToPosition);
                if (Distance(p, to) <= Tolerance)
                    return new HitRecord(HitType.TransitionDestination, transition, 0);
                if (Distance(p, from) <= Tolerance)
                    return new HitRecord(HitType.TransitionSource, transition, 0);
                if (DistanceToSegment(p, from, to) <= Tolerance)
                    return new HitRecord(HitType.Transition, transition, 0);
            }
            HitRecord? hit = PickIn(root, p);
            // A point over no state picks the root itself, so Pick never returns HitType.None.
            return hit ?? new HitRecord(HitType.Statechart, root, 0);
        }

        /// <summary>The states at the point, innermost first</summary>
        public IEnumerable<IStateBase> PickStates(IStatechart root, Point p)
        {
            // CollectStates adds a composite only after the states of its regions, so inner states
            // come first: a point inside child C of state S yields [C, S].
            var result = new List<IStateBase>();
            CollectStates(root, p, result);
            return result;
        }

        /// <summary>The region of the state at the point, or null</summary>
        public IStatechart PickStatechart(IStateBase state, Point p)
        {
            var composite = state as IState;
            if (composite == null)
                return null;
            // GetRegionBounds returns rectangles in the same order as Statecharts, so the counter
            // pairs each rectangle with its statechart.
            int i = 0;
            foreach (Rectangle region in GetRegionBounds(composite))
            {
                if (region.Contains(p))
                    return composite.Statecharts[i];
                i++;
            }
            return null;
        }

        public void Dispose()
        {
            m_statePen.Dispose();
            m_transitionPen.Dispose();
            m_highlightPen.Dispose();
            m_lastHighlightPen.Dispose();
            m_dividerPen.Dispose();
        }

        private int HeaderHeight
        {
            // The header is the font's height plus 4, so a 13-pixel font gives a 17-pixel header.
            get { return m_font.Height + 4; }
        }

        private void DrawStates(IStatechart statechart, Graphics g, Selection<IStatechartObject> selection)
        {
            // States are drawn in list order, so later ones paint over earlier ones; PickIn and
            // CollectStates walk the list backward to match.
            foreach (IStateBase state in statechart.States)
            {
                Rectangle r = GetBounds(state);
                var pseudoState = state as IPseudoState;
                if (pseudoState != null)
                {
                    DrawPseudoState(pseudoState, r, g);
                }
                else
                {
                    g.FillRectangle(Brushes.LightYellow, r);
                    g.DrawRectangle(m_statePen, r);
                    var composite = state as IState;
                    if (composite != null)
                    {
                        var header = new Rectangle(r.X, r.Y, r.Width, HeaderHeight);
                        g.DrawString(composite.Name, m_font, Brushes.Black, header, s_centred);
                        Rectangle[] regions = GetRegionBounds(composite);
                        for (int i = 0; i < regions.Length; i++)
                        {
                            // A divider goes on the right edge of every region but the last, whose
                            // right edge is the state's own border.
                            if (i < regions.Length - 1)
                                g.DrawLine(m_dividerPen, regions[i].Right, regions[i].Top, regions[i].Right, regions[i].Bottom);
                            // Nested states are drawn after their parent's fill, so they appear on
                            // top of it.
                            DrawStates(composite.Statecharts[i], g, selection);
                        }
                    }
                }
                // The selection outline is drawn after the state's contents, and pseudo-states get
                // the same rectangular outline as states.
                if (selection != null && selection.Contains(state))
                    g.DrawRectangle(selection.LastSelected == state ? m_lastHighlightPen : m_highlightPen, r);
            }
        }

        private void DrawPseudoState(IPseudoState state, Rectangle r, Graphics g)
        {
            // A pseudo-state is the largest circle that fits at the top-left of its box, so a
            // 30×20 box gets a 20-pixel circle.
            int d = Math.Min(r.Width, r.Height);
            var circle = new Rectangle(r.X, r.Y, d, d);
            switch (state.Type)
            {
                case PseudostateType.Start:
                    g.FillEllipse(Brushes.Black, circle);
                    break;
                case PseudostateType.Final:
                    g.FillEllipse(Brushes.White, circle);
                    g.DrawEllipse(m_statePen, circle);
                    // The inner dot shrinks by a quarter of the diameter on each side: d = 20
                    // gives a 10-pixel dot.
                    circle.Inflate(-d / 4, -d / 4);
                    g.FillEllipse(Brushes.Black, circle);
                    break;
                default:
                    g.FillEllipse(Brushes.White, circle);
                    g.DrawEllipse(m_statePen, circle);
                    // Both history types fall to the default branch; ShallowHistory shows "H" and
                    // DeepHistory "H*".
                    g.DrawString(state.Type == PseudostateType.DeepHistory ? "H*" : "H", m_font, Brushes.Black, circle, s_centred);
                    break;
            }
        }

        private void DrawTransition(ITransition transition, Pen pen, Graphics g)
        {
            // An end whose state is null is the loose end of a drag and is drawn at DragPoint.
            PointF from = transition.FromState != null ? GetBorderPoint(transition.FromState, transition.FromPosition) : DragPoint;
            PointF to = transition.ToState != null ? GetBorderPoint(transition.ToState, transition.ToPosition) : DragPoint;
            g.DrawLine(pen, from, to);

            // the arrow head at the destination
            double angle = Math.Atan2(to.Y - from.Y, to.X - from.X);
            // Two strokes of ArrowSize, 0.4 radians either side of the line's direction and
            // running back from the tip, form the head.
            foreach (double side in new[] { -0.4, 0.4 })
                g.DrawLine(pen, to, new PointF(to.X - ArrowSize * (float)Math.Cos(angle + side), to.Y - ArrowSize * (float)Math.Sin(angle + side)));

            // Built as "event [guard] / action", leaving out empty parts, and drawn starting at
            // the midpoint of the line.
            string label = transition.Event;
            if (!string.IsNullOrEmpty(transition.Guard))
                label += " [" + transition.Guard + "]";
            if (!string.IsNullOrEmpty(transition.Action))
                label += " / " + transition.Action;
            if (!string.IsNullOrEmpty(label))
                g.DrawString(label, m_font, Brushes.Black, (from.X + to.X) / 2, (from.Y + to.Y) / 2);
        }

        private HitRecord? PickIn(IStatechart statechart, Point p)
        {
            IList<IStateBase> states = statechart.States;
            // Walks backward so the topmost, last-drawn state is picked first.
            for (int i = states.Count - 1; i >= 0; i--)
            {
                IStateBase state = states[i];
                Rectangle r = GetBounds(state);
                Rectangle outer = r;
                // The test box is grown by Tolerance so a point just outside the border still
                // counts as on it.
                outer.Inflate(Tolerance, Tolerance);
                if (!outer.Contains(p))
                    continue;

                var composite = state as IState;
                Rectangle[] regions = composite != null ? GetRegionBounds(composite) : new Rectangle[0];
                for (int j = 0; j < regions.Length; j++)
                {
                    // A point inside a region first tries that region's states; only when none is
                    // hit are the outer state's own parts tested.
                    if (regions[j].Contains(p))
                    {
                        HitRecord? inner = PickIn(composite.Statecharts[j], p);
                        if (inner != null)
                            return inner;
                    }
                }

                if (state is IPseudoState)
                {
                    int d = Math.Min(r.Width, r.Height);
                    var centre = new PointF(r.X + d / 2f, r.Y + d / 2f);
                    // A band of Tolerance either side of the circle is the border, inside it is
                    // the state, and a point in the box but outside the circle falls through to
                    // the states below. Example: d = 20, radius 10; distance 12 is border, 5 is
                    // state, 15 falls through.
                    if (Math.Abs(Distance(p, centre) - d / 2f) <= Tolerance)
                        return new HitRecord(HitType.StateBorder, state, GetBorderPosition(r, p));
                    if (Distance(p, centre) < d / 2f)
                        return new HitRecord(HitType.State, state, 0);
                    continue;
                }
                // The sizing corner is the point (r.Right, r.Bottom), picked within 2 × Tolerance
                // (8 units) and tested before the border, so the corner picks sizing rather than
                // border.
                if (Distance(p, new PointF(r.Right, r.Bottom)) <= 2 * Tolerance)
                    return new HitRecord(HitType.StateBottomLeft, state, 0);
                // Any point within Tolerance of a side's line is a border hit, so the band reaches
                // inside the box as well as outside.
                if (Math.Abs(p.X - r.Left) <= Tolerance || Math.Abs(p.X - r.Right) <= Tolerance ||
                    Math.Abs(p.Y - r.Top) <= Tolerance || Math.Abs(p.Y - r.Bottom) <= Tolerance)
                    return new HitRecord(HitType.StateBorder, state, GetBorderPosition(r, p));
                for (int j = 0; j < regions.Length; j++)
                {
                    // A divider hit needs the point within Tolerance of a region's right edge, not
                    // the last region's, and not above the region's top, so the header never
                    // counts; HitObject is the region left of the line.
                    if (j < regions.Length - 1 && Math.Abs(p.X - regions[j].Right) <= Tolerance && p.Y >= regions[j].Top)
                        return new HitRecord(HitType.Divider, composite.Statecharts[j], 0);
                    if (regions[j].Contains(p))
                        return new HitRecord(HitType.Statechart, composite.Statecharts[j], 0);
                }
                // Inside the box but on no border, divider or region: the header of a composite
                // state, or anywhere within a plain state.
                return new HitRecord(HitType.State, state, 0);
            }
            return null;
        }

        private void CollectStates(IStatechart statechart, Point p, List<IStateBase> result)
        {
            IList<IStateBase> states = statechart.States;
            for (int i = states.Count - 1; i >= 0; i--)
            {
                // Uses the exact bounds, without the Tolerance band PickIn allows.
                if (!GetBounds(states[i]).Contains(p))
                    continue;
                var composite = states[i] as IState;
                if (composite != null)
                    foreach (IStatechart region in composite.Statecharts)
                        CollectStates(region, p, result);
                result.Add(states[i]);
            }
        }

        /// <summary>The regions below the header, side by side; the last one reaches the state's right side</summary>
        private Rectangle[] GetRegionBounds(IState state)
        {
            Rectangle r = GetBounds(state);
            IList<IStatechart> regions = state.Statecharts;
            var result = new Rectangle[regions.Count];
            int x = r.Left;
            int top = r.Top + HeaderHeight;
            for (int i = 0; i < regions.Count; i++)
            {
                // Every region but the last takes its Size; the last fills what remains, never
                // below 0. Example: a state at x 0 and 200 wide with sizes 80 and 50 gets regions
                // 0–80 and 80–200, the last 120 wide whatever its Size.
                int width = i == regions.Count - 1 ? Math.Max(0, r.Right - x) : regions[i].Size;
                result[i] = new Rectangle(x, top, width, Math.Max(0, r.Bottom - top));
                x += width;
            }
            return result;
        }

        private IEnumerable<ITransition> GetTransitions(IStatechart statechart)
        {
            foreach (IStateBase state in statechart.States)
            {
                foreach (ITransition transition in state.OutgoingTransitions)
                    yield return transition;
                var composite = state as IState;
                if (composite != null)
                    foreach (IStatechart region in composite.Statecharts)
                        foreach (ITransition transition in GetTransitions(region))
                            yield return transition;
            }
        }

        /// <summary>The position on the rectangle's border nearest to the point</summary>
        private static float GetBorderPosition(Rectangle r, Point p)
        {
            // Width and height of at least 1 keep the fractions finite for a zero-sized box.
            float w = Math.Max(1, r.Width), h = Math.Max(1, r.Height);
            float x = Math.Max(0, Math.Min(1, (p.X - r.Left) / w));
            float y = Math.Max(0, Math.Min(1, (p.Y - r.Top) / h));
            float top = Math.Abs(p.Y - r.Top), right = Math.Abs(p.X - r.Right);
            float bottom = Math.Abs(p.Y - r.Bottom), left = Math.Abs(p.X - r.Left);
            // The nearest side wins, ties going top, right, bottom, left; bottom and left run
            // backwards so positions keep going clockwise. Example: a 100×50 box at (0,0) and
            // point (30,48): bottom is nearest (2 away), x = 0.3, so the position is 2 + 0.7 =
            // 2.7.
            float min = Math.Min(Math.Min(top, right), Math.Min(bottom, left));
            if (min == top)
                return x;
            if (min == right)
                return 1 + y;
            if (min == bottom)
                return 2 + (1 - x);
            return 3 + (1 - y);
        }

        /// <summary>The point at the border position; on a pseudo-state's circle</summary>
        private PointF GetBorderPoint(IStateBase state, float position)
        {
            Rectangle r = GetBounds(state);
            // The integer part picks the side, clamped to 0–3, and the remainder is the fraction
            // along it; a position of 4 or more stays on side 3 with a fraction of 1 or more.
            // Example: 2.7 on the 100×50 box is side 2, t 0.7, point (30, 50), matching
            // GetBorderPosition.
            int side = Math.Max(0, Math.Min(3, (int)position));
            float t = position - side;
            PointF p;
            switch (side)
            {
                case 0: p = new PointF(r.Left + t * r.Width, r.Top); break;
                case 1: p = new PointF(r.Right, r.Top + t * r.Height); break;
                case 2: p = new PointF(r.Right - t * r.Width, r.Bottom); break;
                default: p = new PointF(r.Left, r.Bottom - t * r.Height); break;
            }
            if (state is IPseudoState)
            {
                float radius = Math.Min(r.Width, r.Height) / 2f;
                var centre = new PointF(r.X + radius, r.Y + radius);
                float d = Distance(p, centre);
                if (d > 0)
                    p = new PointF(centre.X + (p.X - centre.X) * radius / d, centre.Y + (p.Y - centre.Y) * radius / d);
            }
            return p;
        }

        private static float Distance(PointF a, PointF b)
        {
            return (float)Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
        }

        private static float DistanceToSegment(PointF p, PointF a, PointF b)
        {
            float dx = b.X - a.X, dy = b.Y - a.Y;
            float lengthSquared = dx * dx + dy * dy;
            // t is the projection of p onto the segment clamped to 0–1, so beyond either end the
            // distance is to that end; a zero-length segment measures to a.
            float t = lengthSquared > 0 ? Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / lengthSquared)) : 0;
            return Distance(p, new PointF(a.X + t * dx, a.Y + t * dy));
        }

        /// <summary>
        /// Tolerance is the pick band in chart units used by all picking, Margin the padding Layout
        /// adds around children, ArrowSize the length of each arrowhead stroke.
        /// </summary>
        private const int Tolerance = 4;
        private const int Margin = 16;
        private const float ArrowSize = 8;

        private Font m_font;
        private readonly Pen m_statePen = new Pen(Color.DimGray);
        private readonly Pen m_transitionPen = new Pen(Color.Gray);
        private readonly Pen m_highlightPen = new Pen(Color.OrangeRed, 2) { DashStyle = DashStyle.Dot };
        private readonly Pen m_lastHighlightPen = new Pen(Color.OrangeRed, 2);
        private readonly Pen m_dividerPen = new Pen(Color.DimGray) { DashStyle = DashStyle.Dash };
        private static readonly StringFormat s_centred = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
    }
}
