/*
 * Wraps a string-keyed dictionary as a named metadata bag that also exposes the non-generic
 * IDictionary and ICollection views, and links it into the object tree through a parent and shared
 * annotations. On construction the bag walks up its parent chain and subscribes each ObjectDef it
 * finds to its Changed event. A value assigned through the string indexer then notifies those
 * ancestors, nearest first. BeginLoad and EndLoad bracket bulk population so that assignments made
 * during loading raise no events. Adds, removes and clears go straight to the inner dictionary and
 * raise no event; only the string indexer's setter calls OnChanged.
 */
using System;
using System.Collections.Generic;

namespace Home.Object
{
    /// <summary>
    /// Represents a metadata bag in the object structure
    /// </summary>
    public class ObjectBag : IDictionary<String, object>, System.Collections.IDictionary, IParentable, IAnnotatedObject, INamedChild
    {
        /// <summary>
        /// Holds all entries; the generic and non-generic members read and write this one
        /// dictionary, so both views show the same contents.
        /// </summary>
        Dictionary<String, object> m_d;
        private String m_name = "";
        /// <summary>
        /// Stored as object but assigned only from the IParentable constructor argument, which is
        /// why the cast in Parent succeeds.
        /// </summary>
        private object m_parent;

        /// <summary>
        /// When true, OnChanged returns before invoking any handler; set by BeginLoad and cleared
        /// by EndLoad.
        /// </summary>
        private bool m_disableEvents;

        /// <summary>
        /// Follows Parent links until null and subscribes every ObjectDef ancestor, not just the
        /// direct parent. For example, a bag under an ObjectDef nested in another ObjectDef gets
        /// two handlers, inner first. Ancestors that are not ObjectDefs are passed over but still
        /// walked through.
        /// </summary>
        internal ObjectBag(String name, IParentable parent, ObjectAnnotations annotations)
        {
            m_name = name;
            m_d = new Dictionary<String, object>();
            m_parent = parent;
            m_annotations = annotations;
            while (parent != null)
            {
                if (parent is ObjectDef)
                {
                    Changed += new ObjectBagChangedHandler(((ObjectDef)parent).ObjectBagChanged);
                }
                parent = parent.Parent;
            }
        }

        #region IDictionary<string,object> Members

        /// <summary>
        /// The flag is a single bool rather than a count, so one EndLoad re-enables events however
        /// many BeginLoad calls came before it.
        /// </summary>
        internal void BeginLoad()
        {
            m_disableEvents = true;
        }

        internal void EndLoad()
        {
            m_disableEvents = false;
        }

        /// <summary>
        /// Retrieves the name of the metadata bag
        /// </summary>
        public String Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// Adds without raising Changed and, as with Dictionary, throws if the key is already
        /// present.
        /// </summary>
        public void Add(string key, object value)
        {
            m_d.Add(key, value);
        }

        public bool ContainsKey(string key)
        {
            return m_d.ContainsKey(key);
        }

        public ICollection<string> Keys
        {
            get { return m_d.Keys; }
        }

        public bool Remove(string key)
        {
            return m_d.Remove(key);
        }

        public bool TryGetValue(string key, out object value)
        {
            return m_d.TryGetValue(key, out value);
        }

        /// <summary>
        /// ICollection&lt;Object&gt; Values
        /// </summary>
        public ICollection<object> Values
        {
            get { return m_d.Values; }
        }

        /// <summary>
        /// Reading a missing key throws KeyNotFoundException; use TryGetValue when the key may be
        /// absent.
        /// </summary>
        public object this[string key]
        {
            get
            {
                return m_d[key];
            }
            set
            {
                // Adds the key if absent or replaces its value, then raises Changed with the bag
                // name, the key and the new value. The event fires even when the value is
                // unchanged, but not while loading.
                m_d[key] = value;
                OnChanged(Name, key, value);
            }
        }

        #endregion

        #region ICollection<KeyValuePair<string,object>> Members

        public void Add(KeyValuePair<string, object> item)
        {
            ((ICollection<KeyValuePair<string, object>>)m_d).Add(item);
        }

        /// <summary>
        /// Empties the bag without notifying any subscribed ObjectDef.
        /// </summary>
        public void Clear()
        {
            m_d.Clear();
        }

