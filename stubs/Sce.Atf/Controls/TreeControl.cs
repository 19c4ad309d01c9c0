// Stand-in for Sce.Atf.Controls.TreeControl of the Authoring Tools Framework (outside code that no
// registry serves): a tree of labelled nodes with images, check boxes, label editing and single or
// multiple selection, here on the WinForms TreeView. Written from its callers in 074.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Sce.Atf.Controls
{
    /// <summary>A tree of Nodes (Root); TreeControlAdaptor fills it from a tree adaptor</summary>
    public class TreeControl : TreeView
    {
        /// <summary>How the tree looks</summary>
        public enum Style
        {
            /// <summary>A plain tree</summary>
            Simple,
            /// <summary>Categories at the top, items under them, no lines</summary>
            CategorizedPalette,
        }

        public TreeControl()
            : this(Style.Simple)
        {
        }

        public TreeControl(Style style)
        {
            HideSelection = false;
            LabelEdit = true;
            ShowLines = style == Style.Simple;
            FullRowSelect = style == Style.CategorizedPalette;
        }

        /// <summary>Raised after the user edited a node's label (the node holds the new label)</summary>
        public event EventHandler<NodeEventArgs> NodeLabelEdited;

        /// <summary>Raised after the user checked or unchecked a node</summary>
        public event EventHandler<NodeEventArgs> NodeCheckStateEdited;

        /// <summary>Which keys move through the tree</summary>
        public enum KeyboardShortcuts
        {
            None,
            All,
        }

        /// <summary>Gets or sets which keys move through the tree (the TreeView handles the arrow keys)</summary>
        public KeyboardShortcuts NavigationKeyBehavior { get; set; } = KeyboardShortcuts.All;

        /// <summary>Gets or sets whether a click on a node expands or collapses it</summary>
        public bool ExpandOnSingleClick { get; set; }

        /// <summary>Gets or sets whether a double click on a node expands or collapses it</summary>
        public bool ToggleOnDoubleClick { get; set; } = true;

        /// <summary>Raised when a node becomes selected or unselected</summary>
        public event EventHandler<NodeEventArgs> NodeSelectedChanged;

        /// <summary>Raised when nodes become selected or unselected</summary>
        public event EventHandler SelectionChanged;

        /// <summary>Raised before a node's children are shown for the first time</summary>
        public event EventHandler<NodeEventArgs> NodeExpanding;

        /// <summary>Gets or sets whether one or several nodes can be selected</summary>
        public SelectionMode SelectionMode { get; set; } = SelectionMode.One;

        /// <summary>Gets or sets whether the root node is shown (else its children are the top level)</summary>
        public bool ShowRoot
        {
            get { return m_showRoot; }
            set { m_showRoot = value; Rebuild(); }
        }

        /// <summary>Gets or sets the renderer that draws the labels (null: the tree draws them)</summary>
        public TreeItemRenderer ItemRenderer
        {
            get { return m_itemRenderer; }
            set
            {
                m_itemRenderer = value;
                if (value != null)
                    value.Owner = this;
                DrawMode = value != null ? TreeViewDrawMode.OwnerDrawText : TreeViewDrawMode.Normal;
            }
        }

        /// <summary>Gets or sets the root node, or null for an empty tree</summary>
        public Node Root
        {
            get { return m_root; }
            set { m_root = value; Rebuild(); }
        }

        /// <summary>Gets the selected nodes, in the order they were selected</summary>
        public IEnumerable<Node> SelectedNodes
        {
            get { return m_selected; }
        }

        /// <summary>Expands the first child of each level down to a leaf</summary>
        public void ExpandToFirstLeaf()
        {
            for (Node node = m_root; node != null; node = node.Children.Count > 0 ? node.Children[0] : null)
                node.Expanded = true;
        }

        /// <summary>Scrolls until the node is shown, expanding its parents</summary>
        public void ScrollIntoView(Node node)
        {
            if (node.TreeNode.TreeView == this)
                node.TreeNode.EnsureVisible();
        }

        /// <summary>Gets the node at a point in client coordinates, or null</summary>
        public Node GetNodeAt(Point clientPoint)
        {
            TreeNode treeNode = base.GetNodeAt(clientPoint);
            return treeNode != null ? (Node)treeNode.Tag : null;
        }

        /// <summary>Unselects every node</summary>
        public void ClearSelection()
        {
            foreach (Node node in new List<Node>(m_selected))
                node.SetSelected(false, false);
            OnSelectionChanged();
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            if (m_itemRenderer != null && e.Node.Tag is Node)
                m_itemRenderer.DrawLabel((Node)e.Node.Tag, e.Graphics, e.Bounds.X, e.Bounds.Y);
            else
                e.DrawDefault = true;
            base.OnDrawNode(e);
        }

        protected override void OnNodeMouseDoubleClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnNodeMouseDoubleClick(e);
            // the TreeView toggles on a double click; undo that when it is not wanted
            if (!ToggleOnDoubleClick && e.Node.Nodes.Count > 0)
                e.Node.Toggle();
        }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            Node node = (Node)e.Node.Tag;
            if (NodeExpanding != null)
                NodeExpanding(this, new NodeEventArgs(node));
            base.OnBeforeExpand(e);
        }

        protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e)
        {
            e.CancelEdit = !((Node)e.Node.Tag).AllowLabelEdit;
            base.OnBeforeLabelEdit(e);
        }

        protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
        {
            base.OnAfterLabelEdit(e);
            if (e.Label == null)
                return;
            Node node = (Node)e.Node.Tag;
            node.m_label = e.Label;
            if (NodeLabelEdited != null)
                NodeLabelEdited(this, new NodeEventArgs(node));
            // the handler may have refused or changed the label
            e.CancelEdit = true;
            e.Node.Text = node.Label;
        }

        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            base.OnAfterCheck(e);
            if (e.Action != TreeViewAction.Unknown && NodeCheckStateEdited != null)
                NodeCheckStateEdited(this, new NodeEventArgs((Node)e.Node.Tag));
        }

        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnNodeMouseClick(e);
            Node node = (Node)e.Node.Tag;
            if (e.Button != MouseButtons.Left)
                return;
            if (ExpandOnSingleClick && e.Node.Nodes.Count > 0)
                e.Node.Toggle();
            if (!node.AllowSelect)
                return;
            if (SelectionMode != SelectionMode.One && (ModifierKeys & Keys.Control) != 0)
            {
                node.SetSelected(!node.Selected, false);
            }
            else if (SelectionMode != SelectionMode.One && (ModifierKeys & Keys.Shift) != 0)
            {
                node.SetSelected(true, false);
            }
            else
            {
                foreach (Node other in new List<Node>(m_selected))
                    other.SetSelected(false, false);
                node.SetSelected(true, false);
            }
            OnSelectionChanged();
        }

        private void OnSelectionChanged()
        {
            if (SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
        }

        private void Rebuild()
        {
            BeginUpdate();
            Nodes.Clear();
            m_selected.Clear();
            if (m_root != null)
            {
                if (m_showRoot)
                {
                    foreach (Node child in m_root.Children)
                    {
                        child.TreeNode.Remove();
                        m_root.TreeNode.Nodes.Add(child.TreeNode);
                    }
                    Nodes.Add(m_root.TreeNode);
                }
                else
                    foreach (Node child in m_root.Children)
                    {
                        child.TreeNode.Remove();
                        Nodes.Add(child.TreeNode);
                    }
            }
            EndUpdate();
        }

        /// <summary>A node of the tree</summary>
        public class Node
        {
            public Node(TreeControl owner, object tag)
            {
                m_owner = owner;
                Tag = tag;
                TreeNode = new TreeNode { Tag = this };
                m_children = new ChildList(this);
            }

            /// <summary>Gets the WinForms node that shows this node</summary>
            public TreeNode TreeNode { get; private set; }

            /// <summary>Gets or sets the item the node stands for</summary>
            public object Tag { get; set; }

            public Node Parent { get; private set; }

            public IList<Node> Children
            {
                get { return m_children; }
            }

            public string Label
            {
                get { return m_label; }
                set { m_label = value ?? string.Empty; TreeNode.Text = m_label; }
            }

            public int ImageIndex
            {
                get { return TreeNode.ImageIndex; }
                set { TreeNode.ImageIndex = value; TreeNode.SelectedImageIndex = value; }
            }

            public int StateImageIndex
            {
                get { return TreeNode.StateImageIndex; }
                set { TreeNode.StateImageIndex = value; }
            }

            public FontStyle FontStyle
            {
                get { return TreeNode.NodeFont != null ? TreeNode.NodeFont.Style : FontStyle.Regular; }
                set { TreeNode.NodeFont = value == FontStyle.Regular ? null : new Font(m_owner.Font, value); }
            }

            public bool AllowLabelEdit { get; set; }

            public bool AllowSelect { get; set; } = true;

            public bool IsLeaf { get; set; }

            public CheckState CheckState
            {
                get { return TreeNode.Checked ? CheckState.Checked : CheckState.Unchecked; }
                set { TreeNode.Checked = value == CheckState.Checked; }
            }

            public bool Expanded
            {
                get { return TreeNode.IsExpanded; }
                set
                {
                    if (value)
                        TreeNode.Expand();
                    else
                        TreeNode.Collapse();
                }
            }

            public bool Selected
            {
                get { return m_selected; }
                set { SetSelected(value, true); }
            }

            internal void SetSelected(bool value, bool notify)
            {
                if (m_selected == value)
                    return;
                m_selected = value;
                TreeNode.BackColor = value ? SystemColors.Highlight : Color.Empty;
                TreeNode.ForeColor = value ? SystemColors.HighlightText : Color.Empty;
                if (value)
                    m_owner.m_selected.Add(this);
                else
                    m_owner.m_selected.Remove(this);
                if (m_owner.NodeSelectedChanged != null)
                    m_owner.NodeSelectedChanged(m_owner, new NodeEventArgs(this));
                if (notify)
                    m_owner.OnSelectionChanged();
            }

            private class ChildList : System.Collections.ObjectModel.Collection<Node>
            {
                public ChildList(Node owner) { m_owner = owner; }

                protected override void InsertItem(int index, Node item)
                {
                    base.InsertItem(index, item);
                    item.Parent = m_owner;
                    TreeControl tree = m_owner.m_owner;
                    if (tree.Root == m_owner && !tree.ShowRoot)
                        tree.Nodes.Insert(index, item.TreeNode);    // the hidden root's children are the top level
                    else
                        m_owner.TreeNode.Nodes.Insert(index, item.TreeNode);
                }

                protected override void RemoveItem(int index)
                {
                    Node item = this[index];
                    item.SetSelected(false, true);
                    item.TreeNode.Remove();
                    item.Parent = null;
                    base.RemoveItem(index);
                }

                protected override void ClearItems()
                {
                    while (Count > 0)
                        RemoveItem(Count - 1);
                }

                protected override void SetItem(int index, Node item)
                {
                    RemoveItem(index);
                    InsertItem(index, item);
                }

                private readonly Node m_owner;
            }

            internal string m_label = string.Empty;
            private readonly TreeControl m_owner;
            private readonly ChildList m_children;
            private bool m_selected;
        }

        /// <summary>Names the node an event is about</summary>
        public class NodeEventArgs : EventArgs
        {
            public NodeEventArgs(Node node)
            {
                Node = node;
            }

            public Node Node { get; private set; }
        }

        private TreeItemRenderer m_itemRenderer;
        private Node m_root;
        private bool m_showRoot = true;
        private readonly List<Node> m_selected = new List<Node>();
    }
}
