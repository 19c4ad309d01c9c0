using System;
using System.Collections.Generic;
using System.Drawing;

namespace Pridaren.Controls.Circuits
{
    /// <summary>
    /// Abstract drawing style for circuits and elements</summary>
    public abstract class CircuitStyle : IGridSettings
    {
        /// <summary>
        /// Draws entire circuit, giving preference to selected objects</summary>
        /// <param name="elements">All elements on the circuit</param>
        /// <param name="selection">Currently selected objects</param>
        /// <param name="g">Graphics object</param>
        public abstract void DrawCircuit(IList<IElement> elements, Sce.Atf.Selection<ICircuitObject> selection, Graphics g);

        /// <summary>
        /// Gets element graphical boundaries, including its body and pins, in screen coordinates (not geometric ones)</summary>
        /// <param name="element">Element</param>
        /// <param name="g">Graphics object</param>
        /// <returns>Graphical bounds, including body and pins, in screen coordinates, even during mouse dragging</returns>
        public abstract Rectangle GetBounds(IElement element, Graphics g);

        /// <summary>
        /// Picks at specified point</summary>
        /// <param name="elements">Elements in rendering order</param>
        /// <param name="p">Picking point in screen coordinates, which corresponds with Graphics g's transform</param>
        /// <param name="pickedElement">Element at picked point or null</param>
        /// <param name="pickedInput">Input pin of element at picked point or null if picked point not in pin area (so not an input)</param>
        /// <param name="pickedOutput">Output pin of element at picked point or null if picked point not in pin area (so not an output)</param>
        /// <param name="pickedWire">Wire at picked point or null</param>
        /// <param name="g">Graphics object</param>
        public abstract void Pick(
            IList<IElement> elements,
            Point p,
            out IElement pickedElement,
            out IPin pickedInput,
            out IPin pickedOutput,
            out IWire pickedWire,
            Graphics g);

        /// <summary>
        /// Gets bounding rectangle that allows for element control and interaction</summary>
        /// <param name="element">Element</param>
        /// <param name="g">Graphics</param>
        /// <returns>Bounding rectangle that allows for element control and interaction</returns>
        public abstract Rectangle GetElementControlBounds(IElement element, Graphics g);
        
        /// <summary>
        /// Gets or sets zoom factor used when mouse hovers over composite elements</summary>
        public float CompositeHoverZoom
        {
            // Getter and setter pairs below follow one rule: store the value, then announce a
            // redraw so listeners can repaint with the new setting.
            get { return m_compositeHoverZoom; }
            set
            {
                // No range check is made, so a zero or negative zoom is stored as given. Every
                // setter raises Redraw, even when the value is unchanged.
                m_compositeHoverZoom = value;
                OnRedraw();
            }
        }

        #region IGridSettings Members

        /// <summary>
        /// Gets or sets whether to draw grid </summary>
        [System.ComponentModel.DefaultValue(true)]
        public bool DrawGrid
        {
            get { return m_drawGrid; }
            set
            {
                m_drawGrid = value;
                OnRedraw();
            }
        }
        /// <summary>
        /// Gets or sets grid color </summary>
        [System.ComponentModel.DefaultValue(typeof(Color), "Gainsboro")]
        public Color GridColor
        {
            get { return m_gridColor; }
            set
            {
                m_gridColor = value;
                OnRedraw();
            }
        }
        /// <summary>
        /// Gets or sets horizontal grid line spacing </summary>
        [System.ComponentModel.DefaultValue(32)]
        public int HorizontalGridSpacing
        {
            get { return m_horizontalGridSpacing; }
            set
            {
                // Zero or negative spacing is rejected here and the field is left unchanged. Grid
                // drawing and snapping divide or step by this value.
                if (value <= 0) throw new ArgumentOutOfRangeException();
                m_horizontalGridSpacing = value;
                OnRedraw();
            }
        }
        /// <summary>
        /// Gets or sets vertical grid line spacing </summary>
        [System.ComponentModel.DefaultValue(32)]
        public int VerticalGridSpacing
        {
            get { return m_verticalGridSpacing; }
            set
            {
                // Zero or negative spacing is rejected before the field is written, so the last
                // valid spacing stays in effect.
                if (value <= 0) throw new ArgumentOutOfRangeException();
                m_verticalGridSpacing = value;
                OnRedraw();
            }
        }
        /// <summary>
        /// Gets or sets whether to snap to grid </summary>
        [System.ComponentModel.DefaultValue(true)]
        public bool SnapToGrid
        {
            get { return m_snapToGrid; }
            set
            {
                m_snapToGrid = value;
                OnRedraw();
            }
        }
        #endregion

        /// <summary>
        /// These initial values must match the DefaultValue attributes on the properties, or
        /// designers will serialize or reset them incorrectly.
        /// </summary>
        private float m_compositeHoverZoom = 1;
        private bool m_drawGrid = true;
        private Color m_gridColor = Color.Gainsboro;
        private int m_horizontalGridSpacing = 32;
        private int m_verticalGridSpacing = 32;
        private bool m_snapToGrid = true;

