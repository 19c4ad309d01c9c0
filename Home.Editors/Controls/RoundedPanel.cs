/*
 * Paints a rounded panel. The background pass first clears the whole client area to the parent's
 * colour, or the system control colour when there is no parent. It then fills a rounded path in
 * the panel's own BackColor and outlines it. Setting RoundRadius repaints at once through
 * Invalidate.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Home.Editors
{
    /// <summary>A panel drawn as a rounded rectangle of its back colour, on its parent's colour.</summary>
    public class RoundedPanel : Panel
    {
        private int m_roundRadius = 10;

        public int RoundRadius
        {
            get { return m_roundRadius; }
            set { m_roundRadius = value; Invalidate(); }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Color outside = (Parent != null) ? Parent.BackColor : SystemColors.Control;
            e.Graphics.Clear(outside);
            // d is the corner diameter: twice the radius, capped at one less than the shorter
            // side, and at least 1. For example, radius 10 on a 100×15 panel gives min(20, 14) =
            // 14.
            int d = System.Math.Max(1, System.Math.Min(2 * m_roundRadius, System.Math.Min(Width, Height) - 1));
            using (GraphicsPath path = new GraphicsPath())
            using (Brush brush = new SolidBrush(BackColor))
            {
                // The four 90° arcs run clockwise from the top-left corner. The -1 keeps the right
                // and bottom edges inside the client area, so the outline stays visible.
                path.AddArc(0, 0, d, d, 180, 90);
                path.AddArc(Width - d - 1, 0, d, d, 270, 90);
                path.AddArc(Width - d - 1, Height - d - 1, d, d, 0, 90);
                path.AddArc(0, Height - d - 1, d, d, 90, 90);
                path.CloseFigure();
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                e.Graphics.FillPath(brush, path);
                e.Graphics.DrawPath(SystemPens.ControlDark, path);
            }
        }
    }
}
