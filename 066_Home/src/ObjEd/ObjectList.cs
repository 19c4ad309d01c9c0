/*
 * Wraps a list of objects so that edits made through the generic list members raise Added, Removed
 * and Changed events, each carrying a name, an index and the item. The constructor walks up the
 * parent chain and subscribes the handlers of every ObjectDef ancestor, so a change deep in a tree
 * reaches each enclosing ObjectDef. BeginLoad and EndLoad bracket a bulk fill; between them the
 * three raisers return early, so loading items raises no events. Reads, copies and enumeration go
 * straight to the inner list.
 */
using System;
using System.Collections.Generic;

namespace Home.Object
{
    public class ObjectList : IList<object>, System.Collections.IList, System.Collections.ICollection, IParentable, IAnnotatedObject, INamedChild
    {
        #region Member Variables

        /// <summary>
        /// Holds the items and backs every member; only Add, Insert, the indexer setter, RemoveAt,
        /// Remove and Clear raise events.
        /// </summary>
        private List<object> m_list;
        private string m_name = "";
        private object m_parent;
        private string m_childName = "";
        /// <summary>
        /// Set by BeginLoad and cleared by EndLoad; while it is true OnAdded, OnRemoved and
        /// OnChanged return before calling any handler, and suppressed events are not replayed
        /// later.
        /// </summary>
        private bool m_disableEvents;
        private ObjectAnnotations m_annotations;

        #endregion

        #region Event Delegates
        public delegate void ObjectListChangedHandler(object sender, ObjectListEventArgs e);

        public event ObjectListChangedHandler Changed;
        public event ObjectListChangedHandler Added;
        public event ObjectListChangedHandler Removed;
        #endregion

        #region Construction
        internal ObjectList(string name, string childName, IParentable parent, ObjectAnnotations annotations)
        {
            m_name = name;
            m_childName = childName;
            m_list = new List<object>();
            m_parent = parent;
            m_annotations = annotations;
            // Example: a list whose parent is an ObjectDef nested inside another ObjectDef
            // subscribes both, so one Add calls ObjectListItemAdded on each; parents that are not
            // ObjectDef are passed through without subscribing, and the walk stops at a null
            // Parent.
            IParentable i = parent;

            while (i != null)
            {
                if (i is ObjectDef)
                {
                    Changed += new ObjectListChangedHandler(((ObjectDef)i).ObjectListChanged);
                    Added += new ObjectListChangedHandler(((ObjectDef)i).ObjectListItemAdded);
                    Removed += new ObjectListChangedHandler(((ObjectDef)i).ObjectListItemRemoved);
                }
                i = i.Parent;
            }
        }
        #endregion

        #region Accessors

        public string Name
        {
            get { return m_name; }
        }

        public string ChildName
        {
            get { return m_childName; }
        }

        #endregion

        #region Events
        internal void BeginLoad()
        {
            m_disableEvents = true;
        }

        internal void EndLoad()
        {
            m_disableEvents = false;
        }

        #endregion

        #region IList<object> Members

        public int IndexOf(object item)
        {
            return m_list.IndexOf(item);

        }

        public void Insert(int index, object item)
        {
            m_list.Insert(index, item);
            // Added carries the list's own Name, not ChildName, and the index the item now
            // occupies.
            OnAdded(Name, index, item);
        }

        public void RemoveAt(int index)
        {
            // The item is read before removal, because afterwards that index holds the next item
            // or is out of range.
            object o = m_list[index];
            m_list.RemoveAt(index);
            OnRemoved(m_childName, index, o);
        }

        public object this[int index]
        {
            get
            {
                return m_list[index];

            }
            set
            {
                m_list[index] = value;
                // Changed carries only the new value; the item it replaced is not reported.
                OnChanged(Name, index, value);
            }
        }
        #endregion

        #region ICollection<object> Members

        public void Add(object item)
        {
            m_list.Add(item);
            // After the append the item sits at Count - 1, which is 0 for a list that was empty.
            OnAdded(Name, m_list.Count - 1, item);
        }

        /// <summary>
        /// Removes the items from the last, each with its Removed event, so an object drops them too.
        /// </summary>
        public void Clear()
        {
            for (int i = m_list.Count - 1; i >= 0; i--)
            {
                object o = m_list[i];
                m_list.RemoveAt(i);
                OnRemoved(m_childName, i, o);
            }
        }

        public bool Contains(object item)
        {
            return m_list.Contains(item);
        }

        public void CopyTo(object[] array, int arrayIndex)
        {
            m_list.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return m_list.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// The event carries the item's own name and an index of -1 if it was absent; an item that
        /// is not an INamedChild carries the list's item name, as Clear does.
        /// </summary>
        public bool Remove(object item)
        {
            // Looks up the index first because List.Remove reports only whether it found the item.
            int i = m_list.IndexOf(item);
            bool o = m_list.Remove(item);
            INamedChild child = item as INamedChild;

            OnRemoved(child != null ? child.Name : m_childName, i, item);
            return o;
        }

        #endregion

        #region IEnumerable<object> Members

        public IEnumerator<object> GetEnumerator()
        {
            return m_list.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_list.GetEnumerator();
        }

        #endregion

        #region Operators
        /// <summary>
        /// Each raiser checks the load flag, then whether any handler is subscribed, so no event
        /// object is built when nobody listens.
        /// </summary>
        private void OnChanged(string name, int index, object value)
        {
            if (m_disableEvents)
            {
                return;
            }
            if (Changed != null)
            {
                Changed(this, new ObjectListEventArgs(name, index, value));
            }
        }

        private void OnAdded(string name, int index, object value)
        {
            if (m_disableEvents)
            {
                return;
            }
            if (Added != null)
            {
                Added(this, new ObjectListEventArgs(name, index, value));
            }
        }

        private void OnRemoved(string name, int index, object value)
        {
            if (m_disableEvents)
            {
                return;
            }
            if (Removed != null)
            {
                Removed(this, new ObjectListEventArgs(name, index, value));
            }
        }
        #endregion

        #region IList<object> Members


        public IParentable Parent
        {
            // The cast always holds, since the only constructor stores an IParentable in this
            // field.
            get { return (IParentable)m_parent; }
        }

        public object ParentObject
        {
            get { return m_parent; }
        }
        #endregion

        #region IList Members

        int System.Collections.IList.Add(object value)
        {
            // The non-generic Add appends straight to the inner list and raises no Added event,
            // unlike the generic Add.
            return ((System.Collections.IList)m_list).Add(value);
        }

        public bool IsFixedSize
        {
            get { return ((System.Collections.IList)m_list).IsFixedSize; }
        }


        void System.Collections.IList.Remove(object value)
        {
            // Removes straight from the inner list without a Removed event.
            m_list.Remove(value);
        }

        #endregion

        #region ICollection Members

        public void CopyTo(Array array, int index)
        {
            ((System.Collections.ICollection)m_list).CopyTo(array, index);
        }

        public bool IsSynchronized
        {
            get { return ((System.Collections.ICollection)m_list).IsSynchronized; }
        }

        public object SyncRoot
        {
            get { return ((System.Collections.ICollection)m_list).SyncRoot; }
        }

        #endregion

        #region IAnnotatedObject Members

        public ObjectAnnotations Annotations
        {
            get { return m_annotations; }
        }

        #endregion
    }
}
