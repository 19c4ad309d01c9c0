/*
 * Renders a finite-state-machine style circuit: each element is a circle sized by how many wires
 * it has, and each wire is a straight line or circular arc ending in an arrowhead, with an
 * optional centered label. DrawCircuit and Pick both call RouteWires first, which gives every wire
 * a route index per source element; index 0 is a straight line between facing rims, and higher
 * indices are arcs bowed further out, so parallel and opposite transitions do not overlap.
 * GetWireGeometry supplies the geometry for both drawing and hit testing, so a change there moves
 * both together. Pens and the text brush are cached per instance, rebuilt by the color setters and
 * released by Dispose, and every setter that changes a value calls OnRedraw.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

using Sce.Atf;
using Pridaren.VectorMath;

namespace Pridaren.Controls.Circuits
{
    /// <summary>
    /// Circuit style controlling rendering API; maintains internal GDI drawing resources</summary>
    public class FsmCircuitStyle :
        CircuitStyle,
        IDisposable
    {
        /// <summary>
        /// Creates a new CircuitStyle</summary>
        /// <param name="font">Default font for circuit element labels</param>
        public FsmCircuitStyle(Font font)
        {
            // Assigned through the property so the cached font height is set along with the font.
            Font = font;
            
            m_fillColor = Color.LightSteelBlue;
            
            m_textColor = Color.Black;
            m_textBrush = new SolidBrush(m_textColor);
            
            m_outlineColor = Color.DimGray;
            m_outlinePen = new Pen(m_outlineColor);
            
            m_highlightColor = Color.OrangeRed;
            // Both highlight pens share color and width: the dotted one marks ordinary selected
            // objects and the solid one marks the last-selected object.
            m_highlightPen = new Pen(m_highlightColor, HighLightWidth);
            m_highlightPen.DashStyle = DashStyle.Dot;
            m_lastHighlightPen = new Pen(m_highlightColor, HighLightWidth);
            
            m_transitionColor = Color.Gray;
            m_transitionPen = new Pen(m_transitionColor, 1.0f);
            
            m_connectorColor = Color.Silver;
            m_connectorPen = new Pen(m_connectorColor);
        }

        #region IDisposable Members

        /// <summary>
        /// Releases all reusable GDI resources</summary>
        public void Dispose()
        {
            // Every drawing path uses these cached pens and the brush, so drawing with this style
            // after Dispose would use released GDI objects.
            m_textBrush.Dispose();
            m_outlinePen.Dispose();
            m_highlightPen.Dispose();
            m_lastHighlightPen.Dispose();
            m_transitionPen.Dispose();
            m_connectorPen.Dispose();
        }

        #endregion

        /// <summary>
        /// Gets or sets the fill color for nodes</summary>
        [DefaultValue(typeof (Color), "LightSteelBlue")]
        public Color FillColor
        {
            get { return m_fillColor; }
            set
            {
                // No brush is cached for the fill because DrawElement builds a fresh gradient
                // brush from this color on every paint, so only the value and a redraw are needed.
                if (value != m_fillColor)
                {
                    m_fillColor = value;
                    OnRedraw();
                }
            }
        }

        /// <summary>
        /// Gets or sets the outline color for nodes</summary>
        [DefaultValue(typeof (Color), "DimGray")]
        public Color OutlineColor
        {
            get { return m_outlineColor; }
            set
            {
                if (m_outlineColor != value)
                {
                    // The old pen is disposed before it is replaced, so repeated color changes do
                    // not pile up GDI handles.
                    m_outlinePen.Dispose();
                    m_outlineColor = value;
                    m_outlinePen = new Pen(m_outlineColor);
                    OnRedraw();
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of element highlighting</summary>
        [DefaultValue(typeof (Color), "OrangeRed")]
        public Color HighlightColor
        {
            get { return m_highlightColor; }
            set
            {
                if (m_highlightColor != value)
                {
                    // Both highlight pens are rebuilt together and the dotted style is reapplied,
                    // so selected and last-selected objects keep the same color.
                    m_highlightPen.Dispose();
                    m_lastHighlightPen.Dispose();
                    m_highlightColor = value;
                    m_highlightPen = new Pen(m_highlightColor, HighLightWidth);
                    m_highlightPen.DashStyle = DashStyle.Dot;
                    m_lastHighlightPen = new Pen(m_highlightColor, HighLightWidth);
                    OnRedraw();
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of transition arcs for circuits</summary>
        [DefaultValue(typeof (Color), "Gray")]
        public Color TransitionColor
        {
            get { return m_transitionColor; }
            set
            {
                if (m_transitionColor != value)
                {
                    m_transitionPen.Dispose();
                    m_transitionColor = value;
                    m_transitionPen = new Pen(m_transitionColor, 1.0f);
                    OnRedraw();
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of element node labels</summary>
        [DefaultValue(typeof (Color), "Black")]
        public Color TextColor
        {
            get { return m_textColor; }
            set
            {
                if (value != m_textColor)
                {
                    m_textBrush.Dispose();
                    m_textColor = value;
                    m_textBrush = new SolidBrush(m_textColor);
                    OnRedraw();
                }
            }
        }

        /// <summary>
        /// Font for drawing text</summary>
        [DefaultValue(typeof (Font), "Microsoft Sans Serif, 8pt, style=regular")]
        public Font Font
        {
            get { return m_font; }
            set
            {
                // Font does not overload equality, so this compares references and assigning an
                // equal but distinct Font still triggers a redraw.
                if (m_font != value)
                {
                    m_font = value;
                    m_fontHeight = m_font.Height;
                    OnRedraw();
                }
            }
        }

        /// <summary>
        /// Gets or sets route offset, in pixels, for multiple wires between the same endpoints</summary>
        [DefaultValue(24)]
        public int RouteOffset
        {
            get { return m_routeOffset; }
            set
            {
                // Values below 1 are reported through Outputs and clamped to 1 instead of
                // rejected, so the offset stays positive; for example, setting 0 logs the error
                // and stores 1.
                if (value < 1)
                {
                    Outputs.WriteLine(OutputMessageType.Error,
                                      "Route offset must be greater than 0");
                    value = 1;
                }
                if (m_routeOffset != value)
                {
                    m_routeOffset = value;
                    OnRedraw();
                }
            }
        }

        /// <summary>
        /// Gets or sets the transition arrow size</summary>
        [DefaultValue(8)]
        public int ArrowSize
        {
            get { return m_arrowSize; }
            set
            {
                // Same clamping rule as RouteOffset, so each arrow barb is at least 1 unit long.
                if (value < 1)
                {
                    Outputs.WriteLine(OutputMessageType.Error,
                                      "Arrow size must be greater than 0");
                    value = 1;
                }
                if (m_arrowSize != value)
                {
                    m_arrowSize = value;
                    OnRedraw();
                }
            }
        }

        /// <summary>
        /// Gets or sets the pick tolerance, in pixels</summary>
        [DefaultValue(3)]
        public int PickTolerance
        {
            get { return m_pickTolerance; }
            set
            {
                // For an int, this is the same below-1 test as the other range setters, and it
                // also clamps to 1.
                if (value <= 0)
                {
                    Outputs.WriteLine(OutputMessageType.Error,
                                      "The pick tolerance must be greater than zero.");
                    value = 1;
                }
                if (m_pickTolerance != value)
                {
                    m_pickTolerance = value;
                    OnRedraw();
                }
            }
        }

        /// <summary>
        /// Gets and sets the color used when drawing 'hidden' elements' connections</summary>
        [DefaultValue(typeof(Color), "Silver")]
        public Color ConnectorColor
        {
            get { return m_connectorColor; }
            set
            {
                if (m_connectorColor != value)
                {
                    m_connectorPen.Dispose();
                    m_connectorColor = value;
                    m_connectorPen = new Pen(m_connectorColor);
                    OnRedraw();
                }
            }
        }

        /// <summary>
        /// Draws circuit</summary>
        /// <param name="elements">Collection of elements, connected by wires, that comprise circuit</param>
        /// <param name="selection">Current selection</param>
        /// <param name="g">Graphics context</param>
        public override void DrawCircuit(IList<IElement> elements, Selection<ICircuitObject> selection, Graphics g)
        {
            // Draw each element
            foreach (IElement element in elements)
            {
                // Elements are drawn first and in list order, so wires paint over circles and
                // later elements cover earlier ones; Pick scans in reverse to match this stacking.
                DrawElement(element, g);
                if (selection != null && selection.Contains(element))
                {
                    // Selected elements get a ring drawn on top of the circle just painted.
                    var pen = m_highlightPen;
                    if (selection.LastSelected == element)
                    {
                        pen = m_lastHighlightPen;
                    }
                    HighlightElement(element, pen, g);
                }
            }

            // Identify and count each wire route(from source to target)
            Dictionary<IWire, int> routedWires = RouteWires(elements);

            // Draw each wire
            foreach (KeyValuePair<IWire, int> entry in routedWires)
            {
                IWire wire = entry.Key;
                if (wire == OriginalWire)
                {
                    // don't draw drag, the one being moved, in its original spot
                    continue;
                }

                // The route index from RouteWires decides between a straight line (0) and how far
                // the arc bows.
                int route = entry.Value;
                var pen = m_transitionPen;
                // Wires touching a hidden element use the lighter connector pen, and selection
                // below overrides this.
                if (wire.OutputElement.Hidden || wire.InputElement.Hidden)
                {
                    pen = m_connectorPen;
                }

                if (selection != null && selection.Contains(wire))
                {
                    pen = m_highlightPen;
                    if (selection.LastSelected == wire)
                    {
                        pen = m_lastHighlightPen;
                    }
                }

                DrawWire(wire, route, pen, g);

            }

            // A drag wire with one end still unattached has no route and is drawn as a rubber-band
            // segment from the attached element's rim to DragPoint; a drag wire with both ends
            // attached is routed and drawn in the loop above.
            if (DragWire != null &&
                (DragWire.OutputElement == null || DragWire.InputElement == null))
            {
                DrawPartialWire(DragWire, DragPoint, m_transitionPen, g);
            }
        }

        /// <summary>
        /// Gets rectangle that bounds element</summary>
        /// <param name="element">Element</param>
        /// <param name="g">Graphics context</param>
        /// <returns>Rectangle that bounds element</returns>
        public override Rectangle GetBounds(IElement element, Graphics g)
        {
            float radius = GetRadius(element);
            // Maps the element's square from circuit coordinates through g's current transform;
            // 2*radius is truncated, so a radius of 33.4 gives a 66-unit side.
            return GdiUtil.Transform(g.Transform, new Rectangle(element.Position.X, element.Position.Y, (int)(2*radius), (int)(2*radius)));
        }

        /// <summary>
        /// Picks circuit element or wire under point</summary>
        /// <param name="elements">Collection of circuit elements that comprise the circuit</param>
        /// <param name="p">Pick point in local coords</param>
        /// <param name="pickedElement">Picked element or null if no element picked</param>
        /// <param name="pickedInput">Picked input pin or null if no input pin picked</param>
        /// <param name="pickedOutput">Picked output pin or null if no output pin picked</param>
        /// <param name="pickedWire">Picked wire or null if no wire picked</param>
        /// <param name="g">Graphics context</param>
        public override void Pick(IList<IElement> elements, Point p, 
                                   out IElement pickedElement, out IPin pickedInput, out IPin pickedOutput, out IWire pickedWire, 
                                   Graphics g)
        {
            pickedElement = null;
            pickedInput = null;
            pickedOutput = null;
            pickedWire = null;

            // Routing is computed here as well, so hit testing uses the same arc geometry that
            // DrawCircuit painted.
            var routedWires = RouteWires(elements);

            // Search backwards, to select from front to back.
            for (int i = elements.Count - 1; i >= 0; i--)
            {
                IElement element = elements[i];
                // The first hit when scanning from the end of the list is the element drawn on
                // top.
                if (Pick(element, p))
                {
                    pickedElement = element;
                    // Pin detection only tells the rim band from the interior, so the same point
                    // can return both an input and an output pin.
                    pickedInput = PickInput(element, p, routedWires);
                    pickedOutput = PickOutput(element, p);
                    break;
                }
            }

            // Wires are tested only when no element was hit, so a circle covers any wire passing
            // beneath it.
            if (pickedElement == null)
            {
                foreach (var entry in routedWires)
                {
                    IWire wire = entry.Key;
                    int route = entry.Value;
                    if (PickWire(wire, new Vec2F(p.X, p.Y), route))
                    {
                        pickedWire = wire;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Gets rectangle that bounds element control</summary>
        /// <param name="element">Element</param>
        /// <param name="g">Graphics context</param>
        /// <returns>Rectangle that bounds element control</returns>
        public override Rectangle GetElementControlBounds(IElement element, Graphics g)
        {
            // This style gives elements no separate control area, so an empty rectangle is
            // reported.
            return Rectangle.Empty;
        }
        

        private void DrawElement(IElement element, Graphics g)
        {
            RectangleF r = GetBoundingRect(element);
            // Elements whose square lies wholly outside the clip region are skipped.
            if (g.ClipBounds.IntersectsWith(r))
            {
                // Hidden elements get a plain white disc with the connector outline and no name,
                // matching the connector pen used for their wires.
                if (element.Hidden)
                {
                    g.FillEllipse(Brushes.White, r);
                    g.DrawEllipse(m_connectorPen, r);
                }
                else
                {
                    // The gradient depends on each element's rectangle, so the brush is created
                    // per element and disposed right after filling.
                    using (var brush = new LinearGradientBrush(r, Color.White, m_fillColor,
                                                               LinearGradientMode.ForwardDiagonal))
                    {
                        g.FillEllipse(brush, r);
                        g.DrawEllipse(m_outlinePen, r);
                    }
                }

                if (!element.Hidden)
                {
                    g.DrawString(element.Name, m_font, m_textBrush, r, s_stringFormat);
                }
            }
        }

        private void HighlightElement(IElement element, Pen pen, Graphics g)
        {
            var radius =GetRadius(element);
            Rectangle rect;
            var location = element.Position;
            // Uses the same top-left position and 2*radius square as GetBoundingRect, truncated to
            // integers, so the ring traces the element's outline.
            rect = new Rectangle(location.X, element.Position.Y, (int)(2*radius), (int)(2*radius));
            g.DrawEllipse(pen, rect);
        }

        private bool Pick(IElement element, Point p)
        {
            CircleF boundary = GetBoundary(element);
            // Growing the radius by the tolerance lets a click just outside the drawn circle still
            // pick it; a radius of 32 with tolerance 3 gives a pick circle of radius 35.
            boundary.Radius += m_pickTolerance;
            return boundary.Contains(new Vec2F(p.X, p.Y));
        }

        private IPin PickInput(IElement element, Point p, IDictionary<IWire, int> routedWires)
        {
            IPin pin = null;
            CircleF boundary = GetBoundary(element);
            // Shrinking the circle leaves a band around the rim; with radius 32 and tolerance 3,
            // points about 29 to 35 from the center return the type's first input pin, and points
            // nearer the center return null.
            boundary.Radius -= m_pickTolerance;
            if (!boundary.Contains(new Vec2F(p.X, p.Y)))
            {
                if (element.Type.InputPins.Length > 0)
                {
                    pin = element.Type.InputPins[0];
                }
            }
            return pin;
        }

        private IPin PickOutput(IElement element, Point p)
        {
            IPin pin = null;
            CircleF boundary = GetBoundary(element);
            boundary.Radius -= m_pickTolerance;
            // Same rim-band test as PickInput, returning the type's first output pin when it has
            // one.
            if (!boundary.Contains(new Vec2F(p.X, p.Y)))
            {
                if (element.Type.OutputPins.Length > 0)
                {
                    pin = element.Type.OutputPins[0];
                }
            }
            return pin;
        }

        private bool PickWire(IWire wire, Vec2F p, int route)
        {
            // For a straight route, the point must be closer than the tolerance to the segment;
            // for an arc, it must be that close to the full circle and then lie on the side of the
            // chord where the drawn arc runs.
            bool hit = false;
            var closestPoint = new Vec2F();
            var startPoint = new Vec2F();
            var endPoint = new Vec2F();
            var circle = new CircleF();
            bool moreThan180 = false;
            if (GetWireGeometry(wire, route, ref startPoint, ref endPoint, ref circle, ref moreThan180))
            {
                var wireSeg = new Seg2F(startPoint, endPoint);
                closestPoint = Seg2F.Project(wireSeg, p);
                if (Vec2F.Distance(closestPoint, p) < m_pickTolerance)
                {
                    hit = true;
                }
            }
            else if (CircleF.Project(p, circle, ref closestPoint) &&
                     Vec2F.Distance(closestPoint, p) < m_pickTolerance)
            {
                Vec2F axis = endPoint - startPoint;
                Vec2F centerDir = circle.Center - startPoint;
                Vec2F pickDir = p - startPoint;
                float cross1 = Vec2F.PerpDot(centerDir, axis);
                float cross2 = Vec2F.PerpDot(pickDir, axis);
                // centerSide is true when the point and the circle center lie on opposite sides of
                // the start-to-end chord, which is where the shorter arc runs; a minor arc needs
                // that, and a major arc needs the center's side.
                bool centerSide = (cross1*cross2 < 0);

                // XOR moreThan180 and centerSide (like the central portion of route calculations above)
                // to know whether to hit test p on the circle-positive side or circle-negative side.
                hit = moreThan180 ^ centerSide;
            }

            return hit;
        }

        /// <summary>
        /// Returns true when the wire is a straight segment, with startPoint and endPoint on the
        /// two circles' facing rims; returns false for an arc, filling circle, the clipped ends and
        /// moreThan180.
        /// </summary>
        private bool GetWireGeometry(IWire wire, int route, ref Vec2F startPoint, ref Vec2F endPoint, ref CircleF circle, ref bool moreThan180)
        {
            bool inner = false;
            if (wire.OutputElement == wire.InputElement)
            {
                // starts and ends at same element: creates weird loop
                // start and end on opposite sides of element
                // route by moving circle to the right and making it bigger
                CircleF boundary = GetBoundary(wire.OutputElement);
                circle = boundary;
                // The loop circle is centered on the element's left edge at 0.85 of its radius,
                // and each route moves it left and grows it by the same amount, so its rightmost
                // point stays fixed. Example: center X 100 and radius 32 give 68 and 27.2; route 1
                // with offset 24 adds 12, giving 56 and 39.2, with the right edge still at 95.2.
                circle.Center.X -= circle.Radius;
                circle.Radius *= 0.85f;
                var offset = route*m_routeOffset/2;
                circle.Center.X -= offset;
                circle.Radius += offset;

                CircleF.Intersect(circle, boundary, ref startPoint, ref endPoint);
                // Loops are drawn as the larger arc between the two rim crossings, and the method
                // returns false for them.
                moreThan180 = true;
            }
            else
            {
                // direction
                CircleF outputBoundary = GetBoundary(wire.OutputElement);
                CircleF inputBoundary = GetBoundary(wire.InputElement);
                Vec2F dir = Vec2F.Sub(inputBoundary.Center, outputBoundary.Center);
                float dist = dir.Length;

                // Overlapping circles use the X axis whatever the route, so the line runs from the
                // source's right rim to the target's left rim, and every route between such
                // elements shares it.
                if (dist < outputBoundary.Radius + inputBoundary.Radius)
                {
                    // elements are overlapping
                    dir = Vec2F.XAxis;
                    inner = true;
                }
                else if (route == 0)
                {
                    // For route 0 the center-to-center vector is normalized; centers (0,0) and
                    // (100,0) with radius 32 give start (32,0) and end (68,0).
                    dir *= (1/dist);
                    inner = true;
                }
                else
                {
                    // find center of circle
                    Vec2F center = outputBoundary.Center + (dir*0.5f);
                    float l = dir.Length;
                    Vec2F norm = dir.Perp*(1/l);
                    // The arc is the circle through both centers and a point moved from their
                    // midpoint by m_routeOffset per route along the negative perpendicular, so at
                    // the default offset route 1 bows 24 units out and route 2 bows 48.
                    center = center - norm*m_routeOffset*(route);
                    circle = new CircleF(outputBoundary.Center, center, inputBoundary.Center);
                    var throwAway = new Vec2F();
                    // Each end is cut where the circle crosses that element's boundary: the first
                    // intersection is kept for the source and the second for the target.
                    CircleF.Intersect(circle, outputBoundary, ref startPoint, ref throwAway);
                    CircleF.Intersect(circle, inputBoundary, ref throwAway, ref endPoint);

                    Vec2F axis = startPoint - endPoint;
                    Vec2F cen = circle.Center - endPoint;
                    // The sign records which side of the end-to-start chord the circle's center
                    // lies on, and DrawWire and PickWire use it to choose which of the two arcs
                    // between the ends is this wire.
                    moreThan180 = Vec2F.PerpDot(cen, axis) < 0;
                }

                if (inner)
                {
                    startPoint = Vec2F.Add(outputBoundary.Center, Vec2F.Mul(dir, outputBoundary.Radius));
                    endPoint = Vec2F.Sub(inputBoundary.Center, Vec2F.Mul(dir, inputBoundary.Radius));
                }
            }

            return inner;
        }

        private void DrawPartialWire(IWire wire, Point p, Pen pen, Graphics g)
        {
            // p is mapped through the inverse of g's transform into the coordinates the element
            // boundaries use.
            var mat = g.Transform;
            mat.Invert();
            var localPoint = GdiUtil.Transform(mat, p);
            // Whichever end is attached anchors the line.
            IElement el = wire.OutputElement ?? wire.InputElement;
            CircleF boundary = GetBoundary(el);
            var projPoint = new Vec2F();
            // The line starts where the anchor's boundary is nearest the pointer, and nothing is
            // drawn when the projection fails.
            if (CircleF.Project(new Vec2F(localPoint), boundary, ref projPoint))
            {
                var intercept = new PointF(projPoint.X, projPoint.Y);
                g.DrawLine(pen, intercept, localPoint);
            }
        }

        private void DrawWire(IWire wire, int route, Pen pen, Graphics g)
        {
            var start = new Vec2F();
            var end = new Vec2F();
            var circle = new CircleF();
            bool moreThan180 = false;
            Vec2F arrowDir;
            Vec2F labelLoc;
            // For a straight route, the arrow points from start to end and the label sits at the
            // segment's midpoint.
            if (GetWireGeometry(wire, route, ref start, ref end, ref circle, ref moreThan180))
            {
                g.DrawLine(pen, new PointF(start.X, start.Y), new PointF(end.X, end.Y));
                arrowDir = end - start;
                labelLoc = (end + start)*0.5f;
            }
            else
            {
                var bounds = new RectangleF(circle.Center.X - circle.Radius, circle.Center.Y - circle.Radius, 2*circle.Radius, 2*circle.Radius);
                // Atan2 gives both end angles in radians within (-π, π], so after sorting the
                // sweep lies in [0, 2π).
                double ang1 = Math.Atan2(start.Y - circle.Center.Y, start.X - circle.Center.X);
                double ang2 = Math.Atan2(end.Y - circle.Center.Y, end.X - circle.Center.X);

                if (ang1 > ang2)
                {
                    double temp = ang1;
                    ang1 = ang2;
                    ang2 = temp;
                }

                double startAngle = ang1;
                double sweepAngle = ang2 - ang1;

                // When the raw sweep covers the wrong arc, it is replaced by the negative of its
                // complement to go the other way round. Example: ends at -170° and 170° give a
                // 340° sweep, and a minor arc turns it into -20°.
                if (moreThan180)
                {
                    if (sweepAngle < Math.PI)
                        sweepAngle = -(2*Math.PI - sweepAngle);
                }
                else
                {
                    if (sweepAngle > Math.PI)
                        sweepAngle = -(2*Math.PI - sweepAngle);
                }

                // GDI+ DrawArc takes its angles in degrees.
                startAngle *= 180.0/Math.PI;
                sweepAngle *= 180.0/Math.PI;

                g.DrawArc(pen, bounds, (float) startAngle, (float) sweepAngle);
                arrowDir = end - circle.Center;
                // The arrowhead follows the tangent at the end, which is perpendicular to the
                // radius there.
                arrowDir = arrowDir.Perp;
                labelLoc = (end + start)*0.5f;
                // Projecting the chord midpoint onto the circle lands on the shorter arc; for a
                // major arc the point is reflected through the center to the opposite side, where
                // the drawn arc runs.
                CircleF.Project(labelLoc, circle, ref labelLoc);
                if (moreThan180)
                {
                    labelLoc = labelLoc - 2 * (labelLoc - circle.Center);
                }
            }
            DrawArrow(end, arrowDir, pen, g);
            var label = wire.Label;
            // Labels are skipped when either end is hidden.
            if (!string.IsNullOrEmpty(label) && !wire.OutputElement.Hidden && !wire.InputElement.Hidden)
            {
                // A 1024-unit-wide box, centered horizontally on the label point and one font
                // height tall with centered alignment, centers the text on that point without
                // measuring it, just below it vertically.
                RectangleF rect = new RectangleF(
                    labelLoc.X - 512.0f,
                    labelLoc.Y,
                    1024.0f,
                    m_font.Height);
                g.DrawString(label, m_font, m_textBrush, rect, s_stringFormat);
            }
        }

        private void DrawArrow(Vec2F p, Vec2F d, Pen pen, Graphics g)
        {
            // d is normalized so the barb length equals m_arrowSize; each barb is -d rotated by
            // +30° and -30° (0.866 and 0.5 are cos and sin of 30°), giving an open head with a 60°
            // spread.
            d *= (1/d.Length);
            var tip = new PointF(p.X, p.Y);
            var b1 = new PointF((float) (p.X + (d.X*-0.866 + d.Y*0.5)*m_arrowSize),
                                (float) (p.Y + (d.X*-0.5 + d.Y*-0.866)*m_arrowSize));
            var b2 = new PointF((float) (p.X + (d.X*-0.866 + d.Y*-0.5)*m_arrowSize),
                                (float) (p.Y + (d.X*0.5 + d.Y*-0.866)*m_arrowSize));
            g.DrawLine(pen, tip, b1);
            g.DrawLine(pen, tip, b2);
        }

        private CircleF GetBoundary(IElement element)
        {
            // Position is the top-left of the element's square, so the center is offset by the
            // radius on both axes; position (10,20) with radius 32 gives center (42,52).
            var r = GetRadius(element);
            Vec2F center;
            Point o = element.Position;
            center = new Vec2F(o.X + r, element.Position.Y + r);    
            return new CircleF(center, r);
        }

        private RectangleF GetBoundingRect(IElement element)
        {
            var r = GetRadius(element);
            Point o = element.Position;
            // The same square is used for filling and clipping, so drawing and the pick circle
            // agree.
            return new RectangleF(o.X, element.Position.Y, 2 * r, 2 * r);
        }

        private float GetRadius(IElement element)
        {
            // The radius allows ten units of circumference per attached wire, floored at
            // MinimumRadius; 20 wires give 200/2π ≈ 31.8, so 32 is used, and 21 wires give about
            // 33.4.
            int pinCount = element.Inputs.Count + element.Outputs.Count;
            int pinSpace = 10*pinCount;
            float r = (float) (pinSpace/(Math.PI*2));
            r = Math.Max(MinimumRadius, r);
            return r;
        }

        private Dictionary<IWire, int> RouteWires(ICollection<IElement> elements)
        {
            // Every element is visited as a target: Route1 fixes a starting index for each source
            // feeding it, and Route2 hands out consecutive indices from there. Because
            // connectedPairs persists across elements and ignores direction, the first direction
            // visited starts at 0 and the reverse starts at 1; with B visited first, two A→B wires
            // get 0 and 1 and a B→A wire gets 1.
            var result = new Dictionary<IWire, int>();
            var connectedPairs = new Dictionary<ElementPair, object>();
            var wiresByOutput = new Dictionary<IElement, int>();
            foreach (var element in elements)
            {
                // route non-loops
                wiresByOutput.Clear();
                foreach (var wire in element.Inputs)
                {
                    // The wire being moved gets no route, so it is not drawn or picked in its old
                    // spot.
                    if (wire == OriginalWire)
                    {
                        continue;
                    }

                    Route1(wire, wiresByOutput, connectedPairs);
                }

                // route loops
                foreach (var wire in element.Inputs)
                {
                    if (wire == OriginalWire)
                    {
                        continue;
                    }

                    // Route2 reads the counter for the wire's source, which Route1 set for every
                    // input in the loop above.
                    Route2(wire, wiresByOutput, result);
                }

                // A fully attached drag wire is routed after the target's real inputs, so it takes
                // the next free index and bows outside the existing transitions.
                if (DragWire != null && element == DragWire.InputElement && DragWire.OutputElement != null)
                {
                    Route1(DragWire, wiresByOutput, connectedPairs);
                    Route2(DragWire, wiresByOutput, result);
                }
            }
            return result;
        }

        private void Route1(IWire wire, Dictionary<IElement, int> wiresByOutput, Dictionary<ElementPair, object> connectedPairs)
        {
            // Only the first wire from a source to this target sets the start; later wires from
            // the same source share that counter.
            if (!wiresByOutput.ContainsKey(wire.OutputElement))
            {
                var connectedPair = new ElementPair(wire.OutputElement, wire.InputElement);
                int direction = 0;
                if (connectedPairs.ContainsKey(connectedPair))
                {
                    direction = 1;
                }
                else
                {
                    // Only the keys matter, so this dictionary works as a set of unordered element
                    // pairs.
                    connectedPairs[connectedPair] = null;
                }
                wiresByOutput[wire.OutputElement] = direction;
            }
        }

        private void Route2(IWire wire, Dictionary<IElement, int> wiresByOutput, Dictionary<IWire, int> result)
        {
            // The post-increment gives this wire the current index and the next wire from the same
            // source one more.
            result[wire] = wiresByOutput[wire.OutputElement]++;
        }

        // Nested class
        private class ElementPair
        {
            public IElement Element1;
            public IElement Element2;

            public ElementPair(IElement element1, IElement element2)
            {
                Element1 = element1;
                Element2 = element2;
            }

            public override bool Equals(object obj)
            {
                ElementPair other = obj as ElementPair;
                if (other != null)
                {
                    // Equality ignores order, so (A,B) equals (B,A) and opposite directions share
                    // one entry.
                    return (Element1 == other.Element1 && Element2 == other.Element2) ||
                           (Element1 == other.Element2 && Element2 == other.Element1);
                }
                return base.Equals(obj);
            }

            public override int GetHashCode()
            {
                // XOR of the two hashes is symmetric, which keeps hashing consistent with the
                // order-free Equals.
                return (Element1.GetHashCode()) ^ (Element2.GetHashCode());
            }
        }

        private const int MinimumRadius = 32;
        private const int HighLightWidth = 3;

        private Font m_font;
        private int m_fontHeight;

        private Color m_fillColor;

        private Color m_textColor;
        private SolidBrush m_textBrush;

        private Color m_outlineColor;
        private Pen m_outlinePen;

        private Color m_highlightColor;
        private Pen m_highlightPen;
        private Pen m_lastHighlightPen;

        private Color m_transitionColor;
        private Pen m_transitionPen;

        private Color m_connectorColor;
        private Pen m_connectorPen;


        /// <summary>
        /// These starting values match the DefaultValue attributes on PickTolerance, RouteOffset
        /// and ArrowSize.
        /// </summary>
        private int m_pickTolerance = 3;
        private int m_routeOffset = 24;
        private int m_arrowSize = 8;

        /// <summary>
        /// Shared by all instances for element names and wire labels; the static constructor
        /// centers text on both axes before any instance draws.
        /// </summary>
        private static StringFormat s_stringFormat = new StringFormat();
        static FsmCircuitStyle()
        {
            s_stringFormat.Alignment = StringAlignment.Center;
            s_stringFormat.LineAlignment = StringAlignment.Center;
        }
    }
}
