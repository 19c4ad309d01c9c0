using System;

namespace Pridaren.Editors.Models
{
    /// <summary>An item that a control selected (true) or unselected (false).</summary>
    public class ItemSelectedEventArgs<T> : EventArgs
    {
        public ItemSelectedEventArgs(T item, bool selected)
        {
            Item = item;
            Selected = selected;
        }

        public T Item { get; private set; }
        public bool Selected { get; private set; }
    }
}
