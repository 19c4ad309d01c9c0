using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pridaren.Editors.Selection
{
    /// <summary>
    /// An ordered selection of distinct items, the last one being the most recently selected.
    /// SelectionChanged is raised once per change, or once at the end of a BeginUpdate/EndUpdate
    /// block that changed it.
    /// </summary>
    public partial class Multiselection<T> : ICollection<T>
    {
        public event EventHandler SelectionChanged;

        public int Count { get { return m_items.Count; } }

        public T this[int index] { get { return m_items[index]; } }

        public bool IsReadOnly { get { return false; } }

        /// <summary>The most recently selected item, or the default when nothing is selected.</summary>
        public T LastSelected { get { return m_items.Count > 0 ? m_items[m_items.Count - 1] : default(T); } }

        public T[] GetSnapshot()
        {
            return m_items.ToArray();
        }

        public bool Contains(T item) { return m_items.Contains(item); }

        /// <summary>Adds the item, moving it to the end when already selected.</summary>
        public void Add(T item)
        {
            OnChanging();
            m_items.Remove(item);
            m_items.Add(item);
            OnChanged();
        }

        public bool Remove(T item)
        {
            if (!m_items.Contains(item))
                return false;
            OnChanging();
            m_items.Remove(item);
            OnChanged();
            return true;
        }

        public void Clear()
        {
            if (m_items.Count == 0)
                return;
            OnChanging();
            m_items.Clear();
            OnChanged();
        }

        /// <summary>Makes the item the whole selection.</summary>
        public void Set(T item)
        {
            SetRange(new[] { item });
        }

        /// <summary>Makes the items the whole selection, in their order, without repeats.</summary>
        public void SetRange(IEnumerable<T> items)
        {
            var list = new List<T>();
            foreach (T item in items)
            {
                list.Remove(item);
                list.Add(item);
            }
            if (SameAs(list))
                return;
            OnChanging();
            m_items = list;
            OnChanged();
        }

        /// <summary>
        /// Selects as a click with these modifier keys would: Control toggles the item, Shift adds
        /// it, no modifier makes it the whole selection.
        /// </summary>
        public void Select(T item, Keys modifiers)
        {
            if ((modifiers & Keys.Control) != 0)
            {
                if (!Remove(item))
                    Add(item);
            }
            else if ((modifiers & Keys.Shift) != 0)
                Add(item);
            else
                Set(item);
        }

        public void BeginUpdate()
        {
            m_updating++;
        }

        public void EndUpdate()
        {
            if (--m_updating == 0 && m_changedWhileUpdating)
            {
                m_changedWhileUpdating = false;
                OnChanged();
            }
        }

        public void CopyTo(T[] array, int arrayIndex) { m_items.CopyTo(array, arrayIndex); }

        public IEnumerator<T> GetEnumerator() { return m_items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        protected virtual void OnChanged()
        {
            if (m_updating > 0)
            {
                m_changedWhileUpdating = true;
                return;
            }
            var handler = SelectionChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private bool SameAs(List<T> list)
        {
            if (list.Count != m_items.Count)
                return false;
            for (int i = 0; i < list.Count; i++)
                if (!EqualityComparer<T>.Default.Equals(list[i], m_items[i]))
                    return false;
            return true;
        }

        private List<T> m_items = new List<T>();
        private int m_updating;
        private bool m_changedWhileUpdating;
    }
}
