/*
 * Implements IList<T> over storage that subclasses create and release. A null from GetList means
 * the list is empty, writes create storage first, and removals hand the storage back once it is
 * empty. CreateList must return the list that GetList yields afterwards, or later reads do not see
 * an added item.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Pridaren.Collections
{
    /// <summary>
    /// A list whose storage is made by CreateList only when the first item is added, and handed
    /// back through DestroyList when the list is cleared or its last item removed.
    /// </summary>
    public abstract class LightweightList<T> : IList<T>
    {
        protected abstract IList<T> CreateList();
        protected abstract IList<T> GetList();
        protected abstract void DestroyList();

        /// <summary>
        /// Reads on an empty list go to a fresh zero-length array, so Count, Contains and
        /// enumeration work without creating storage.
        /// </summary>
        private IList<T> Items { get { return GetList() ?? new T[0]; } }

        public T this[int index]
        {
            get { return Items[index]; }
            set { Items[index] = value; }
        }

        public int Count { get { return Items.Count; } }

        public bool IsReadOnly { get { return false; } }

        /// <summary>
        /// Only Add and Insert call CreateList.
        /// </summary>
        public void Add(T item)
        {
            (GetList() ?? CreateList()).Add(item);
        }

        public void Insert(int index, T item)
        {
            (GetList() ?? CreateList()).Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            Items.RemoveAt(index);
            DestroyIfEmpty();
        }

        public bool Remove(T item)
        {
            IList<T> list = GetList();
            // With no storage, nothing is created and false is returned.
            bool removed = list != null && list.Remove(item);
            DestroyIfEmpty();
            return removed;
        }

        public void Clear()
        {
            // Clear releases the storage through DestroyList instead of emptying it, and does
            // nothing when there is no storage.
            if (GetList() != null)
                DestroyList();
        }

        public bool Contains(T item) { return Items.Contains(item); }

        public int IndexOf(T item) { return Items.IndexOf(item); }

        public void CopyTo(T[] array, int arrayIndex) { Items.CopyTo(array, arrayIndex); }

        public IEnumerator<T> GetEnumerator() { return Items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        private void DestroyIfEmpty()
        {
            IList<T> list = GetList();
            if (list != null && list.Count == 0)
                DestroyList();
        }
    }
}
