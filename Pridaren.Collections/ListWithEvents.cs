/*
 * Wraps Collection<T>'s insert, remove, set and clear hooks so each change raises a pair of events
 * around the base call. Each hook builds one args object, raises the "-ing" event, makes the
 * change, then raises the "-ed" event with the same args. A throwing "-ing" handler stops the
 * change because it fires before the base call. If an "-ed" handler throws, the change has already
 * been made. Clear raises plain events with EventArgs.Empty.
 */
using System;
using System.Collections.ObjectModel;

namespace Pridaren.Collections
{
    /// <summary>
    /// A list that raises an event before and after each insert, removal, replacement and clear.
    /// A handler of an "-ing" event that throws stops the change.
    /// </summary>
    public class ListWithEvents<T> : Collection<T>
    {
        public event EventHandler<ElementEventArgs<T>> ElementInserting;
        public event EventHandler<ElementEventArgs<T>> ElementInserted;
        public event EventHandler<ElementEventArgs<T>> ElementRemoving;
        public event EventHandler<ElementEventArgs<T>> ElementRemoved;
        public event EventHandler<ElementChangedEventArgs<T>> ElementChanging;
        public event EventHandler<ElementChangedEventArgs<T>> ElementChanged;
        public event EventHandler Clearing;
        public event EventHandler Cleared;

        protected override void InsertItem(int index, T item)
        {
            var e = new ElementEventArgs<T>(index, item);
            Raise(ElementInserting, e);
            base.InsertItem(index, item);
            Raise(ElementInserted, e);
        }

        protected override void RemoveItem(int index)
        {
            // The item is read before the base removal, because afterwards this[index] would be
            // the next item or out of range.
            var e = new ElementEventArgs<T>(index, this[index]);
            Raise(ElementRemoving, e);
            base.RemoveItem(index);
            Raise(ElementRemoved, e);
        }

        protected override void SetItem(int index, T item)
        {
            // The current value is read before base.SetItem overwrites it, so the args carry the
            // index, the value being replaced and the new one.
            var e = new ElementChangedEventArgs<T>(index, this[index], item);
            Raise(ElementChanging, e);
            base.SetItem(index, item);
            Raise(ElementChanged, e);
        }

        protected override void ClearItems()
        {
            // Clearing does not say which items go, so a handler that needs them must read the
            // list now, while it still holds them.
            if (Clearing != null)
                Clearing(this, EventArgs.Empty);
            base.ClearItems();
            if (Cleared != null)
                Cleared(this, EventArgs.Empty);
        }

        /// <summary>
        /// An event with no subscribers is null, hence the check. The generic parameter lets one
        /// helper serve both argument types.
        /// </summary>
        private void Raise<E>(EventHandler<E> handler, E e) where E : EventArgs
        {
            if (handler != null)
                handler(this, e);
        }
    }
}
