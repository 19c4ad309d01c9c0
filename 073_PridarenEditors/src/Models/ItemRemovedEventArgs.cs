using System;

namespace Pridaren.Editors.Models
{
    /// <summary>An item removed at an index (-1 when unknown) under a parent item.</summary>
    public class ItemRemovedEventArgs<T> : EventArgs
    {
        public ItemRemovedEventArgs(int index, T item) : this(index, item, default(T)) { }

        public ItemRemovedEventArgs(int index, T item, T parent)
        {
            Index = index;
            Item = item;
            Parent = parent;
        }

        public int Index { get; private set; }
        public T Item { get; private set; }
        public T Parent { get; private set; }
    }
}
