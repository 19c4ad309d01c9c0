using System;
using System.Drawing;
using System.Windows.Forms;

using Sce.Atf;

using Sce.Atf.Controls;
using Pridaren.VectorMath;

namespace Pridaren.Controls.Circuits
{
    /// <summary>
    /// Hover label showing a composite circuit</summary>
    public class CompositeHoverLabel : HoverBase
    {
        /// <summary>
        /// Constructor</summary>
        /// <param name="circuit">Composite circuit to show on label</param>
        /// <param name="style">Circuit style used to draw circuit</param>
        public CompositeHoverLabel(ICircuit circuit, CircuitStyle style)
        {
            // The circuit and style must be set before SetBounds, which measures the elements
            // through the style to size the popup.
            m_circuit = circuit;
            m_style = style;
            // Margin of one font height plus 8 pixels on each side, so with a 13 pixel font the
            // drawing gets 21 pixels of padding before zooming.
            m_margin = Font.Height + 8;
            // SetBounds runs while m_offset is still the default (0,0), so the bounds it measures
            // are untransformed.
            SetBounds();

            // StartHover fires only after the pointer has stayed on the same object and part for
            // one full interval; each change of target restarts the wait.
            m_hoverTimer = new Timer();
            m_hoverTimer.Interval = 500; //ms
            m_hoverTimer.Tick += new EventHandler(hoverTimer_Tick);
        }

        /// <summary>
        /// Releases the hover timer</summary>
        /// <param name="disposing">True to release both managed and unmanaged resources</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The timer is released only on the managed path; its Tick handler refers back to
                // this label.
                m_hoverTimer.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets and sets the circuit style used to draw the circuit</summary>
        public CircuitStyle Style
        {
            get { return m_style; }
            set { m_style = value; }
        }

        /// <summary>
        /// Event that is raised when label transitions from not hovering over an object to 
        ///  hovering over an object</summary>
        public event EventHandler StartHover;

        /// <summary>
        /// Event that is raised when label transitions from hovering over an object to 
        /// no longer hovering an object</summary>
        public event EventHandler StopHover;

        /// <summary>
        /// Raises the StartHover event</summary>
        /// <param name="e">Event arguments</param>
        protected virtual void OnStartHover(EventArgs e)
        {
            if (StartHover != null)
                StartHover(this, e);
        }

        /// <summary>
        /// Raises the StopHover event</summary>
        /// <param name="e">Event arguments</param>
        protected virtual void OnStopHover(EventArgs e)
        {
            if (StopHover != null)
                StopHover(this, e);
        }

        /// <summary>
        /// Raises the MouseDown event. Intended to be overridden in a derived class; be sure to call the inherited method.</summary>
        /// <param name="e">A MouseEventArgs that contains the event data.</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Hover is ended before closing, so StopHover is raised while the label is still open.
            EndHover();
            Close();
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Raises the MouseMove event. Intended to be overridden in a derived class; be sure to call the inherited method.</summary>
        /// <param name="e">A MouseEventArgs that contains the event data.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // A pin counts only as part of a picked element; a wire is considered only when no
            // element is under the pointer.
            Pick(new Point(e.X, e.Y));
            object hover = m_pickedElement;
            object hoverPart = null;
            if (m_pickedElement != null)
            {
                hoverPart = m_pickedInput != null ? m_pickedInput : m_pickedOutput;
            }
            else
            {
                hover = m_pickedWire;
            }
            // Moving within the same object and part keeps the running timer, so small movements
            // do not delay StartHover.
            if (hover != m_hoverObject || hoverPart != m_hoverPart)
            {
                m_hoverObject = hover;
                m_hoverPart = hoverPart;
                // Start on an already running Forms timer does not reset its countdown; the hover
                // that was pending is not ended here.
                m_hoverTimer.Start();
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Raises the Click event. Intended to be overridden in a derived class; be sure to call the inherited method.</summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected override void OnClick(EventArgs e)
        {
            EndHover();
            base.OnClick(e);
        }

        /// <summary>
        /// Raises the MouseLeave event. Intended to be overridden in a derived class; be sure to call the inherited method.</summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected override void OnMouseLeave(EventArgs e)
        {
            EndHover();
            base.OnMouseLeave(e);
        }


        /// <summary>
        /// Raises the Paint event. Intended to be overridden in a derived class; be sure to call the inherited method.</summary>
        /// <param name="e">A PaintEventArgs that contains the event data.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawRectangle(SystemPens.ControlDarkDark,
                0, 0, Width - 1, Height - 1);

