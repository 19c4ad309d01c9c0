// Stand-in for Sce.Atf.Controls.TreeControlAdaptor<T> of the Authoring Tools Framework (outside
// code that no registry serves): fills a TreeControl from a tree adaptor (the framework's
// ITreeAdaptor<T>), keeps it up to date from the adaptor's events and keeps the control's
// selection and a Multiselection of paths the same. Children are made when a node is first expanded;
// dragging items starts the adaptor's DoDragDrop.
using System;
using System.Collections.Generic;
using System.Drawing;
using Pridaren.Collections;
using Pridaren.Editors.Models;
using Pridaren.Editors.Selection;

namespace Sce.Atf.Controls
{
    /// <summary>Shows an ITreeAdaptor&lt;T&gt; in a TreeControl</summary>
    public class TreeControlAdaptor<T> where T : class
    {
        public TreeControlAdaptor(TreeControl treeControl)
        {
            m_treeControl = treeControl;
            m_treeControl.NodeExpanding += (s, e) => FillChildren(e.Node);
            m_treeControl.SelectionChanged += treeControl_SelectionChanged;
            m_treeControl.ItemDrag += treeControl_ItemDrag;
        }

        public TreeControl TreeControl
        {
            get { return m_treeControl; }
        }

        /// <summary>Gets or sets whether the parent of an inserted item is expanded to show it</summary>
        public bool AutoExpand { get; set; }

        /// <summary>Shows the adaptor's tree (null: nothing), without a selection to follow</summary>
        public void Bind(ITreeAdaptor<T> adaptor)
        {
            Bind(adaptor, null);
        }

        /// <summary>Shows the adaptor's tree (null: nothing) and follows the selection (may be null)</summary>
        public void Bind(ITreeAdaptor<T> adaptor, Multiselection<Path<T>> selection)
        {
            if (m_adaptor != null)
            {
                m_adaptor.ItemInserted -= adaptor_ItemInserted;
                m_adaptor.ItemRemoved -= adaptor_ItemRemoved;
                m_adaptor.ItemChanged -= adaptor_ItemChanged;
                m_adaptor.Reloaded -= adaptor_Reloaded;
            }
            if (m_selection != null)
                m_selection.SelectionChanged -= selection_SelectionChanged;
            m_adaptor = adaptor;
            m_selection = selection;
            if (m_adaptor != null)
            {
                m_adaptor.ItemInserted += adaptor_ItemInserted;
                m_adaptor.ItemRemoved += adaptor_ItemRemoved;
                m_adaptor.ItemChanged += adaptor_ItemChanged;
                m_adaptor.Reloaded += adaptor_Reloaded;
            }
            if (m_selection != null)
                m_selection.SelectionChanged += selection_SelectionChanged;
            Reload();
        }

        /// <summary>Gets the item shown at a point in client coordinates, or null</summary>
        public T GetItemAt(Point clientPoint)
        {
            TreeControl.Node node = m_treeControl.GetNodeAt(clientPoint);
            return node != null ? node.Tag as T : null;
        }

        /// <summary>Gets the path from the root to the item at a point in client coordinates, or null</summary>
        public Path<T> GetPathAt(Point clientPoint)
        {
            TreeControl.Node node = m_treeControl.GetNodeAt(clientPoint);
            return node != null ? GetPath(node) : null;
        }

        /// <summary>Shows the item's label, images and children anew</summary>
        public void Refresh(T item)
        {
            foreach (TreeControl.Node node in FindNodes(item))
            {
                UpdateInfo(node);
                // a node that was a leaf may have children now
                bool expanded = node.Expanded;
                node.Children.Clear();
                m_filled.Remove(node);
                AddPlaceholder(node);
                // an expanded node raises no expanding event, so its children are made here
                if (expanded)
                {
                    FillChildren(node);
                    node.Expanded = true;
                }
            }
        }

        public void Expand(T item)
        {
            foreach (TreeControl.Node node in FindNodes(item))
            {
                for (TreeControl.Node parent = node.Parent; parent != null; parent = parent.Parent)
                    parent.Expanded = true;
                node.Expanded = true;
            }
        }

