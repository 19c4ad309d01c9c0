// Stand-in for the Crownwood DotNetMagic TreeControl (a commercial control suite that no registry
// serves): a drawn tree with expand boxes, check boxes, images, single or multiple selection,
// label editing, tooltips and wheel scrolling, and the virtual hooks a subclass overrides.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace Crownwood.DotNetMagic.Controls
{
    public class TreeControl : ScrollableControl
    {
        public TreeControl()
        {
            Nodes = new NodeCollection(this, null);
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.UserPaint | ControlStyles.Selectable | ControlStyles.ResizeRedraw, true);
            AutoScroll = true;
            BackColor = SystemColors.Window;
            ColumnWidth = 19;
            MouseUnits = 1;
            MouseWheelUnits = 3;
            InstantUpdate = true;
            BoxVisibility = LineVisibility = LineBoxVisibility.Everywhere;
            m_tooltip = new ToolTip();
        }

        #region Properties

        public NodeCollection Nodes { get; private set; }
        public ImageList ImageList { get { return m_images; } set { m_images = value; NodesChanged(); } }
        public SelectMode SelectMode { get; set; }
        public bool LabelEdit { get; set; }
        public bool Tooltips { get; set; }
        public bool ExpandOnDragHover { get; set; }
        public VerticalGranularity VerticalGranularity { get; set; }
        public LineBoxVisibility BoxVisibility { get; set; }
        public LineBoxVisibility LineVisibility { get; set; }
        public Indicators Indicators { get; set; }
        public int ColumnWidth { get { return m_indent; } set { m_indent = value; NodesChanged(); } }
        public int MouseUnits { get; set; }
        public int MouseWheelUnits { get; set; }
        public bool IgnoreEnsureDisplayedH { get; set; }
        public bool IgnoreEnsureDisplayedV { get; set; }
        public TreeControlStyles Style { get; private set; }

        /// <summary>While false, changes are not painted; setting it true repaints.</summary>
        public bool InstantUpdate
        {
            get { return m_instantUpdate; }
            set
            {
                m_instantUpdate = value;
                if (value)
                    NodesChanged();
            }
        }

        public ReadOnlyCollection<Node> SelectedNodes { get { return m_selected.AsReadOnly(); } }

        /// <summary>The most recently selected node; setting it selects that node alone.</summary>
        public Node SelectedNode
        {
            get { return m_selected.Count > 0 ? m_selected[m_selected.Count - 1] : null; }
            set
            {
                if (value == null)
                    DeselectAll();
                else
                    SelectNode(value, false);
            }
        }

        public void SetTreeControlStyle(TreeControlStyles style)
        {
            Style = style;
        }
        #endregion

        #region Operations

        public Node GetNodeAt(int x, int y)
        {
            int row = (y - AutoScrollPosition.Y) / RowHeight;
            List<Node> rows = VisibleRows();
            return row >= 0 && row < rows.Count && y >= 0 ? rows[row] : null;
        }

        public void DeselectAll()
        {
            foreach (Node node in m_selected.ToArray())
            {
                m_selected.Remove(node);
                OnAfterDeselect(node);
            }
            NodesChanged();
        }

        public void ExpandAll()
        {
            ExpandAll(Nodes);
        }

        /// <summary>Scrolls so the node's row is in view, expanding its parents.</summary>
        public void EnsureDisplayed(Node node)
        {
            if (IgnoreEnsureDisplayedV)
                return;
            for (Node parent = node.Parent; parent != null; parent = parent.Parent)
                parent.Expand();
            int row = VisibleRows().IndexOf(node);
            if (row < 0)
                return;
            int top = row * RowHeight, scroll = -AutoScrollPosition.Y;
            if (top < scroll)
                scroll = top;
            else if (top + RowHeight > scroll + ClientSize.Height)
                scroll = top + RowHeight - ClientSize.Height;
            AutoScrollPosition = new Point(-AutoScrollPosition.X, scroll);
        }
        #endregion

        #region Hooks for subclasses

        public virtual bool OnBeforeExpand(Node n) { return true; }
        public virtual void OnAfterExpand(Node n) { }
        public virtual void OnAfterCollapse(Node n) { }
        public virtual bool OnBeforeLabelEdit(Node n, ref string label) { return true; }
        public virtual bool OnAfterLabelEdit(Node n, ref string label) { return true; }
        public virtual bool OnBeforeSelect(Node n) { return n.Selectable; }
        public virtual void OnAfterSelect(Node n) { }
        public virtual void OnAfterDeselect(Node n) { }
        public virtual void OnAfterCheck(Node n) { }
        #endregion

        #region Node callbacks

        internal void ExpandNode(Node node)
        {
            if (!OnBeforeExpand(node))
                return;
            node.Expanded = true;
            OnAfterExpand(node);
            NodesChanged();
        }

        internal void CollapseNode(Node node)
        {
            OnAfterCollapse(node);
            NodesChanged();
        }

        /// <summary>Selects the node; additive keeps the others selected (multiple mode only).</summary>
        internal void SelectNode(Node node, bool additive)
        {
            if (!OnBeforeSelect(node))
                return;
            if (!additive || SelectMode == SelectMode.Single)
            {
                foreach (Node other in m_selected.ToArray())
                {
                    if (other == node)
                        continue;
                    m_selected.Remove(other);
                    OnAfterDeselect(other);
                }
            }
            m_selected.Remove(node);
            m_selected.Add(node);
            OnAfterSelect(node);
            NodesChanged();
        }

        internal void BeginEdit(Node node)
        {
            string label = node.Text;
            if (!OnBeforeLabelEdit(node, ref label))
                return;
            EndEdit(false);
            EnsureDisplayed(node);
            int row = VisibleRows().IndexOf(node);
            if (row < 0)
                return;
            m_editNode = node;
            m_editBox = new TextBox { Text = label, BorderStyle = BorderStyle.FixedSingle };
            m_editBox.Bounds = new Rectangle(TextLeft(node), row * RowHeight + AutoScrollPosition.Y,
                Math.Max(80, ClientSize.Width - TextLeft(node)), RowHeight);
            m_editBox.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
                {
                    EndEdit(e.KeyCode == Keys.Enter);
                    e.Handled = e.SuppressKeyPress = true;
                }
            };
            m_editBox.LostFocus += (s, e) => EndEdit(true);
            Controls.Add(m_editBox);
            m_editBox.Focus();
            m_editBox.SelectAll();
        }

        internal void Forget(Node node)
        {
            if (m_selected.Remove(node))
                OnAfterDeselect(node);
            foreach (Node child in node.Nodes)
                Forget(child);
        }

        internal void NodesChanged()
        {
            if (!m_instantUpdate)
                return;
            AutoScrollMinSize = new Size(0, VisibleRows().Count * RowHeight);
            Invalidate();
        }
        #endregion

        #region Painting and input

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            List<Node> rows = VisibleRows();
            int y = AutoScrollPosition.Y;
            foreach (Node node in rows)
            {
                if (y + RowHeight >= 0 && y <= ClientSize.Height)
                    PaintNode(e.Graphics, node, y);
                y += RowHeight;
            }
        }

        private void PaintNode(Graphics g, Node node, int y)
        {
            int x = node.Depth * m_indent + AutoScrollPosition.X;
            if (node.Nodes.Count > 0 && BoxVisibility != LineBoxVisibility.Nowhere)
            {
                var box = new Rectangle(x + m_indent / 2 - 4, y + RowHeight / 2 - 4, 8, 8);
                g.DrawRectangle(SystemPens.GrayText, box);
                g.DrawLine(SystemPens.WindowText, box.Left + 2, box.Top + 4, box.Right - 2, box.Top + 4);
                if (!node.Expanded)
                    g.DrawLine(SystemPens.WindowText, box.Left + 4, box.Top + 2, box.Left + 4, box.Bottom - 2);
            }
            x += m_indent;
            if (node.CheckStates != NodeCheckStates.None)
            {
                ControlPaint.DrawCheckBox(g, x, y + (RowHeight - 13) / 2, 13, 13,
                    node.Checked ? ButtonState.Checked : ButtonState.Normal);
                x += 15;
            }
            int image = node.IsSelected ? node.SelectedImageIndex : node.ImageIndex;
            if (m_images != null && image >= 0 && image < m_images.Images.Count)
            {
                m_images.Draw(g, x, y + (RowHeight - m_images.ImageSize.Height) / 2, image);
                x += m_images.ImageSize.Width + 2;
            }
            Font font = node.NodeFont ?? Font;
            Size size = TextRenderer.MeasureText(node.Text, font);
            var bounds = new Rectangle(x, y, size.Width + 2, RowHeight);
            bool selected = node.IsSelected;
            if (selected)
                g.FillRectangle(Focused ? SystemBrushes.Highlight : SystemBrushes.Control, bounds);
            TextRenderer.DrawText(g, node.Text, font, bounds,
                selected && Focused ? SystemColors.HighlightText : ForeColor, TextFormatFlags.VerticalCenter);
            if (node.Indicator != null && Convert.ToInt32(node.Indicator) != 0 && Indicators != Indicators.None)
                g.FillEllipse(Brushes.SteelBlue, bounds.Right + 2, y + RowHeight / 2 - 3, 6, 6);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            Node node = GetNodeAt(e.X, e.Y);
            if (node == null || e.Button != MouseButtons.Left)
                return;
            int x = e.X - AutoScrollPosition.X - node.Depth * m_indent;
            if (x < m_indent && node.Nodes.Count > 0)
            {
                if (node.Expanded) node.Collapse(); else node.Expand();
                return;
            }
            if (node.CheckStates != NodeCheckStates.None && x >= m_indent && x < m_indent + 15)
            {
                node.Checked = !node.Checked;
                OnAfterCheck(node);
                return;
            }
            bool additive = (ModifierKeys & (Keys.Control | Keys.Shift)) != 0;
            if (additive && node.IsSelected && SelectMode == SelectMode.Multiple)
            {
                m_selected.Remove(node);
                OnAfterDeselect(node);
                NodesChanged();
            }
            else
            {
                SelectNode(node, additive);
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            Node node = GetNodeAt(e.X, e.Y);
            if (node != null && node.Nodes.Count > 0)
            {
                if (node.Expanded) node.Collapse(); else node.Expand();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Node node = Tooltips ? GetNodeAt(e.X, e.Y) : null;
            if (node != m_tipNode)
            {
                m_tipNode = node;
                m_tooltip.SetToolTip(this, node != null ? node.Tooltip : null);
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            int lines = Math.Sign(e.Delta) * Math.Max(1, MouseWheelUnits);
            AutoScrollPosition = new Point(-AutoScrollPosition.X, -AutoScrollPosition.Y - lines * RowHeight);
            Invalidate();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            Node node = SelectedNode;
            if (node == null)
                return;
            if (e.KeyCode == Keys.F2 && LabelEdit)
                BeginEdit(node);
            else if (e.KeyCode == Keys.Right)
                node.Expand();
            else if (e.KeyCode == Keys.Left)
                node.Collapse();
            else if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
            {
                List<Node> rows = VisibleRows();
                int row = rows.IndexOf(node) + (e.KeyCode == Keys.Up ? -1 : 1);
                if (row >= 0 && row < rows.Count)
                {
                    SelectNode(rows[row], false);
                    EnsureDisplayed(rows[row]);
                }
            }
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            if (!ExpandOnDragHover)
                return;
            Point p = PointToClient(new Point(e.X, e.Y));
            Node node = GetNodeAt(p.X, p.Y);
            if (node != null && node != m_hoverNode)
            {
                m_hoverNode = node;
                m_hoverStart = DateTime.Now;
            }
            else if (node != null && !node.Expanded && (DateTime.Now - m_hoverStart).TotalMilliseconds > 800)
            {
                node.Expand();
            }
        }

        protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); Invalidate(); }

        protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); Invalidate(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_tooltip.Dispose();
            base.Dispose(disposing);
        }
        #endregion

        #region Helpers

        private int RowHeight { get { return Math.Max(Font.Height + 4, m_images != null ? m_images.ImageSize.Height + 2 : 0); } }

        private int TextLeft(Node node)
        {
            int x = (node.Depth + 1) * m_indent + AutoScrollPosition.X;
            if (node.CheckStates != NodeCheckStates.None)
                x += 15;
            if (m_images != null && node.ImageIndex >= 0)
                x += m_images.ImageSize.Width + 2;
            return x;
        }

        private List<Node> VisibleRows()
        {
            var rows = new List<Node>();
            AddRows(Nodes, rows);
            return rows;
        }

        private static void AddRows(NodeCollection nodes, List<Node> rows)
        {
            foreach (Node node in nodes)
            {
                rows.Add(node);
                if (node.Expanded)
                    AddRows(node.Nodes, rows);
            }
        }

        private static void ExpandAll(NodeCollection nodes)
        {
            foreach (Node node in new List<Node>(nodes))
            {
                node.Expand();
                ExpandAll(node.Nodes);
            }
        }

        private void EndEdit(bool commit)
        {
            TextBox box = m_editBox;
            Node node = m_editNode;
            if (box == null)
                return;
            m_editBox = null;
            m_editNode = null;
            string label = box.Text;
            Controls.Remove(box);
            box.Dispose();
            if (commit && OnAfterLabelEdit(node, ref label))
                node.Text = label;
            Focus();
        }
        #endregion

        private readonly List<Node> m_selected = new List<Node>();
        private readonly ToolTip m_tooltip;
        private ImageList m_images;
        private int m_indent;
        private bool m_instantUpdate;
        private Node m_tipNode;
        private Node m_hoverNode;
        private DateTime m_hoverStart;
        private TextBox m_editBox;
        private Node m_editNode;
    }
}