            // Drawing uses the zoomed offset and zoom from SetBounds, so painted coordinates are
            // scaled by CompositeHoverZoom.
            e.Graphics.Transform = GdiUtil.GetTransform(m_offset, m_style.CompositeHoverZoom);
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            // A null selection means nothing is drawn highlighted in the preview.
            m_style.DrawCircuit(m_circuit.Elements, null, e.Graphics);
        }

        /// <summary>
        /// Raises the Closed event. Intended to be overridden in a derived class; be sure to call the inherited method.</summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected override void OnClosed(EventArgs e)
        {
            EndHover();
            base.OnClosed(e);
        }

        private void hoverTimer_Tick(object sender, System.EventArgs e)
        {
            // Calling EndHover first stops the timer so the tick fires once, and raises StopHover
            // if a previous hover is still active.
            EndHover();
            // When the pointer rests on empty space the tick only stops the timer and raises no
            // StartHover.
            if (m_hoverObject != null)
            {
                m_startHover = true;
                OnStartHover(System.EventArgs.Empty);
            }
        }

        private void Pick(Point p)
        {
            using (Graphics graphics = CreateGraphics())
            {
                // The zoom and m_offset used in OnPaint are inverted here, so the pick point is in
                // circuit coordinates.
                System.Drawing.Drawing2D.Matrix m = GdiUtil.GetTransform(m_offset, m_style.CompositeHoverZoom);
                p = GdiUtil.InverseTransform(m, p);
                m_style.Pick(m_circuit.Elements, p,
                    out m_pickedElement,
                    out m_pickedInput,
                    out m_pickedOutput,
                    out m_pickedWire,
                    graphics);
            }
        }

        private void SetBounds()
        {
            using (Graphics graphics = CreateGraphics())
            {
                graphics.Transform = GdiUtil.GetTransform(m_offset, 1);
                Rectangle r = m_style.GetBounds(m_circuit.Elements, graphics);           
                // Example: circuit bounds 200x100 with margin 21 give 242x142, which a zoom of 1.5
                // turns into 363x213.
                int w = r.Width + 2 * m_margin;
                int h = r.Height + 2 * m_margin;

                // Zoom the drawing size largen.
                w = (int)Math.Round(w * m_style.CompositeHoverZoom);
                h = (int)Math.Round(h * m_style.CompositeHoverZoom);

                Size = new Size(w, h);


                // Shifts the circuit's top-left corner to the margin; bounds starting at (-10, 40)
                // with margin 21 give an offset of (31, -19) before zooming.
                int x = m_margin - r.X;
                int y = m_margin - r.Y;

                // Zoom the location of drawing.
                x = (int)Math.Round(x * m_style.CompositeHoverZoom);
                y = (int)Math.Round(y * m_style.CompositeHoverZoom);

                m_offset = new Point(x, y);
            }
        }

        private void EndHover()
        {
            // StopHover is raised only when StartHover was raised earlier, so each StartHover gets
            // exactly one StopHover.
            if (m_startHover)
            {
                m_startHover = false;
                OnStopHover(System.EventArgs.Empty);
            }
            m_hoverTimer.Stop();
        }

        private Rectangle GetBounds(IElement element)
        {
            Rectangle r;
            using (Graphics graphics = CreateGraphics())
            {
                r = m_style.GetBounds(element, graphics);
                // The returned rectangle is shifted by m_offset and not scaled by the zoom.
                r.Location = new Point(r.X + m_offset.X, r.Y + m_offset.Y);
            }
            return r;
        }

        private ICircuit m_circuit;
        private CircuitStyle m_style;

        private Point m_offset;

        private Timer m_hoverTimer;
        private object m_hoverObject;
        private object m_hoverPart;

        private IElement m_pickedElement;
        private IPin m_pickedInput;
        private IPin m_pickedOutput;
        private IWire m_pickedWire;

        private int m_margin;
        private bool m_startHover;
    }
}
