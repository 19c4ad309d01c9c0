using System.Collections.Generic;
using System.Collections.ObjectModel;

using Pridaren.Collections;

namespace Pridaren.Dom.Internal
{
    /// <summary>
    /// Implementation of a lightweight DOM list. Manages a private Collection&lt;DomObject>
    /// of list items. Most importantly, the property "List" starts out empty, so
    /// no list instance is allocated until needed.</summary>
    public class DomLightweightList : LightweightList<DomObject>
    {
        /// <summary>Constructs a lightweight DOM list from a DOM object and meta element describing object</summary>
        /// <param name="domObject">Topmost level DomObject in parental hierarchy</param>
        /// <param name="metaElement">Meta element describing child/parent relationship</param>
        public DomLightweightList(DomObject domObject, DomMetaElement metaElement)
        {
            m_domObject = domObject;
            m_metaElement = metaElement;
        }

        private class ChildList : Collection<DomObject>
        {
            public ChildList(DomObject domObject, DomMetaElement metaElement)
            {
                m_domObject = domObject;
                m_metaElement = metaElement;
            }

            protected override void InsertItem(int index, DomObject item)
            {
                DomObject parent = m_domObject;
                DomCollection collection = parent.Collection;

                ChildEventArgs insertingEventArgs =
                    new ChildEventArgs(parent, m_metaElement, index, item, item);
                // The child is validated before any event fires, so an invalid child raises no
                // inserting notification.
                parent.ValidateAdd(item, m_metaElement);
                if (collection != null)
                    collection.OnChildInserting(insertingEventArgs);
                base.InsertItem(index, item);
                item.SetParent(parent, m_metaElement);
                parent.OnChildInserted(insertingEventArgs);
                if (collection != null)
                    collection.OnChildInserted(insertingEventArgs);
            }

            protected override void RemoveItem(int index)
            {
                DomObject oldChild = this[index];

                DomObject parent = m_domObject;
                DomCollection collection = parent.Collection;

                ChildEventArgs removingEventArgs =
                    new ChildEventArgs(parent, m_metaElement, index, oldChild, oldChild);
                if (collection != null)
                    collection.OnChildRemoving(removingEventArgs);
                base.RemoveItem(index);
                parent.OnChildRemoved(removingEventArgs);
                if (collection != null)
                    collection.OnChildRemoved(removingEventArgs);
                // Detached last, after removal notifications, so handlers can still reach the
                // parent through the child.
                oldChild.SetParent(null, null);
            }

            protected override void SetItem(int index, DomObject item)
            {
                DomObject parent = m_domObject;
                DomCollection collection = parent.Collection;
                DomObject oldChild = this[index];
                ChildEventArgs eventArgs =
                    new ChildEventArgs(parent, m_metaElement, index, oldChild, item);

                // Both removing and inserting events fire and validation runs before any state
                // changes. Failure at any of these steps leaves the old child in place.
                if (collection != null)
                    collection.OnChildRemoving(eventArgs);

                if (collection != null)
                    collection.OnChildInserting(eventArgs);
                parent.ValidateAdd(item, m_metaElement);

                // The removed notifications fire while the old child is still stored at this
                // index.
                parent.OnChildRemoved(eventArgs);
                if (collection != null)
                    collection.OnChildRemoved(eventArgs);
                oldChild.SetParent(null, null);

                base.SetItem(index, item);
                item.SetParent(parent, m_metaElement);

                parent.OnChildInserted(eventArgs);
                if (collection != null)
                    collection.OnChildInserted(eventArgs);
            }

            protected override void ClearItems()
            {
                // cheap hack instead of breaking down the same as above here
                while (Count > 0)
                {
                    // Removing from the end avoids shifting items, and each removal raises the
                    // full per-child events.
                    RemoveAt(Count - 1);
                }
            }

            private DomObject m_domObject;
            private DomMetaElement m_metaElement;
        }

        /// <summary>
        /// Creates a child list, attaches it to the DomObject member in this class, and returns it</summary>
        /// <returns>Instance of this lazy list</returns>
        protected override IList<DomObject> CreateList()
        {
            var childList = new ChildList(m_domObject, m_metaElement);
            // The list is stored on the parent's child-list slot, which is where GetList and
            // DestroyList read it from.
            m_domObject.SetChildListObject(m_metaElement.Index, childList);
            return childList;
        }

        /// <summary>Retrieves List member from domObject member in this class</summary>
        /// <returns>List of DomObjects</returns>
        protected override IList<DomObject> GetList()
        {
            return (ChildList)m_domObject.GetChildListObject(m_metaElement.Index);
        }

        /// <summary>Removes all elements from lazy list and sets this list to null</summary>
        protected override void DestroyList()
        {
            ChildList childList = (ChildList)m_domObject.GetChildListObject(m_metaElement.Index);
            if (childList != null)
            {
                // Clearing first detaches each child with its events before the slot is released.
                childList.Clear();
                m_domObject.SetChildListObject(m_metaElement.Index, null);
            }
        }

        private DomObject m_domObject;
        private DomMetaElement m_metaElement;
    }
}
