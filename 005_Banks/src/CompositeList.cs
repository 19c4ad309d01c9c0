/*
 * Presents several non-generic lists as one list of T, laid end to end in the order AddList
 * received them. A flat index becomes a sublist and a local index by subtracting the Count of each
 * earlier sublist, and counting, searching, copying and enumeration all walk the sublists in that
 * order. Items live only in the sublists.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Banks
{
	// A composite list; implements IList<T>, and contains multiple lists internally
	public class CompositeList<T> : IList<T>
	{
		private List<IList> m_subLists;

		#region IList<T> Members

		public CompositeList()
		{
			m_subLists = new List<IList>();
		}

		public void AddList( IList subList )
		{
			m_subLists.Add( subList );
		}

		public T this[int index]
		{
			get
			{
				// FindList rewrites index through ref: with sublists of 3 and 2 items, index 4
				// becomes item 1 of the second sublist.
				IList subList = FindList( ref index );
				return (T) subList[index];
			}
			set
			{
				IList subList = FindList( ref index );
				subList[index] = value;
			}
		}

		public int IndexOf( T item )
		{
			int index = 0;
			foreach( IList list in m_subLists ) {
				int subIndex = list.IndexOf( item );
				if( subIndex >= 0 ) {
					// Offset by the counts of all earlier sublists, so the first match in sublist
					// order wins.
					return index + subIndex;
				}
				index += list.Count;
			}
			return -1;
		}

		public void Insert( int index, T item )
		{
			// FindList needs index below a sublist's Count, so an index at the end of one sublist
			// goes to the start of the next: with 3 and 2 items, Insert(3, x) goes to position 0
			// of the second.
			IList list = FindList( ref index );
			list.Insert( index, item );
		}

		public void RemoveAt( int index )
		{
			IList list = FindList( ref index );
			list.RemoveAt( index );
		}

		#endregion

		#region ICollection<T> Members

		public int Count
		{
			get
			{
				int count = 0;
				foreach( IList list in m_subLists ) {
					count += list.Count;
				}
				return count;
			}
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public void Add( T item )
		{
			// Items reach the composite only through the lists passed to AddList.
			throw new NotSupportedException( "Can't add items to a composite list" );
		}

		public void Clear()
		{
			foreach( IList list in m_subLists ) {
				// Empties the underlying lists themselves; they stay attached.
				list.Clear();
			}
		}

		public bool Contains( T item )
		{
			foreach( IList list in m_subLists ) {
				if( list.Contains( item ) ) {
					return true;
				}
			}
			return false;
		}

		public void CopyTo( T[] array, int arrayIndex )
		{
			foreach( IList list in m_subLists ) {
				list.CopyTo( array, arrayIndex );
				// Moves the destination offset forward so each sublist follows the previous one in
				// the array.
				arrayIndex += list.Count;
			}
		}

		public bool Remove( T item )
		{
			foreach( IList list in m_subLists ) {
				int index = list.IndexOf( item );
				if( index >= 0 ) {
					list.RemoveAt( index );
					return true;
				}
			}
			return false;
		}

		#endregion

		#region IEnumerable<T> Members

		public IEnumerator<T> GetEnumerator()
		{
			return new CompositeEnumerator( this );
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new CompositeEnumerator( this );
		}

		#endregion

		// Helpers

		private class CompositeEnumerator : IEnumerator<T>
		{
			private List<IList> m_subLists;
			private int m_listIndex;
			private int m_itemIndex = -1;

			public CompositeEnumerator( CompositeList<T> list )
			{
				// Shares the parent's list of sublists rather than a copy, so MoveNext sees the
				// sublists as they are at each step.
				m_subLists = list.m_subLists;
			}

			public T Current
			{
				get { return (T) m_subLists[m_listIndex][m_itemIndex]; }
			}

			public bool MoveNext()
			{
				++m_itemIndex;
				// Skips past exhausted and empty sublists; going beyond the last one leaves
				// m_listIndex equal to the sublist count, which ends the enumeration.
				while( m_listIndex < m_subLists.Count && m_itemIndex >= m_subLists[m_listIndex].Count ) {
					m_itemIndex = 0;
					++m_listIndex;
				}
				return m_listIndex < m_subLists.Count;
			}

			public void Reset()
			{
				m_listIndex = 0;
				m_itemIndex = -1;
			}

			public void Dispose()
			{
			}

			Object IEnumerator.Current
			{
				get { return this.Current; }
			}
		}

		private IList FindList( ref int index )
		{
			foreach( IList list in m_subLists ) {
				if( index < list.Count ) {
					return list;
				}
				index -= list.Count;
			}
			throw new ArgumentOutOfRangeException();
		}
	}
}
