/*
 * Presents a subclass's single stored reference as an IList<T> of zero or one items. Every member
 * goes through GetInstance and SetInstance, so Count is 1 when the instance is non-null and 0
 * otherwise. Add and Insert overwrite an existing item instead of growing the list. Storing null,
 * through RemoveAt, Remove, Clear or the indexer, empties it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Pridaren.Collections
{
    /// <summary>
    /// A list of at most one item, kept by the subclass through GetInstance and SetInstance; a
    /// null instance is an empty list. Adding to a full list replaces its item.
    /// </summary>
    public abstract class SingletonList<T> : IList<T> where T : class
    {
        protected abstract T GetInstance();
        protected abstract void SetInstance(T value);

        public T this[int index]
        {
            get
            {
                CheckIndex(index, Count);
                return GetInstance();
            }
            set
            {
                CheckIndex(index, Count);
                // Setting null through the indexer empties the list, so Count drops to 0.
                SetInstance(value);
            }
        }

        /// <summary>
        /// Count is recomputed on every call rather than held separately.
        /// </summary>
        public int Count { get { return GetInstance() != null ? 1 : 0; } }

        public bool IsReadOnly { get { return false; } }

        /// <summary>
        /// Add checks nothing: it replaces any existing item, and adding null empties the list.
        /// </summary>
        public void Add(T item) { SetInstance(item); }

        public void Insert(int index, T item)
        {
            // The upper bound is Count + 1. On an empty list this lets index 0 through; on a full
            // list, indexes 0 and 1 both pass and overwrite the item.
            CheckIndex(index, Count + 1);
            SetInstance(item);
        }

        public void RemoveAt(int index)
        {
            CheckIndex(index, Count);
            SetInstance(null);
        }

        public bool Remove(T item)
        {
            // A null item never matches, so Remove(null) returns false.
            if (!Contains(item))
                return false;
            SetInstance(null);
            return true;
        }

        public void Clear() { SetInstance(null); }

        /// <summary>
        /// The item's own Equals decides the match.
        /// </summary>
        public bool Contains(T item) { return item != null && item.Equals(GetInstance()); }

        public int IndexOf(T item) { return Contains(item) ? 0 : -1; }

        public void CopyTo(T[] array, int arrayIndex)
        {
            // Nothing is written for an empty list.
            if (Count > 0)
                array[arrayIndex] = GetInstance();
        }

        public IEnumerator<T> GetEnumerator()
        {
            // The instance is read once, on the first MoveNext.
            T instance = GetInstance();
            if (instance != null)
                yield return instance;
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        private static void CheckIndex(int index, int count)
        {
            // The valid range is 0 to count - 1.
            if (index < 0 || index >= count)
                throw new ArgumentOutOfRangeException("index");
        }
    }
}
