/*
 * Tree of items that raises insert, remove, change and reload events; the first three carry
 * subtrees rather than bare items.
 */
namespace Pridaren.Editors.Models {
    using System;
    using Pridaren.Collections;

    [CLSCompliant(false)]
    public interface ITreeModel<T> : ITree<T> {
        event EventHandler<ItemInsertedEventArgs<ITree<T>>> ItemInserted;
        event EventHandler<ItemRemovedEventArgs<ITree<T>>> ItemRemoved;
        event EventHandler<ItemChangedEventArgs<ITree<T>>> ItemChanged;
        event EventHandler Reloaded;
    }
}
