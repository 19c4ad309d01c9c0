/*
 * Keeps each child's Parent in step with the Collection hooks. Insert sets the parent after the
 * base insert. Set and remove clear the outgoing child's parent, and clear detaches all children
 * first. Only children that are Tree<T> instances get their Parent set.
 */
using System.Collections.ObjectModel;

namespace Pridaren.Collections
{
    /// <summary>
    /// A plain tree node whose children are kept in insertion order; adding a subtree makes this
    /// node its parent.
    /// </summary>
    public class Tree<T> : Collection<ITree<T>>, ITree<T>
    {
        public Tree(T value)
        {
            Value = value;
        }

        public T Value { get; set; }

        public ITree<T> Parent { get; private set; }

        protected override void InsertItem(int index, ITree<T> item)
        {
            base.InsertItem(index, item);
            SetParent(item, this);
        }

        protected override void SetItem(int index, ITree<T> item)
        {
            SetParent(this[index], null);
            base.SetItem(index, item);
            SetParent(item, this);
        }

        protected override void RemoveItem(int index)
        {
            // The child is read before the base removal shifts the list.
            SetParent(this[index], null);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            // Parents are cleared before base.ClearItems, while the children can still be
            // enumerated.
            foreach (ITree<T> child in this)
                SetParent(child, null);
            base.ClearItems();
        }

        private static void SetParent(ITree<T> child, ITree<T> parent)
        {
            // ITree<T> implementations other than Tree<T> are passed over, since only Tree<T>'s
            // Parent setter is reachable here.
            var tree = child as Tree<T>;
            if (tree != null)
                tree.Parent = parent;
        }
    }
}
