// Stand-in for the Crownwood DotNetMagic tree node (a commercial control suite that no registry
// serves): text, image, check box, font, tooltip and children of one row of a TreeControl.
using System;
using System.Drawing;

namespace Crownwood.DotNetMagic.Controls
{
    public class Node
    {
        public Node()
        {
            Nodes = new NodeCollection(null, this);
            ImageIndex = SelectedImageIndex = -1;
            Selectable = true;
        }

        public NodeCollection Nodes { get; private set; }
        public Node Parent { get; private set; }
        public object Tag { get; set; }
        public Font NodeFont { get { return m_font; } set { m_font = value; Refresh(); } }
        public int ImageIndex { get { return m_image; } set { m_image = value; Refresh(); } }
        public int SelectedImageIndex { get; set; }
        public Enum Indicator { get { return m_indicator; } set { m_indicator = value; Refresh(); } }
        public string Tooltip { get; set; }
        public NodeCheckStates CheckStates { get { return m_checkStates; } set { m_checkStates = value; Refresh(); } }
        public bool Checked { get { return m_checked; } set { m_checked = value; Refresh(); } }
        public bool Selectable { get; set; }
        public bool Expanded { get; internal set; }
        public bool IsSelected { get { return TreeControl != null && TreeControl.SelectedNodes.Contains(this); } }

        public string Text
        {
            get { return m_text; }
            set { m_text = value; Refresh(); }
        }

        /// <summary>The tree this node is shown in, through its parents; null while detached.</summary>
        public TreeControl TreeControl { get { return Parent != null ? Parent.TreeControl : m_tree; } }

        /// <summary>Starts label editing: <c>node.VC.BeginEditNode(tree, node)</c>.</summary>
        public NodeVC VC { get { return NodeVC.Default; } }

        public void Expand()
        {
            if (Expanded)
                return;
            TreeControl tree = TreeControl;
            if (tree == null)
            {
                Expanded = true;
                return;
            }
            tree.ExpandNode(this);
        }

        public void Collapse()
        {
            if (!Expanded)
                return;
            Expanded = false;
            TreeControl tree = TreeControl;
            if (tree != null)
                tree.CollapseNode(this);
        }

        public void Select()
        {
            TreeControl tree = TreeControl;
            if (tree != null)
                tree.SelectNode(this, false);
        }

        internal int Depth { get { return Parent == null ? 0 : Parent.Depth + 1; } }

        internal void Attach(Node parent, TreeControl tree)
        {
            Parent = parent;
            m_tree = tree;
        }

        private void Refresh()
        {
            TreeControl tree = TreeControl;
            if (tree != null)
                tree.NodesChanged();
        }

        private TreeControl m_tree;
        private string m_text = string.Empty;
        private Font m_font;
        private int m_image;
        private Enum m_indicator;
        private NodeCheckStates m_checkStates;
        private bool m_checked;
    }
}
