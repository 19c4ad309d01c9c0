using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pridaren.Editors.Models
{
    /// <summary>What a list control shows: the items, their display info and change events.</summary>
    public interface IListAdaptor<T>
    {
        IEnumerable<T> Items { get; }
        ImageList Images { get; }
        void GetInfo(T item, ItemInfo info);
        void DoDragDrop(ICollection<T> items, Control control);

        event EventHandler<ItemInsertedEventArgs<T>> ItemInserted;
        event EventHandler<ItemRemovedEventArgs<T>> ItemRemoved;
        event EventHandler<ItemChangedEventArgs<T>> ItemChanged;
        event EventHandler Reloaded;
    }
}
