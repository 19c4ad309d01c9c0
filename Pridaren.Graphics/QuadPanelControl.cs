using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pridaren.Graphics
{
    /// <summary>Where the splitters of a quad panel were dragged to, as fractions of its size.</summary>
    public class QuadPanelSplitterEventArgs : EventArgs
    {
        public QuadPanelSplitterEventArgs(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; private set; }
        public float Y { get; private set; }
    }

    /// <summary>
    /// Four controls in the quarters of a panel, split at SplitX and SplitY (fractions of the
    /// width and height; 0 or 1 hides a side). The splitters that are enabled can be dragged.
    /// </summary>
    public class QuadPanelControl : Control
    {
        public QuadPanelControl()
        {
            SplitX = 0.5f;
            SplitY = 0.5f;
            EnableX = true;
            EnableY = true;
        }

        public event EventHandler<QuadPanelSplitterEventArgs> SplitterDragged;

        public Control TopLeft { get { return m_controls[0]; } set { SetControl(0, value); } }
        public Control TopRight { get { return m_controls[1]; } set { SetControl(1, value); } }
        public Control BottomLeft { get { return m_controls[2]; } set { SetControl(2, value); } }
        public Control BottomRight { get { return m_controls[3]; } set { SetControl(3, value); } }

        /// <summary>
        /// The value is clamped to 0..1 and the quarters are laid out again on every set, including
        /// each mouse move of a drag.
        /// </summary>
        public float SplitX { get { return m_splitX; } set { m_splitX = Math.Max(0, Math.Min(1, value)); LayoutQuarters(); } }
        public float SplitY { get { return m_splitY; } set { m_splitY = Math.Max(0, Math.Min(1, value)); LayoutQuarters(); } }
        public bool EnableX { get; set; }
        public bool EnableY { get; set; }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            LayoutQuarters();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A splitter is grabbed when the press is within Splitter pixels of its line, and near
            // the crossing both are grabbed and move together.
            m_dragX = EnableX && Math.Abs(e.X - m_splitX * Width) <= Splitter;
            m_dragY = EnableY && Math.Abs(e.Y - m_splitY * Height) <= Splitter;
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (m_dragX || m_dragY)
            {
                if (m_dragX)
                    SplitX = (float)e.X / Math.Max(1, Width);
                if (m_dragY)
                    SplitY = (float)e.Y / Math.Max(1, Height);
                // Raised on every move while dragging, with both fractions after clamping.
                if (SplitterDragged != null)
                    SplitterDragged(this, new QuadPanelSplitterEventArgs(m_splitX, m_splitY));
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Any button release ends both drags.
            m_dragX = m_dragY = false;
            base.OnMouseUp(e);
        }

        private void SetControl(int index, Control control)
        {
            // The old control is taken out of Controls before the new one goes in. A null control
            // leaves the quarter empty.
            if (m_controls[index] != null)
                Controls.Remove(m_controls[index]);
            m_controls[index] = control;
            if (control != null)
                Controls.Add(control);
            LayoutQuarters();
        }

        private void LayoutQuarters()
        {
            int x = (int)(m_splitX * Width), y = (int)(m_splitY * Height);
            // The gap is there only when a split lies strictly inside the panel. For example,
            // Width 200 and SplitX 0.5 give x = 100: the left side is 98 wide and the right side
            // starts at 102 and is 98 wide.
            int gapX = x > 0 && x < Width ? Splitter : 0, gapY = y > 0 && y < Height ? Splitter : 0;
            Rectangle[] quarters = {
                new Rectangle(0, 0, x - gapX / 2, y - gapY / 2),
                new Rectangle(x + gapX / 2, 0, Width - x - gapX / 2, y - gapY / 2),
                new Rectangle(0, y + gapY / 2, x - gapX / 2, Height - y - gapY / 2),
                new Rectangle(x + gapX / 2, y + gapY / 2, Width - x - gapX / 2, Height - y - gapY / 2) };
            for (int i = 0; i < 4; i++)
            {
                if (m_controls[i] == null)
                    continue;
                // a side is hidden by its split, not by a panel that has no size yet
                bool shown = (i % 2 == 0 ? m_splitX > 0 : m_splitX < 1) && (i < 2 ? m_splitY > 0 : m_splitY < 1);
                m_controls[i].Visible = shown;
                // Bounds are not set while a quarter has no area, such as before the first resize,
                // so its control keeps its old bounds until then.
                if (shown && quarters[i].Width > 0 && quarters[i].Height > 0)
                    m_controls[i].Bounds = quarters[i];
            }
        }

        /// <summary>
        /// This is both the gap between quarters and the grab distance for dragging.
        /// </summary>
        private const int Splitter = 4;
        private readonly Control[] m_controls = new Control[4];
        private float m_splitX, m_splitY;
        private bool m_dragX, m_dragY;
    }
}