        public bool Contains(KeyValuePair<string, object> item)
        {
            return ((ICollection<KeyValuePair<string, object>>)m_d).Contains(item);
        }

        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<string, object>>)m_d).CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Count
        /// </summary>
        public int Count
        {
            get { return m_d.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(KeyValuePair<string, object> item)
        {
            return ((ICollection<KeyValuePair<string, object>>)m_d).Remove(item);
        }

        #endregion

        #region IEnumerable<KeyValuePair<string,object>> Members

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return m_d.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_d.GetEnumerator();
        }

        #endregion

        #region IDictionary Members

        /// <summary>
        /// Add
        /// </summary>
        public void Add(object key, object value)
        {
            ((System.Collections.IDictionary)m_d).Add(key, value);
        }

        /// <summary>
        /// Contains
        /// </summary>
        public bool Contains(object key)
        {
            // Through this non-generic view a key that is not a string gives false instead of an
            // exception.
            return ((System.Collections.IDictionary)m_d).Contains(key);
        }

        System.Collections.IDictionaryEnumerator System.Collections.IDictionary.GetEnumerator()
        {
            return ((System.Collections.IDictionary)m_d).GetEnumerator();
        }

        /// <summary>
        /// IsFixedSize
        /// </summary>
        public bool IsFixedSize
        {
            get { return ((System.Collections.IDictionary)m_d).IsFixedSize; }
        }

        /// <summary>
        /// Keys
        /// </summary>
        System.Collections.ICollection System.Collections.IDictionary.Keys
        {
            get { return ((System.Collections.IDictionary)m_d).Keys; }
        }

        /// <summary>
        /// Remove
        /// </summary>
        public void Remove(object key)
        {
            ((System.Collections.IDictionary)m_d).Remove(key);
        }

        /// <summary>
        /// Values
        /// </summary>
        System.Collections.ICollection System.Collections.IDictionary.Values
        {
            get { return ((System.Collections.IDictionary)m_d).Values; }
        }

        /// <summary>
        /// this
        /// </summary>
        public object this[object key]
        {
            get
            {
                // Unlike the string indexer, this getter returns null for a missing or non-string
                // key instead of throwing.
                return ((System.Collections.IDictionary)m_d)[key];
            }
            // Stores the value like the string indexer but never calls OnChanged, so no ObjectDef
            // hears of the change.
            set
            {
                ((System.Collections.IDictionary)m_d)[key] = value;
            }
        }

        #endregion

        #region ICollection Members

        /// <summary>
        /// CopyTo
        /// </summary>
        public void CopyTo(System.Array array, int index)
        {
            ((System.Collections.ICollection)m_d).CopyTo(array, index);
        }

        /// <summary>
        /// IsSynchronized
        /// </summary>
        public bool IsSynchronized
        {
            get { return ((System.Collections.ICollection)m_d).IsSynchronized; }
        }

        /// <summary>
        /// SyncRoot
        /// </summary>
        public object SyncRoot
        {
            get { return ((System.Collections.ICollection)m_d).SyncRoot; }
        }

        #endregion

        public delegate void ObjectBagChangedHandler(object sender, ObjectBagEventArgs e);

        public event ObjectBagChangedHandler Changed;

        /// <summary>
        /// Copies Changed to a local before the null check so that a handler removed between the
        /// check and the call cannot leave a null delegate to invoke.
        /// </summary>
        private void OnChanged(String name, String child, object value)
        {
            if (m_disableEvents)
            {
                return;
            }
            ObjectBagChangedHandler handler = Changed;
            if (handler != null)
            {
                handler(this, new ObjectBagEventArgs(name, child, value));
            }
        }

        #region IParentable Members

        /// <summary>
        /// Retreives the parent object of this bag object.
        /// </summary>
        public IParentable Parent
        {
            get { return (IParentable)m_parent; }
        }

        /// <summary>
        /// Retreives the parent object of this bag object as an untyped Object.
        /// </summary>
        public object ParentObject
        {
            get { return m_parent; }
        }

        #endregion

        #region IAnnotatedObject Members
        /// <summary>
        /// Assigned only in the constructor from the value the creator passes in.
        /// </summary>
        private ObjectAnnotations m_annotations;
        public ObjectAnnotations Annotations
        {
            get { return m_annotations; }
        }
        #endregion
    }
}
