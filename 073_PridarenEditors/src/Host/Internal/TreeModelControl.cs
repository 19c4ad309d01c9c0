/*
 * Shows an adaptor-supplied tree of items in a tree control and keeps the two in step. Child nodes
 * load lazily: a collapsed non-leaf holds one untagged placeholder child, expanding asks the
 * adaptor for the real children, and collapsing discards them again. A multimap from item to nodes
 * lets adaptor events (insert, remove, change, reload) find every node that shows an item. A
 * shared selection model of paths is mirrored both ways, guarded by a flag so neither side echoes
 * the other. Bursts of node changes run between SuspendUpdates and ResumeUpdates, and the update
 * guard restores instant drawing afterwards.
 */
namespace Pridaren.Editors.Host.Internal {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using Pridaren.Collections;
    using Pridaren.Controls;
    using Pridaren.Editors.Models;
    using Pridaren.Editors.Selection;
    using Pridaren.Utilities;
    using DotNetMagic = Crownwood.DotNetMagic.Controls;

    public partial class TreeModelControl<T> : DotNetMagic.TreeControl, ITreeControl<T> {
        #region Constants

        /// <summary>
        /// Pixels the mouse must move from the press point, on either axis, before a drag starts.
        /// </summary>
        private const Int32 DragThreshold = 3;
        #endregion

        #region Fields

        /// <summary>
        /// Supplies root, children, display info, images and drag data, and raises the change
        /// events this control listens to; null when unbound.
        /// </summary>
        private ITreeAdaptor<T> m_adaptor;
        /// <summary>
        /// Selection shared with other views; each entry is the full path of items from the top of
        /// the tree to a selected node.
        /// </summary>
        private Multiselection<Path<T>> m_selection;
        /// <summary>
        /// Client point of the last mouse press on a node, used to measure drag distance.
        /// </summary>
        private Point m_firstPoint;
        /// <summary>
        /// An item can be shown by several nodes, so each item maps to all of them; CreateNode adds
        /// entries and Unbind removes them.
        /// </summary>
        private Multimap<T, DotNetMagic.Node> m_itemToNodeMap = new Multimap<T, DotNetMagic.Node>();
        /// <summary>
        /// Fonts made by GetFont, keyed by style value; Dispose releases them.
        /// </summary>
        private Dictionary<Int32, Font> m_fonts = new Dictionary<Int32, Font>();
        /// <summary>
        /// Raises Update after ResumeUpdates requests it, which turns instant drawing back on.
        /// </summary>
        private UpdateGuardTimer m_updateGuard;
        /// <summary>
        /// Keeps OnAfterExpand and Refresh from running while OnAfterExpand is already loading
        /// children.
        /// </summary>
        private ReentryGuard m_reentryGuard = new ReentryGuard();
        /// <summary>
        /// Node from the last selection sync that is scrolled into view when the update guard
        /// fires.
        /// </summary>
        private DotNetMagic.Node m_lastSelectedNode;
        /// <summary>
        /// True when the bind mode allows starting drag and drop.
        /// </summary>
        private Boolean m_startDragAndDrop;
        private Boolean m_hideRoot;
        private Boolean m_expandAll;
        /// <summary>
        /// When true, syncing from the selection model does not expand collapsed ancestors, so
        /// selected items inside collapsed branches stay hidden.
        /// </summary>
        private Boolean m_suppressAutoExpand;
        private Boolean m_dragging;
        /// <summary>
        /// Set while the control and the selection model are being synced, so events raised by that
        /// sync are not sent back to the other side.
        /// </summary>
        private Boolean m_changingSelection;
        #endregion

        #region Constructors

        /// <summary>
        /// Sets defaults for drag hover, tooltips and scrolling, and creates the update guard that
        /// restores drawing after each suspended batch.
        /// </summary>
        public TreeModelControl() {
            ExpandOnDragHover = true;
            Tooltips = true;
            VerticalGranularity = DotNetMagic.VerticalGranularity.Node;

            m_updateGuard = new UpdateGuardTimer(this, 100);
            m_updateGuard.Update += this.updateGuard_Update;
        }
        #endregion

        #region IDisposable Members

