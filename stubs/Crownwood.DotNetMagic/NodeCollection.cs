// Stand-in for the Crownwood DotNetMagic tree control's node list (a commercial control suite that
// no registry serves): the children of a node or the top-level nodes of a tree.
using System.Collections.ObjectModel;

namespace Crownwood.DotNetMagic.Controls
{
    public class NodeCollection : Collection<Node>
    {
        internal NodeCollection(TreeControl tree, Node owner)
        {
            m_tree = tree;
            m_owner = owner;
        }

        internal TreeControl Tree { get { return m_owner != null ? m_owner.TreeControl : m_tree; } }

        protected override void InsertItem(int index, Node item)
        {
            base.InsertItem(index, item);
            item.Attach(m_owner, m_tree);
            Changed();
        }

        protected override void SetItem(int index, Node item)
        {
            Detach(this[index]);
            base.SetItem(index, item);
            item.Attach(m_owner, m_tree);
            Changed();
        }

        protected override void RemoveItem(int index)
        {
            Detach(this[index]);
            base.RemoveItem(index);
            Changed();
        }

        protected override void ClearItems()
        {
            foreach (Node node in this)
                Detach(node);
            base.ClearItems();
            Changed();
        }

        private void Detach(Node node)
        {
            TreeControl tree = Tree;
            if (tree != null)
                tree.Forget(node);
            node.Attach(null, null);
        }

        private void Changed()
        {
            TreeControl tree = Tree;
            if (tree != null)
                tree.NodesChanged();
        }

        private readonly TreeControl m_tree;
        private readonly Node m_owner;
    }
}
