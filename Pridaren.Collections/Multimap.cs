using System.Collections.Generic;

namespace Pridaren.Collections
{
    /// <summary>
    /// Maps each key to a list of values. Reading a key that has none gives an empty list.
    /// </summary>
    public class Multimap<TKey, TValue>
    {
        public IList<TValue> this[TKey key]
        {
            get
            {
                List<TValue> values;
                if (key != null && m_map.TryGetValue(key, out values))
                    return values;
                return new TValue[0];
            }
        }

        public IEnumerable<TKey> Keys { get { return m_map.Keys; } }

        public bool ContainsKey(TKey key)
        {
            return m_map.ContainsKey(key);
        }

        public void Add(TKey key, TValue value)
        {
            List<TValue> values;
            if (!m_map.TryGetValue(key, out values))
                m_map.Add(key, values = new List<TValue>());
            values.Add(value);
        }

        /// <summary>Removes one value under the key; the key goes when its last value does.</summary>
        public bool Remove(TKey key, TValue value)
        {
            List<TValue> values;
            if (!m_map.TryGetValue(key, out values) || !values.Remove(value))
                return false;
            if (values.Count == 0)
                m_map.Remove(key);
            return true;
        }

        public bool Remove(TKey key)
        {
            return m_map.Remove(key);
        }

        /// <summary>The first value under the key, or the default when there is none.</summary>
        public TValue FindFirst(TKey key)
        {
            IList<TValue> values = this[key];
            return values.Count > 0 ? values[0] : default(TValue);
        }

        public void Clear()
        {
            m_map.Clear();
        }

        private readonly Dictionary<TKey, List<TValue>> m_map = new Dictionary<TKey, List<TValue>>();
    }
}
