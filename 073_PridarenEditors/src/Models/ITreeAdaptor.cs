using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Pridaren.Collections;

namespace Pridaren.Editors.Models
{
    /// <summary>
    /// What a tree control shows: a root, each item's children and display info, and events
    /// when items change.
    /// </summary>
    public interface ITreeAdaptor<T>
    {
        T Root { get; }
        ImageList Images { get; }
        IEnumerable<T> GetChildren(T parent);
        void GetInfo(T item, ItemInfo info);

        /// <summary>Starts dragging the given item paths out of the control.</summary>
        void DoDragDrop(ICollection<Path<T>> items, Control control);

        event EventHandler<ItemInsertedEventArgs<T>> ItemInserted;
        event EventHandler<ItemRemovedEventArgs<T>> ItemRemoved;
        event EventHandler<ItemChangedEventArgs<T>> ItemChanged;
        event EventHandler Reloaded;
    }
}
