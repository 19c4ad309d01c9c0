/*
 * Keeps per-item event hooks in step with an event-raising list. Assigning List unhooks the old
 * list and all its items, then hooks the new list and its items. After that, the list's insert,
 * remove, replace and clear events keep the item hooks current. Subclasses define what watching
 * one item means. AssetListWatcher hooks each asset's reference-count and property-set events and
 * re-raises them, so a listener subscribes once for the whole list. Dispose sets List to null,
 * which releases the hooks.
 */
using System;
using System.Collections.Generic;
using Pridaren.Collections;
using Pridaren.Editors.PropertyEditing;

namespace Banks
{
    public abstract class ListWatcher<T> : IDisposable
    {
        private ListWithEvents<T> m_list;

        protected abstract void Watch(T item);
        protected abstract void Unwatch(T item);

        public ListWatcher()
        {
        }

        public ListWatcher(ListWithEvents<T> list)
        {
            List = list;
        }

        public ListWithEvents<T> List
        {
            get
            {
                return m_list;
            }
            set
            {
                // The old list is unhooked before the new one is hooked, so assigning the same
                // list again does not double-subscribe its handlers.
                if (m_list != null)
                    Unwatch(m_list);
                if (value != null)
                    Watch(value);
                m_list = value;
            }
        }

        public void Dispose()
        {
            List = null;
        }

        private void Watch(ListWithEvents<T> list)
        {
            list.ElementInserted += OnItemInserted;
            list.ElementRemoved += OnItemRemoved;
            list.ElementChanged += OnItemChanged;
            list.Cleared += OnItemsCleared;
            foreach (T item in list)
                Watch(item);
        }

        private void Unwatch(ListWithEvents<T> list)
        {
            list.ElementInserted -= OnItemInserted;
            list.ElementRemoved -= OnItemRemoved;
            list.ElementChanged -= OnItemChanged;
            list.Cleared -= OnItemsCleared;
            foreach (T item in list)
                Unwatch(item);
        }

        private void OnItemInserted(object sender, ElementEventArgs<T> e)
        {
            Watch(e.Element);
        }

        private void OnItemRemoved(object sender, ElementEventArgs<T> e)
        {
            Unwatch(e.Element);
        }

        private void OnItemChanged(object sender, ElementChangedEventArgs<T> e)
        {
            // A replaced slot moves the hooks from the outgoing element to the incoming one.
            Unwatch(e.OldElement);
            Watch(e.NewElement);
        }

        private void OnItemsCleared(object sender, EventArgs e)
        {
            // This iterates the sender's current contents, so it unhooks only the items the list
            // still holds when Cleared is raised.
            foreach (T item in (ListWithEvents<T>)sender)
                Unwatch(item);
        }
    }

    public class AssetListWatcher<T> : ListWatcher<T>
        where T : IAsset
    {
        public event EventHandler<PropertySetEventArgs> AssetPropertySet;
        public event EventHandler AssetReferenceCountChanged;

        public AssetListWatcher()
        {
        }

        public AssetListWatcher(AssetList<T> list)
        {
            List = list;
        }

        protected override void Watch(T asset)
        {
            asset.ReferenceCountChanged += OnReferenceCountChanged;
            asset.PropertySet += OnPropertySet;
        }

        protected override void Unwatch(T asset)
        {
            asset.ReferenceCountChanged -= OnReferenceCountChanged;
            asset.PropertySet -= OnPropertySet;
        }

        private void OnPropertySet(object sender, PropertySetEventArgs e)
        {
            // The asset, not the watcher, is passed on as the sender, so listeners can tell which
            // asset changed.
            if (AssetPropertySet != null)
                AssetPropertySet(sender, e);
        }

        private void OnReferenceCountChanged(object sender, EventArgs e)
        {
            if (AssetReferenceCountChanged != null)
                AssetReferenceCountChanged(sender, e);
        }
    }
}
