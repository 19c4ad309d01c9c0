using System;

namespace Pridaren.Editors.Models
{
    /// <summary>An item replaced or changed in place at an index (-1 when unknown) under a parent.</summary>
    public class ItemChangedEventArgs<T> : EventArgs
    {
        public ItemChangedEventArgs(int index, T oldItem, T newItem) : this(index, oldItem, newItem, default(T)) { }

        public ItemChangedEventArgs(int index, T oldItem, T newItem, T parent)
        {
            Index = index;
            OldItem = oldItem;
            NewItem = newItem;
            Parent = parent;
        }

        public int Index { get; private set; }
        public T OldItem { get; private set; }
        public T NewItem { get; private set; }
        public T Parent { get; private set; }
    }
}
