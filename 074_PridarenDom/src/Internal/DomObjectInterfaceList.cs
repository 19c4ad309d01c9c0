using System;
using System.Collections;
using System.Collections.Generic;

namespace Pridaren.Dom.Internal
{
    /// <summary>
    /// Implementation of an ObjectList that converts the underlying objects into a specified interface</summary>
    /// <typeparam name="T">Interface class type that this list provides access to</typeparam>
    public class DomObjectInterfaceList<T> : IList<T> where T : class
    {
        /// <summary>Implementation of an enumerator for an interface list</summary>
        private class InterfaceEnumerator : IEnumerator<T>
        {
            public InterfaceEnumerator(IList<DomObject> domObjects)
            {
                m_domObjects = domObjects;
            }

            public T Current
            {
                get
                {
                    if (m_index < 0)
                        throw new InvalidOperationException("Enumerator not reset");
                    // Each access builds the interface from the DomObject at the current index.
                    // The enumerator reads the live list, so changes during enumeration show
                    // through.
                    return m_domObjects[m_index].CreateInterface<T>();
                }
            }

            public void Dispose()
            {
            }

            object IEnumerator.Current
            {
                get
                {
                    return Current;
                }
            }

            public bool MoveNext()
            {
                ++m_index;
                // Once past the end, the index keeps increasing; Current then indexes out of
                // range.
                return m_index < m_domObjects.Count;
            }

            public void Reset()
            {
                m_index = -1;
            }

            private IList<DomObject> m_domObjects;
            private int m_index = -1;
        }

        /// <summary>
        /// Constructs a DomObjectInterfaceList from a list of DomObjects; Builds an InterfaceList
        /// from the input.</summary>
        /// <param name="domObjects">Input list of DomObjects</param>
        public DomObjectInterfaceList(IList<DomObject> domObjects)
        {
            m_domObjects = domObjects;
        }

        #region IList<T> Members

        /// <summary>Returns index of desired element</summary>
        /// <param name="item">Item to find</param>
        /// <returns>Index in list of interfaces of desired item</returns>
        public int IndexOf(T item)
        {
            // Items are mapped back to their DomObject, so lookup and equality follow the
            // underlying objects, not the interface wrappers.
            return m_domObjects.IndexOf(DomObjectInterface.GetInternalObject(item));
        }

        /// <summary>Inserts the item specified into the list specified by index</summary>
        /// <param name="index">Index to insert into</param>
        /// <param name="item">Item to insert</param>
        public void Insert(int index, T item)
        {
            m_domObjects.Insert(index, DomObjectInterface.GetInternalObject(item));
        }

        /// <summary>Removes item from list at specified index</summary>
        /// <param name="index">Index to remove item at</param>
        public void RemoveAt(int index)
        {
            m_domObjects.RemoveAt(index);
        }

        /// <summary>Gets or sets the value at the specified index</summary>
        /// <param name="index">Index to get / set value at</param>
        /// <returns>Value at specified index in list</returns>
        public T this[int index]
        {
            get
            {
                return m_domObjects[index].CreateInterface<T>();
            }
            set
            {
                m_domObjects[index] = DomObjectInterface.GetInternalObject(value);
            }
        }

        #endregion

        #region ICollection<T> Members

        /// <summary>Adds an element of type T to the list</summary>
        /// <param name="item">Item to add to the list</param>
        public void Add(T item)
        {
            m_domObjects.Add(DomObjectInterface.GetInternalObject(item));
        }

        /// <summary>Clears all elements in the list</summary>
        public void Clear()
        {
            m_domObjects.Clear();
        }

        /// <summary>Returns whether an element exists in this list</summary>
        /// <param name="item">Item to search for</param>
        /// <returns>True iff the list contains the specified item</returns>
        public bool Contains(T item)
        {
            return m_domObjects.Contains(DomObjectInterface.GetInternalObject(item));
        }

        /// <summary>Copies contents of this list into another array of the input type</summary>
        /// <param name="array">Array to copy list's elements into</param>
        /// <param name="arrayIndex">Starting index to start copying to</param>
        public void CopyTo(T[] array, int arrayIndex)
        {
            for (int i = 0; i < m_domObjects.Count; i++)
            {
                // No bounds check is made on array; it must have room for Count items from
                // arrayIndex on.
                array[arrayIndex + i] = this[i];
            }
        }

        /// <summary>Gets the number of elements in this list</summary>
        public int Count
        {
            get { return m_domObjects.Count; }
        }

        /// <summary>Gets whether this list is read only</summary>
        public bool IsReadOnly
        {
            // Writes pass straight through to the underlying list, including any events or
            // validation it runs.
            get { return false; }
        }

        /// <summary>Removes the specified element from the list and returns whether it was found and
        /// successfully removed</summary>
        /// <param name="item">Item to remove</param>
        /// <returns>Whether item was found in list and thus removed</returns>
        public bool Remove(T item)
        {
            return m_domObjects.Remove(DomObjectInterface.GetInternalObject(item));
        }

        #endregion

        #region IEnumerable<T> Members

        /// <summary>Returns an enumerator for this list</summary>
        /// <returns>Enumerator for this list</returns>
        public IEnumerator<T> GetEnumerator()
        {
            return new InterfaceEnumerator(m_domObjects);
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        private IList<DomObject> m_domObjects;
    }
}
