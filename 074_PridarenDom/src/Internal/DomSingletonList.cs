using Pridaren.Collections;

namespace Pridaren.Dom.Internal
{
    /// <summary>Implementation of singleton DOM list with one element. </summary>
    public class DomSingletonList : SingletonList<DomObject>
    {
        /// <summary>Constructs a DOM singleton list with a specific parent and meta element.</summary>
        /// <param name="domObject">The DOM object parenting this singleton list.</param>
        /// <param name="metaElement">The meta element describing this list.</param>
        public DomSingletonList(DomObject domObject, DomMetaElement metaElement)
        {
            m_domObject = domObject;
            m_metaElement = metaElement;
        }

        /// <summary>
        /// Sets the singleton instance of this list. When the value is set, it raises the
        /// ChildRemoved event, replaces the child with the new value, and then raises the
        /// ChildInserted event. If value is null, this list will be clear, meaning it will have
        /// zero elements in it.</summary>
        /// <param name="value">DomObject to insert into list to replace the old value</param>
        protected override void SetInstance(DomObject value)
        {
            // The single child is stored in the parent's child-list slot for this meta element,
            // not in this object, so it always reflects the parent's state.
            DomObject oldChild = (DomObject)m_domObject.GetChildListObject(m_metaElement.Index);
            // Validated before the old child is removed, so a refused value leaves the list as it
            // was; setting the present child again skips the check, since it is still parented.
            if (value != null && value != oldChild)
                m_domObject.ValidateAdd(value, m_metaElement);
            if (oldChild != null)
            {
                DomObject parent = m_domObject;

                ChildEventArgs removingEventArgs =
                    new ChildEventArgs(parent, m_metaElement, 0, oldChild, oldChild);
                DomCollection collection = parent.Collection;
                if (collection != null)
                    collection.OnChildRemoving(removingEventArgs);
                m_domObject.SetChildListObject(m_metaElement.Index, null);
                parent.OnChildRemoved(removingEventArgs);
                if (collection != null)
                    collection.OnChildRemoved(removingEventArgs);
                // The old child is detached only after all removal notifications, so handlers
                // still see its parent.
                oldChild.SetParent(null, null);
            }

            if (value != null)
            {
                DomObject parent = m_domObject;
                ChildEventArgs insertingEventArgs =
                    new ChildEventArgs(parent, m_metaElement, 0, value, value);
                DomCollection collection = parent.Collection;
                if (collection != null)
                    collection.OnChildInserting(insertingEventArgs);
                m_domObject.SetChildListObject(m_metaElement.Index, value);
                // The parent link is set before ChildInserted fires, so listeners see a fully
                // attached child.
                value.SetParent(parent, m_metaElement);
                parent.OnChildInserted(insertingEventArgs);
                if (collection != null)
                    collection.OnChildInserted(insertingEventArgs);
            }
        }

        /// <summary>
        /// Gets the instance of this singleton list; This list only contains one instance, so simply
        /// retrieve it from the parent DomObject</summary>
        /// <returns>Single instance in this DOM singleton list</returns>
        protected override DomObject GetInstance()
        {
            return (DomObject)m_domObject.GetChildListObject(m_metaElement.Index);
        }

        private DomObject m_domObject;
        private DomMetaElement m_metaElement;
    }
}
