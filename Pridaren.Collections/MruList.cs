using System.Collections.Generic;

namespace Pridaren.Collections
{
    /// <summary>
    /// A most-recently-used list: an added item goes first (moving up if it was there already)
    /// and the oldest drops off past the capacity. Reading past the end gives the default value.
    /// </summary>
    public class MruList<T>
    {
        public MruList(int capacity)
        {
            m_capacity = capacity;
        }

        public int Count
        {
            get { return m_items.Count; }
        }

        public T this[int index]
        {
            get { return index < m_items.Count ? m_items[index] : default(T); }
        }

        public void Add(T item)
        {
            m_items.Remove(item);
            m_items.Insert(0, item);
            if (m_items.Count > m_capacity)
                m_items.RemoveAt(m_items.Count - 1);
        }

        private readonly int m_capacity;
        private readonly List<T> m_items = new List<T>();
    }
}