        protected override void Dispose(Boolean disposing) {
            if (disposing) {
                foreach (var font in m_fonts.Values) {
                    font.Dispose();
                }

                // Binding to nothing removes the handlers from the old adaptor and selection and
                // clears every node and map entry.
                Bind(null, null, TreeControlMode.Picker);
            }

            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Follows the first child down from the top, expanding each node on the way so its
        /// children load, and selects the node that has no children; an empty tree selects nothing.
        /// </summary>
        public void SelectFirstLeaf() {
            var node = default(DotNetMagic.Node);
            var node2 = this.Nodes;

            while (node2.Count > 0) {
                node = node2[0];

                if (!node.Expanded) {
                    node.Expand();
                }

                node2 = node.Nodes;
            }

            if (node != null) {
                this.SelectedNode = node;
            }
        }

        #region ITreeControl<T> Members

        public Control Control {
            get { return this; }
        }

        /// <summary>
        /// Replaces the adaptor, selection and mode flags, then rebuilds the tree. Disconnect runs
        /// before the fields change, so handlers are removed from the old adaptor and selection and
        /// not from the new ones.
        /// </summary>
        public void Bind(ITreeAdaptor<T> model, Multiselection<Path<T>> selection, TreeControlMode mode) {
            Disconnect();

            m_adaptor = model;
            m_selection = selection;

            // Each mode flag is tested on its own bit, so any combination of flags can be passed.
            m_startDragAndDrop = !((mode & TreeControlMode.StartDragAndDrop) == 0);
            AllowDrop = m_startDragAndDrop;

            var multiselect = !((mode & TreeControlMode.Multiselect) == 0);
            SelectMode = multiselect ? DotNetMagic.SelectMode.Multiple : DotNetMagic.SelectMode.Single;

            if ((mode & TreeControlMode.GroupStyle) != 0) {
                SetTreeControlStyle((DotNetMagic.TreeControlStyles)12);
                BoxVisibility = (DotNetMagic.LineBoxVisibility)0;
                LineVisibility = (DotNetMagic.LineBoxVisibility)0;
            }

            var allowLabelEdit = !((mode & TreeControlMode.AllowLabelEdit) == 0);
            LabelEdit = allowLabelEdit;

            m_hideRoot = !((mode & TreeControlMode.HideRoot) == 0);
            m_expandAll = !((mode & TreeControlMode.ExpandAll) == 0);
            Indicators = ((mode & TreeControlMode.ShowIndicators) != 0) ? (DotNetMagic.Indicators)2 : (DotNetMagic.Indicators)0;
            m_suppressAutoExpand = !((mode & TreeControlMode.SuppressAutoExpand) == 0);

            // Connect sets the image list before Load creates nodes, so image indexes resolve.
            Connect();
            Load();
        }

        /// <summary>
        /// Builds a tree of items that mirrors the nodes currently present. A collapsed node keeps
        /// only its untagged placeholder, which is skipped, so it appears as a leaf, and only
        /// expanded branches carry children.
        /// </summary>
        public ITree<T> GetExpansion() {
            var tree = new Tree<T>(m_adaptor.Root);
            var nodes = Nodes;

            // When the root is shown it is the single top-level node; its children are read so
            // that it is not added twice under the adaptor's root.
            if (!m_hideRoot) {
                nodes = Nodes[0].Nodes;
            }

            GetExpansion(tree, nodes);
            return tree;
        }

        private void GetExpansion(Tree<T> tree, DotNetMagic.NodeCollection nodes) {
            foreach (DotNetMagic.Node node in nodes) {
                object tag = node.Tag;

                if (tag != null) {
                    var subtree = new Tree<T>((T)tag);
                    GetExpansion(subtree, node.Nodes);
                    tree.Add(subtree);
                }
            }
        }

        public T GetItemAt(Point clientPoint) {
            var node = GetNodeAt(clientPoint.X, clientPoint.Y);

            if (node == null) {
                return default(T);
            }

            return (T)node.Tag;
        }

        /// <summary>
        /// Walks up the parent chain from the hit node and reverses the list, so the path runs from
        /// the top-level item down to the item under the point; null when no node is there.
        /// </summary>
        public Path<T> GetPathAt(Point clientPoint) {
            var node = GetNodeAt(clientPoint.X, clientPoint.Y);

            if (node != null) {
                var path = new List<T>();

                while (node != null) {
                    path.Add((T)node.Tag);
                    node = node.Parent;
                }

                path.Reverse();
                return new Path<T>(path);
            }

            return null;
        }

        /// <summary>
        /// Returns default(T) when no node is under the point or the node is at the top level.
        /// </summary>
        public T GetParentItemAt(Point clientPoint) {
            var node = GetNodeAt(clientPoint.X, clientPoint.Y);

            if (node != null && node.Parent != null) {
                return (T)node.Parent.Tag;
            }

            return default(T);
        }

        /// <summary>
        /// Walks and expands down to the item at the path in one suspended batch, optionally
        /// selects it, then scrolls it into view.
        /// </summary>
        public void Show(Path<T> path, Boolean select) {
            SuspendUpdates();
            var node = ExpandPath(path, false);

            if (node != null) {
                if (select) {
                    node.Select();
                }
            }

            ResumeUpdates();

            if (node != null) {
                EnsureDisplayed(node);
            }
        }

        /// <summary>
        /// Applies to every node that shows the item, not just the first.
        /// </summary>
        public void Expand(T item) {
            var nodes = m_itemToNodeMap[item];

            foreach (var node in nodes) {
                SuspendUpdates();
                node.Expand();
                ResumeUpdates();
            }
        }

        public void Collapse(T item) {
            var nodes = m_itemToNodeMap[item];

            foreach (var node in nodes) {
                SuspendUpdates();
                node.Collapse();
                ResumeUpdates();
            }
        }

        /// <summary>
        /// Reloads the item's nodes from the adaptor while keeping which descendants were expanded.
        /// Example: an expanded node has child B expanded, B's child C expanded and child D
        /// collapsed; the saved relative paths are [B] and [B,C], and after the reload B and C are
        /// expanded again and D stays collapsed.
        /// </summary>
        public void Refresh(T item) {
            // Skipped while OnAfterExpand is loading children.
            if (!m_reentryGuard.CanEnter) {
                return;
            }

            var nodes = m_itemToNodeMap[item];

            foreach (DotNetMagic.Node node in nodes) {
                UpdateNode(node);

                if (node.Expanded) {
                    var path = new List<T>();
                    var paths = new Set<Path<T>>();

                    foreach (DotNetMagic.Node child in node.Nodes) {
                        AddPaths(child, path, paths);
                    }

                    SuspendUpdates();
                    // Collapsing and expanding again drops the old child nodes and asks the
                    // adaptor for fresh ones.
                    node.Collapse();
                    node.Expand();

                    foreach (DotNetMagic.Node child in node.Nodes) {
                        ExpandPaths(child, path, paths);
                    }

                    ResumeUpdates();
                }
            }
        }

        /// <summary>
        /// Reads every shown item's display info from the adaptor again (label, font, image,
        /// indicator, check), leaving the tree's shape as it is.
        /// </summary>
        public void UpdateItems() {
            SuspendUpdates();

            foreach (var node in AllNodes(Nodes)) {
                if (node.Tag != null) {
                    UpdateNode(node);
                }
            }

            ResumeUpdates();
        }

        /// <summary>
        /// Yields nodes depth first, each node before its children. Each level is copied before it
        /// is walked, so a caller can add or remove children of the node it was just handed without
        /// breaking the enumeration.
        /// </summary>
        private static IEnumerable<DotNetMagic.Node> AllNodes(DotNetMagic.NodeCollection nodes) {
            foreach (DotNetMagic.Node node in new List<DotNetMagic.Node>(nodes)) {
                yield return node;

                foreach (var child in AllNodes(node.Nodes)) {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// Adds the path, relative to the refreshed node, of this node and of each expanded
        /// descendant below it; a collapsed node adds nothing and is not descended. The shared list
        /// is trimmed on the way back up, so it is empty again after each top call.
        /// </summary>
        private void AddPaths(DotNetMagic.Node node, List<T> path, Set<Path<T>> paths) {
            if (node.Expanded) {
                path.Add((T)node.Tag);
                paths.Add(new Path<T>(path));

                foreach (DotNetMagic.Node child in node.Nodes) {
                    AddPaths(child, path, paths);
                }

                path.RemoveAt(path.Count - 1);
            }
        }

        /// <summary>
        /// Expands a reloaded node when its relative path was saved, then checks its new children
        /// the same way; placeholder nodes have no tag and are skipped.
        /// </summary>
        private void ExpandPaths(DotNetMagic.Node node, List<T> path, Set<Path<T>> paths) {
            if (node.Tag != null) {
                path.Add((T)node.Tag);

                if (paths.Contains(new Path<T>(path))) {
                    node.Expand();

                    foreach (DotNetMagic.Node child in node.Nodes) {
                        ExpandPaths(child, path, paths);
                    }
                }

                path.RemoveAt(path.Count - 1);
            }
        }

        /// <summary>
        /// Edits only the first node found for the item, and only when the adaptor allows editing
        /// that item.
        /// </summary>
        public void BeginLabelEdit(T item) {
            var node = m_itemToNodeMap.FindFirst(item);

            if (node != null) {
                var info = GetInfo(node);

                if (info.AllowLabelEdit) {
                    node.VC.BeginEditNode(this, node);
                }
            }
        }

        public Int32 VerticalScrollSpeed {
            get { return MouseUnits; }

            // Clamped to at least 1; the wheel scrolls half as far, also at least 1. Example: 7
            // gives 7 line units and 3 wheel units; 1 gives 1 and 1.
            set {
                value = Math.Max(1, value);
                MouseUnits = value;

                value = Math.Max(1, value / 2);
                MouseWheelUnits = value;
            }
        }

        public Int32 Indent {
            get { return ColumnWidth; }
            set { ColumnWidth = value; }
        }

        #endregion
        #region Events

        public event EventHandler<LabelEditedEventArgs<T>> LabelEdited;
        public event EventHandler<ItemSelectedEventArgs<T>> TreeNodeSelected;
        public event EventHandler<ItemCheckedEventArgs<T>> TreeNodeChecked;
        #endregion

        #region Overrides

        /// <summary>
        /// Takes focus and marks a possible drag start only when the press lands on a node.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e) {
            Focus();
            var node = GetNodeAt(e.X, e.Y);

            if (node != null) {
                m_dragging = true;
                m_firstPoint = new Point(e.X, e.Y);
            }

            base.OnMouseDown(e);
        }

        /// <summary>
        /// Starts a drag once the left button has moved past the threshold. Example: a press at
        /// (10,10) and a move to (14,11) gives dx 4, which is over 3, so the drag starts.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e) {
            if (e.Button == MouseButtons.Left && m_dragging && m_startDragAndDrop) {
                var dx = Math.Abs(e.X - m_firstPoint.X);
                var dy = Math.Abs(e.Y - m_firstPoint.Y);

                if (dx > DragThreshold || dy > DragThreshold) {
                    var paths = default(Path<T>[]);

                    // With Alt held only the node under the cursor is dragged; OnBeforeSelect
                    // blocks selection while Alt is down, so this leaves the selection as it was.
                    if ((ModifierKeys & Keys.Alt) != 0) {
                        var node = GetNodeAt(e.X, e.Y);

                        if (node != null) {
                            paths = new Path<T>[] { MakePath(node) };
                        }
                    }
                    else {
                        paths = GetSelectedPaths();
                    }

                    if (paths != null) {
                        m_adaptor.DoDragDrop(paths, this);
                        m_dragging = false;
                    }
                }
            }

            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e) {
            m_dragging = false;
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Clearing the flag on release or leave means a later move without a fresh press on a node
        /// never starts a drag.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e) {
            m_dragging = false;
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Removes the placeholder, or any earlier children, so OnAfterExpand can fill the node
        /// fresh from the adaptor.
        /// </summary>
        public override Boolean OnBeforeExpand(DotNetMagic.Node n) {
            n.Nodes.Clear();
            return base.OnBeforeExpand(n);
        }

        /// <summary>
        /// Creates a node for each child the adaptor reports. The reentry guard is held meanwhile,
        /// so an expand or Refresh set off during loading does nothing.
        /// </summary>
        public override void OnAfterExpand(DotNetMagic.Node n) {
            if (!m_reentryGuard.CanEnter) {
                return;
            }

            using (m_reentryGuard.EnterAndExit()) {
                var children = m_adaptor.GetChildren((T)n.Tag);

                foreach (var item in children) {
                    SuspendUpdates();
                    var node = CreateNode(item);
                    n.Nodes.Add(node);
                    ResumeUpdates();
                }

                base.OnAfterExpand(n);
            }
        }

        /// <summary>
        /// Takes the children's whole subtrees out of the item map and discards them, then puts
        /// back a placeholder unless the adaptor calls the item a leaf, so the expand box stays.
        /// </summary>
        public override void OnAfterCollapse(DotNetMagic.Node n) {
            foreach (DotNetMagic.Node child in n.Nodes) {
                Unbind(child);
            }

            n.Nodes.Clear();
            var info = GetInfo(n);

            if (!info.IsLeaf) {
                AddDummyNodeToNonLeaf(n);
            }

            base.OnAfterCollapse(n);
        }

        /// <summary>
        /// Edits are refused per item by the adaptor's info, on top of the control-wide LabelEdit
        /// setting from Bind.
        /// </summary>
        public override Boolean OnBeforeLabelEdit(DotNetMagic.Node n, ref String label) {
            var info = GetInfo(n);

            if (!info.AllowLabelEdit) {
                return false;
            }

            return base.OnBeforeLabelEdit(n, ref label);
        }

        /// <summary>
        /// When the text changed, handlers of LabelEdited get the new text, and the shown label is
        /// then read back from the adaptor. So the node shows whatever name the item has after the
        /// handlers run, and an edit no handler applies reverts.
        /// </summary>
        public override Boolean OnAfterLabelEdit(DotNetMagic.Node n, ref String label) {
            if (String.Compare(n.Text, label) != 0) {
                var item = (T)n.Tag;
                var labelEdited = LabelEdited;

                if (labelEdited != null) {
                    labelEdited(this, new LabelEditedEventArgs<T>(item, label));
                }

                var info = GetInfo(n);
                label = info.Label;
            }

            return base.OnAfterLabelEdit(n, ref label);
        }

        /// <summary>
        /// Alt blocks selection so an Alt-drag can pick a single node without changing what is
        /// selected.
        /// </summary>
        public override Boolean OnBeforeSelect(DotNetMagic.Node n) {
            if ((ModifierKeys & Keys.Alt) != 0) {
                return false;
            }

            return base.OnBeforeSelect(n);
        }

        /// <summary>
        /// Pushes the newly selected node's path into the selection model, passing the modifier
        /// keys, then raises TreeNodeSelected whether or not a model is bound.
        /// </summary>
        public override void OnAfterSelect(DotNetMagic.Node n) {
            if (m_selection != null && !m_changingSelection) {
                try {
                    var path = MakePath(n);
                    // Set before Select so the model's SelectionChanged event, handled in
                    // selection_SelectionChanged, does not rebuild the tree's selection in
                    // response.
                    m_changingSelection = true;
                    m_selection.Select(path, ModifierKeys);
                }
                finally {
                    m_changingSelection = false;
                }
            }

            base.OnAfterSelect(n);
            var treeNodeSelected = TreeNodeSelected;

            if (treeNodeSelected != null) {
                treeNodeSelected(this, new ItemSelectedEventArgs<T>((T)n.Tag, true));
            }
        }

        /// <summary>
        /// Mirror of OnAfterSelect: removes the node's path from the selection model and raises
        /// TreeNodeSelected with false.
        /// </summary>
        public override void OnAfterDeselect(DotNetMagic.Node n) {
            if (m_selection != null && !m_changingSelection) {
                try {
                    var path = MakePath(n);
                    m_changingSelection = true;
                    m_selection.Remove(path);
                }
                finally {
                    m_changingSelection = false;
                }
            }

            base.OnAfterDeselect(n);
            var treeNodeSelected = TreeNodeSelected;

            if (treeNodeSelected != null) {
                treeNodeSelected(this, new ItemSelectedEventArgs<T>((T)n.Tag, false));
            }
        }

        public override void OnAfterCheck(DotNetMagic.Node n) {
            base.OnAfterCheck(n);
            var handler = TreeNodeChecked;

            if (handler != null) {
                handler(this, new ItemCheckedEventArgs<T>((T)n.Tag, n.Checked));
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Runs when the update guard fires after ResumeUpdates: turns instant drawing and
        /// scrolling back on, then scrolls the last node selected by a selection sync into view.
        /// </summary>
        private void updateGuard_Update(Object sender, EventArgs e) {
            IgnoreEnsureDisplayedH = false;
            IgnoreEnsureDisplayedV = false;
            InstantUpdate = true;

            if (m_lastSelectedNode != null) {
                EnsureDisplayed(m_lastSelectedNode);
                m_lastSelectedNode = null;
            }
        }

        private void model_ItemInserted(Object sender, ItemInsertedEventArgs<T> e) {
            SuspendUpdates();
            InsertObject(e.Item, e.Parent, e.Index);
            ResumeUpdates();
        }

        private void model_ItemRemoved(Object sender, ItemRemovedEventArgs<T> e) {
            SuspendUpdates();
            RemoveObject(e.Item);
            ResumeUpdates();
        }

        /// <summary>
        /// Finds the nodes through the event's old item and reads their display info from the
        /// adaptor again.
        /// </summary>
        private void model_ItemChanged(Object sender, ItemChangedEventArgs<T> e) {
            SuspendUpdates();
            var nodes = m_itemToNodeMap[e.OldItem];

            foreach (var node in nodes) {
                UpdateNode(node);
            }

            ResumeUpdates();
        }

        /// <summary>
        /// Rewires the handlers, which also restores the adaptor's image list, and rebuilds every
        /// node from the root.
        /// </summary>
        private void model_Reloaded(Object sender, EventArgs e) {
            Disconnect();
            Connect();
            Load();
        }

        /// <summary>
        /// Rebuilds the tree's selection from the selection model: clears it, walks to each path's
        /// node, expanding ancestors unless suppressed, and selects it. The flag keeps
        /// OnAfterSelect and OnAfterDeselect from writing these changes back to the model.
        /// </summary>
        private void selection_SelectionChanged(Object sender, EventArgs e) {
            if (!m_changingSelection) {
                try {
                    m_changingSelection = true;
                    DeselectAll();

                    if (m_selection != null) {
                        SuspendUpdates();

                        foreach (var path in m_selection) {
                            var node = ExpandPath(path, m_suppressAutoExpand);

                            if (node != null) {
                                m_lastSelectedNode = node;
                                node.Select();
                            }
                        }

                        ResumeUpdates();
                    }
                }
                finally {
                    m_changingSelection = false;
                }
            }
        }
        #endregion

        #region Utility

        /// <summary>
        /// Clears the tree and creates the top level under a wait cursor: the root alone, or the
        /// root's children when the root is hidden. Deeper levels load on expand unless ExpandAll
        /// is set.
        /// </summary>
        private void Load() {
            var oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            Unload();

            if (m_adaptor != null) {
                SuspendUpdates();
                var item = m_adaptor.Root;

                if (item != null) {
                    if (m_hideRoot) {
                        foreach (var child in m_adaptor.GetChildren(item)) {
                            var node = CreateNode(child);
                            Nodes.Add(node);
                        }
                    }
                    else {
                        var node = CreateNode(item);
                        Nodes.Add(node);
                    }
                }

                if (m_expandAll) {
                    ExpandAll();
                }

                ResumeUpdates();
            }

            Cursor.Current = oldCursor;
        }

        /// <summary>
        /// Clears the item map together with the nodes so no entry outlives its node.
        /// </summary>
        private void Unload() {
            Nodes.Clear();
            m_itemToNodeMap.Clear();
        }

        /// <summary>
        /// Adds a node for the item under each expanded node showing the parent (at the top level
        /// when the parent is the hidden root); a collapsed parent is only updated so it shows an
        /// expand box. An index outside the children appends.
        /// </summary>
        private void InsertObject(T item, T parent, Int32 index) {
            if (m_hideRoot && m_adaptor != null && Equals(parent, m_adaptor.Root)) {
                InsertNode(Nodes, item, index);
                return;
            }

            // The item's node list is copied so the map can change while nodes are created.
            foreach (var node in new List<DotNetMagic.Node>(m_itemToNodeMap[parent])) {
                if (node.Expanded) {
                    InsertNode(node.Nodes, item, index);
                }
                else {
                    UpdateNode(node);
                }
            }
        }

        /// <summary>
        /// Example: with 3 children, index 3 inserts at the end through Insert, and index 5 or -1
        /// appends through Add.
        /// </summary>
        private void InsertNode(DotNetMagic.NodeCollection nodes, T item, Int32 index) {
            var node = CreateNode(item);

            if (index < 0 || index > nodes.Count) {
                nodes.Add(node);
            }
            else {
                nodes.Insert(index, node);
            }
        }

        /// <summary>
        /// Copied because Unbind removes entries from the same map list. Top-level nodes have no
        /// parent, so they are removed from the control's own collection.
        /// </summary>
        private void RemoveObject(T obj) {
            var nodes = new List<DotNetMagic.Node>(m_itemToNodeMap[obj]);

            foreach (var node in nodes) {
                Unbind(node);

                if (node.Parent != null) {
                    node.Parent.Nodes.Remove(node);
                }
                else {
                    Nodes.Remove(node);
                }
            }
        }

        /// <summary>
        /// Tags the node with the item, registers it in the map, and fills its display from the
        /// adaptor before it is added to any collection.
        /// </summary>
        private DotNetMagic.Node CreateNode(T item) {
            var node = new DotNetMagic.Node();
            node.Tag = item;
            m_itemToNodeMap.Add(item, node);
            UpdateNode(node);
            return node;
        }

        /// <summary>
        /// Copies the adaptor's info for the node's item onto the node, writing only values that
        /// differ.
        /// </summary>
        private void UpdateNode(DotNetMagic.Node node) {
            var info = GetInfo(node);

            if (node.Text != info.Label) {
                node.Text = info.Label;
            }

            var oldFont = node.NodeFont;

            // A regular style clears any node font, so the node falls back to the control's font.
            if (info.FontStyle == FontStyle.Regular) {
                if (oldFont != null && oldFont != Font) {
                    node.NodeFont = null;
                }
            }
            else {
                var newFont = GetFont(info.FontStyle);

                if (oldFont != newFont) {
                    node.NodeFont = newFont;
                }
            }

            if (node.ImageIndex != info.ImageIndex) {
                node.SelectedImageIndex = node.ImageIndex = info.ImageIndex;
            }

            var indicator = info.Indicator;

            if (!Equals(node.Indicator, indicator)) {
                node.Indicator = indicator;
            }

            if (node.Tooltip != info.Description) {
                node.Tooltip = info.Description;
            }

            // A collapsed non-leaf with no children gets the placeholder so it shows an expand
            // box.
            if (!info.IsLeaf) {
                AddDummyNodeToNonLeaf(node);
            }

            var oldHasCheck = node.CheckStates == (DotNetMagic.NodeCheckStates)1;

            if (oldHasCheck != info.HasCheck) {
                node.CheckStates = (info.HasCheck) ? (DotNetMagic.NodeCheckStates)1 : (DotNetMagic.NodeCheckStates)0;
            }

            if (node.Checked != info.Checked) {
                node.Checked = info.Checked;
            }

            node.Selectable = info.AllowSelect;
        }

        /// <summary>
        /// Makes one font per style from the control's font the first time that style is asked for,
        /// then reuses it.
        /// </summary>
        private Font GetFont(FontStyle style) {
            var key = (Int32)style;
            var font = default(Font);

            if (!m_fonts.TryGetValue(key, out font)) {
                font = new Font(Font, style);
                m_fonts.Add(key, font);
            }

            return font;
        }

        /// <summary>
        /// Asks the adaptor to fill a fresh info object for the node's item, so an adaptor must be
        /// bound.
        /// </summary>
        private ItemInfo GetInfo(DotNetMagic.Node n) {
            var info = new ItemInfo(ImageList);
            m_adaptor.GetInfo((T)n.Tag, info);
            return info;
        }

        /// <summary>
        /// Removes the node and every descendant from the item map; the nodes themselves stay where
        /// they are.
        /// </summary>
        private void Unbind(DotNetMagic.Node node) {
            if (node.Tag != null) {
                m_itemToNodeMap.Remove((T)node.Tag, node);
            }

            foreach (DotNetMagic.Node child in node.Nodes) {
                Unbind(child);
            }
        }

        private Path<T>[] GetSelectedPaths() {
            var nodes = SelectedNodes;
            var paths = new Path<T>[nodes.Count];
            var index = 0;

            foreach (DotNetMagic.Node node in nodes) {
                if (node.Tag != null) {
                    paths[index++] = MakePath(node);
                }
            }

            return paths;
        }

        /// <summary>
        /// Builds the path from the top-level node down to this node. Example: C under B under A
        /// gives [A, B, C].
        /// </summary>
        private Path<T> MakePath(DotNetMagic.Node node) {
            var list = new List<T>();

            while (node != null) {
                list.Add((T)node.Tag);
                node = node.Parent;
            }

            list.Reverse();
            return new Path<T>(list);
        }

        /// <summary>
        /// Finds, at each level, the first child whose tag equals the next path item and descends
        /// into it, expanding every matched node except the last unless suppressAutoExpand is set.
        /// Without that expansion a collapsed node holds only its placeholder, so a deeper step
        /// would match nothing.
        /// </summary>
        private DotNetMagic.Node ExpandPath(Path<T> path, Boolean suppressAutoExpand) {
            DotNetMagic.Node node = null;
            var nodes = base.Nodes;

            for (var i = 0; i < path.Count; ++i) {
                foreach (DotNetMagic.Node child in nodes) {
                    if (path[i].Equals(child.Tag)) {
                        node = child;

                        if (i != path.Count - 1 && !suppressAutoExpand && !child.Expanded) {
                            child.Expand();
                        }

                        nodes = child.Nodes;
                        break;
                    }
                }

                if (node == null) {
                    return null;
                }
            }

            return node;
        }

        /// <summary>
        /// The placeholder has no tag; loops that read tags skip such nodes.
        /// </summary>
        private void AddDummyNodeToNonLeaf(DotNetMagic.Node node) {
            if (!node.Expanded && node.Nodes.Count == 0) {
                node.Nodes.Add(new DotNetMagic.Node());
            }
        }

        /// <summary>
        /// Takes the adaptor's image list and subscribes to the adaptor and selection events; each
        /// call is paired with Disconnect.
        /// </summary>
        private void Connect() {
            if (m_adaptor != null) {
                ImageList = m_adaptor.Images;
                m_adaptor.ItemInserted += this.model_ItemInserted;
                m_adaptor.ItemRemoved += this.model_ItemRemoved;
                m_adaptor.ItemChanged += this.model_ItemChanged;
                m_adaptor.Reloaded += this.model_Reloaded;
            }

            if (m_selection != null) {
                m_selection.SelectionChanged += this.selection_SelectionChanged;
            }
        }

        private void Disconnect() {
            if (m_adaptor != null) {
                m_adaptor.ItemInserted -= this.model_ItemInserted;
                m_adaptor.ItemRemoved -= this.model_ItemRemoved;
                m_adaptor.ItemChanged -= this.model_ItemChanged;
                m_adaptor.Reloaded -= this.model_Reloaded;
            }

            if (m_selection != null) {
                m_selection.SelectionChanged -= this.selection_SelectionChanged;
            }

            // Cleared here and set again by Connect only when an adaptor is bound.
            ImageList = null;
        }

        /// <summary>
        /// Stops instant drawing and automatic scrolling. Only the first of several nested calls
        /// changes anything, because later calls find InstantUpdate already off.
        /// </summary>
        private void SuspendUpdates() {
            if (InstantUpdate) {
                InstantUpdate = false;
                IgnoreEnsureDisplayedH = true;
                IgnoreEnsureDisplayedV = true;
            }
        }

        /// <summary>
        /// Drawing is not turned back on here; it is left to the update guard's Update event,
        /// handled in updateGuard_Update.
        /// </summary>
        private void ResumeUpdates() {
            m_updateGuard.RequestUpdate();
        }
        #endregion
    }
}
