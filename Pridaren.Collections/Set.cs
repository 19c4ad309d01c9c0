using System.Collections.Generic;

namespace Pridaren.Collections
{
    /// <summary>
    /// A set of distinct items; Add returns false for an item that is already in it.
    /// </summary>
    public class Set<T> : HashSet<T>
    {
        public Set() { }

        public Set(IEnumerable<T> items) : base(items) { }

        public void AddRange(IEnumerable<T> items)
        {
            UnionWith(items);
        }

        public T[] ToArray()
        {
            var array = new T[Count];
            CopyTo(array);
            return array;
        }
    }
}