        public void Collapse(T item)
        {
            foreach (TreeControl.Node node in FindNodes(item))
                node.Expanded = false;
        }

        public bool IsExpanded(T item)
        {
            foreach (TreeControl.Node node in FindNodes(item))
                return node.Expanded;
            return false;
        }

        /// <summary>Gets whether the item's node exists and all its parents are expanded</summary>
        public bool IsVisible(T item)
        {
            foreach (TreeControl.Node node in FindNodes(item))
            {
                bool visible = true;
                for (TreeControl.Node parent = node.Parent; parent != null && visible; parent = parent.Parent)
                    visible = parent.Expanded || (parent == m_treeControl.Root && !m_treeControl.ShowRoot);
                if (visible)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the expansion: a tree of the root's children, where a node holds its children's
        /// trees only when it is expanded</summary>
        public ITree<T> GetExpansion()
        {
            TreeControl.Node root = m_treeControl.Root;
            var result = new Tree<T>(root != null ? (T)root.Tag : null);
            if (root != null)
                foreach (TreeControl.Node child in root.Children)
                    result.Add(GetExpansion(child));
            return result;
        }

        private ITree<T> GetExpansion(TreeControl.Node node)
        {
            var tree = new Tree<T>((T)node.Tag);
            if (node.Expanded)
                foreach (TreeControl.Node child in node.Children)
                    tree.Add(GetExpansion(child));
            return tree;
        }

        private void Reload()
        {
            m_filled.Clear();
            m_nodes.Clear();
            if (m_adaptor == null || m_adaptor.Root == null)
            {
                m_treeControl.Root = null;
                return;
            }
            TreeControl.Node root = CreateNode(m_adaptor.Root);
            FillChildren(root);
            m_treeControl.Root = root;
            if (!m_treeControl.ShowRoot || AutoExpand)
                root.Expanded = true;
            selection_SelectionChanged(null, EventArgs.Empty);
        }

        private TreeControl.Node CreateNode(T item)
        {
            var node = new TreeControl.Node(m_treeControl, item);
            UpdateInfo(node);
            List<TreeControl.Node> nodes;
            if (!m_nodes.TryGetValue(item, out nodes))
                m_nodes[item] = nodes = new List<TreeControl.Node>();
            nodes.Add(node);
            AddPlaceholder(node);
            return node;
        }

        // a node whose children aren't made yet gets a dummy child, so it shows an expand box
        private void AddPlaceholder(TreeControl.Node node)
        {
            if (!node.IsLeaf && !m_filled.ContainsKey(node))
            {
                foreach (T child in m_adaptor.GetChildren((T)node.Tag))
                {
                    node.TreeNode.Nodes.Add(new System.Windows.Forms.TreeNode());
                    break;
                }
            }
        }

        private void FillChildren(TreeControl.Node node)
        {
            if (m_adaptor == null || m_filled.ContainsKey(node))
                return;
            m_filled[node] = true;
            node.TreeNode.Nodes.Clear();
            foreach (T child in m_adaptor.GetChildren((T)node.Tag))
                node.Children.Add(CreateNode(child));
        }

        private void UpdateInfo(TreeControl.Node node)
        {
            var info = new ItemInfo(m_treeControl.ImageList) { StateImageList = m_treeControl.StateImageList };
            m_adaptor.GetInfo((T)node.Tag, info);
            node.Label = info.Label;
            node.ImageIndex = info.ImageIndex;
            node.StateImageIndex = info.StateImageIndex;
            node.FontStyle = info.FontStyle;
            node.AllowLabelEdit = info.AllowLabelEdit;
            node.AllowSelect = info.AllowSelect;
            node.IsLeaf = info.IsLeaf;
            if (info.HasCheck)
            {
                m_treeControl.CheckBoxes = true;
                node.CheckState = info.Checked ? System.Windows.Forms.CheckState.Checked : System.Windows.Forms.CheckState.Unchecked;
            }
        }

        private IEnumerable<TreeControl.Node> FindNodes(T item)
        {
            List<TreeControl.Node> nodes;
            if (item != null && m_nodes.TryGetValue(item, out nodes))
                return new List<TreeControl.Node>(nodes);
            return new TreeControl.Node[0];
        }

        private Path<T> GetPath(TreeControl.Node node)
        {
            var items = new List<T>();
            for (; node != null; node = node.Parent)
                items.Insert(0, (T)node.Tag);
            return new Path<T>(items);
        }

        private void Forget(TreeControl.Node node)
        {
            List<TreeControl.Node> nodes;
            if (node.Tag is T && m_nodes.TryGetValue((T)node.Tag, out nodes))
                nodes.Remove(node);
            m_filled.Remove(node);
            foreach (TreeControl.Node child in node.Children)
                Forget(child);
        }

        private void adaptor_ItemInserted(object sender, ItemInsertedEventArgs<T> e)
        {
            foreach (TreeControl.Node parent in FindNodes(e.Parent))
            {
                if (m_filled.ContainsKey(parent))
                {
                    int index = Math.Max(0, Math.Min(e.Index, parent.Children.Count));
                    parent.Children.Insert(index, CreateNode(e.Item));
                }
                else
                {
                    AddPlaceholder(parent);
                }
                if (AutoExpand)
                    Expand(e.Parent);
            }
        }

        private void adaptor_ItemRemoved(object sender, ItemRemovedEventArgs<T> e)
        {
            foreach (TreeControl.Node node in FindNodes(e.Item))
            {
                if (node.Parent != null && (e.Parent == null || node.Parent.Tag == e.Parent))
                {
                    Forget(node);
                    node.Parent.Children.Remove(node);
                }
            }
        }

        private void adaptor_ItemChanged(object sender, ItemChangedEventArgs<T> e)
        {
            foreach (TreeControl.Node node in FindNodes(e.NewItem))
                UpdateInfo(node);
        }

        private void adaptor_Reloaded(object sender, EventArgs e)
        {
            Reload();
        }

        private void treeControl_SelectionChanged(object sender, EventArgs e)
        {
            if (m_selection == null || m_syncing)
                return;
            m_syncing = true;
            try
            {
                var paths = new List<Path<T>>();
                foreach (TreeControl.Node node in m_treeControl.SelectedNodes)
                    paths.Add(GetPath(node));
                m_selection.SetRange(paths);
            }
            finally
            {
                m_syncing = false;
            }
        }

        // the adaptor starts the drag of the selected items, or of the dragged item when it isn't selected
        private void treeControl_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
        {
            var dragged = ((System.Windows.Forms.TreeNode)e.Item).Tag as TreeControl.Node;
            if (m_adaptor == null || dragged == null)
                return;
            var paths = new List<Path<T>>();
            if (dragged.Selected)
                foreach (TreeControl.Node node in m_treeControl.SelectedNodes)
                    paths.Add(GetPath(node));
            else
                paths.Add(GetPath(dragged));
            m_adaptor.DoDragDrop(paths, m_treeControl);
        }

        private void selection_SelectionChanged(object sender, EventArgs e)
        {
            if (m_selection == null || m_syncing)
                return;
            m_syncing = true;
            try
            {
                foreach (TreeControl.Node node in new List<TreeControl.Node>(m_treeControl.SelectedNodes))
                    node.Selected = false;
                foreach (Path<T> path in m_selection)
                {
                    foreach (TreeControl.Node node in FindNodes(path.Last))
                        node.Selected = true;
                }
            }
            finally
            {
                m_syncing = false;
            }
        }

        private readonly TreeControl m_treeControl;
        private ITreeAdaptor<T> m_adaptor;
        private Multiselection<Path<T>> m_selection;
        private bool m_syncing;
        private readonly Dictionary<T, List<TreeControl.Node>> m_nodes = new Dictionary<T, List<TreeControl.Node>>();
        private readonly Dictionary<TreeControl.Node, bool> m_filled = new Dictionary<TreeControl.Node, bool>();
    }
}
