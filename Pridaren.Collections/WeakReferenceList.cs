using System;
using System.Collections.Generic;

namespace Pridaren.Collections
{
    /// <summary>
    /// Holds items without keeping them alive; collected items drop out as the list is read.
    /// </summary>
    public class WeakReferenceList<T> where T : class
    {
        public void AddReference(T item)
        {
            m_list.Add(new WeakReference(item));
        }

        /// <summary>Removes the first reference to the item; false when it was not there.</summary>
        public bool RemoveReference(T item)
        {
            for (int i = 0; i < m_list.Count; i++)
            {
                if (ReferenceEquals(m_list[i].Target, item))
                {
                    m_list.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        /// <summary>The items still alive, in the order they were added.</summary>
        public IEnumerable<T> GetReferences()
        {
            var items = new List<T>();
            m_list.RemoveAll(w => !w.IsAlive);
            foreach (WeakReference w in m_list)
            {
                var item = w.Target as T;
                if (item != null)
                    items.Add(item);
            }
            return items;
        }

        public bool Empty
        {
            get
            {
                foreach (T item in GetReferences())
                    return false;
                return true;
            }
        }

        private readonly List<WeakReference> m_list = new List<WeakReference>();
    }
}