        /// <summary>
        /// Event raised when the style needs to be redrawn</summary>
        public event EventHandler Redraw;

        /// <summary>
        /// Determines whether wire intersects screen rectangle</summary>
        /// <param name="wire">Wire to test</param>
        /// <param name="screenRect">Screen (not geometry) rectangle defining a selection</param>
        /// <param name="g">Graphics</param>
        /// <returns>True if wire intersects rectangle</returns>
        public virtual bool Intersects(IWire wire, Rectangle screenRect, Graphics g)
        {
            return false;
        }

        /// <summary>
        /// Picks set of circuit objects that intersect selection rectangle.
        /// Rectangle is in screen (not geometry) coordinates.</summary>
        /// <param name="objects">Circuit objects that will be tested for intersection with rectangle</param>
        /// <param name="selectionRect">Marquee rectangle</param>
        /// <param name="g">Current Graphics state, which will include transform of control</param>
        /// <returns>Set that intersects rectangle.</returns>
        public virtual IEnumerable<ICircuitObject> Pick(IEnumerable<ICircuitObject> objects, Rectangle selectionRect, Graphics g)
        {
            // Elements are tested by their full graphical bounds and wires through Intersects, so
            // any other kind of circuit object is never yielded. Results are produced lazily, so
            // GetBounds runs only as the caller enumerates.
            foreach (ICircuitObject o in objects)
            {
                IElement e = o as IElement;
                if (e != null)
                {
                    Rectangle bounds = GetBounds(e, g);
                    if (selectionRect.IntersectsWith(bounds))
                        yield return o;
                }
                else
                {
                    IWire w = o as IWire;
                    if (w != null)
                    {
                        // The base Intersects always returns false, so wires are never
                        // marquee-selected unless a derived style overrides it.
                        if (Intersects(w, selectionRect, g))
                            yield return o;
                    }
                }
            }
        }

        /// <summary>
        /// Gets union of all graphical bounds of all elements, in screen coordinates, even during mouse dragging </summary>
        /// <param name="elements">Elements</param>
        /// <param name="g">Graphics object</param>
        /// <returns>Union of all graphical bounds of all elements, in screen coordinates, even during mouse dragging</returns>
        public Rectangle GetBounds(IEnumerable<IElement> elements, Graphics g)
        {
            // An empty sequence yields Rectangle.Empty at (0,0), so callers cannot tell "no
            // elements" from a zero-size element at the origin.
            Rectangle r = Rectangle.Empty;
            // The first element seeds the union instead of starting from Rectangle.Empty. Union
            // with an empty rectangle at the origin would stretch the result to (0,0); for
            // example, one element at (100,100,20,20) would become (0,0,120,120).
            bool first = true;
            foreach (IElement e in elements)
            {
                if (first)
                {
                    r = GetBounds(e, g);
                    first = false;
                }
                else
                    r = Rectangle.Union(r, GetBounds(e, g));
            }
            return r;
        }
        #region Helpers (Rubber-band-wire drawing, etc)

        /// <summary>
        /// Starts wire dragging</summary>
        /// <param name="originalWire">Original wire drag is over</param>
        /// <param name="dragWire">Wire to show while dragging</param>
        public void BeginWireDrag(IWire originalWire, IWire dragWire)
        {
            // Both wires are stored together. IsDragging depends only on the drag wire, so passing
            // a null dragWire leaves the style out of dragging mode even if an original wire is
            // given.
            m_originalWire = originalWire;
            m_dragWire = dragWire;
        }

        /// <summary>
        /// Ends wire dragging</summary>
        public void EndWireDrag()
        {
            // Both references are cleared so IsDragging becomes false. DragPoint is kept, so it
            // still holds the last position until it is set again.
            m_originalWire = null;
            m_dragWire = null;
        }

        /// <summary>
        /// Gets whether the style is in dragging mode </summary>
        public bool IsDragging { get { return m_dragWire != null; } }

        /// <summary>
        /// Gets original wire </summary>
        public IWire OriginalWire
        {
            get { return m_originalWire; }
        }
        /// <summary>
        /// Gets drag wire </summary>
        public IWire DragWire
        {
            get { return m_dragWire; }
        }

        /// <summary>
        /// Gets and sets drag point </summary>
        public Point DragPoint
        {
            get { return m_dragPoint; }
            // Setting the drag point does not raise Redraw. The caller must trigger its own
            // repaint while dragging.
            set { m_dragPoint = value; }
        }

        /// <summary>
        /// Raises the Redraw event so that listeners can update and redraw themselves</summary>
        protected virtual void OnRedraw()
        {
            // With no subscribers, nothing happens. Reading the delegate field twice is not atomic
            // if handlers are removed from another thread.
            if (Redraw != null)
                Redraw(this, EventArgs.Empty);
        }
        private IWire m_originalWire;
        private IWire m_dragWire;
        private Point m_dragPoint;

        #endregion
    }
}
