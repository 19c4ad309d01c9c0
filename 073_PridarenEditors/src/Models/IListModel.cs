/*
 * List of items that also raises events when an item is inserted, removed or changed, or when the
 * whole list is reloaded.
 */
namespace Pridaren.Editors.Models {
    using System;
    using System.Collections.Generic;

    public interface IListModel<T> : IList<T> {
        event EventHandler<ItemInsertedEventArgs<T>> ItemInserted;
        event EventHandler<ItemRemovedEventArgs<T>> ItemRemoved;
        event EventHandler<ItemChangedEventArgs<T>> ItemChanged;
        event EventHandler Reloaded;
    }
}
