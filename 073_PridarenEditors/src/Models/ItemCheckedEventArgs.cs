using System;

namespace Pridaren.Editors.Models
{
    /// <summary>An item that a control checked (true) or unchecked (false).</summary>
    public class ItemCheckedEventArgs<T> : EventArgs
    {
        public ItemCheckedEventArgs(T item, bool isChecked)
        {
            Item = item;
            Checked = isChecked;
        }

        public T Item { get; private set; }
        public bool Checked { get; private set; }
    }
}
