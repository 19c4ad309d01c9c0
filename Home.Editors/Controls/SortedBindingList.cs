/*
 * Sorts by copying the items out, sorting the copy, refilling the list, and raising a single Reset
 * so a bound grid redraws once. The three fields hold what the sort properties report back to the
 * grid after ApplySortCore has run.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Home.Editors
{
    /// <summary>A binding list that a grid can sort by clicking a column (by the column's property).</summary>
    public class SortedBindingList<T> : BindingList<T>
    {
        private bool m_sorted;
        private PropertyDescriptor m_sortProperty;
        private ListSortDirection m_sortDirection;

        protected override bool SupportsSortingCore { get { return true; } }
        protected override bool IsSortedCore { get { return m_sorted; } }
        protected override PropertyDescriptor SortPropertyCore { get { return m_sortProperty; } }
        protected override ListSortDirection SortDirectionCore { get { return m_sortDirection; } }

        protected override void ApplySortCore(PropertyDescriptor property, ListSortDirection direction)
        {
            List<T> items = new List<T>(Items);
            Comparer<object> comparer = Comparer<object>.Default;
            items.Sort(delegate(T a, T b)
            {
                // Values that are not IComparable, null included, are replaced by an empty string
                // before comparing. Descending order negates the comparer's result.
                int result = comparer.Compare(property.GetValue(a) as System.IComparable ?? (object)"", property.GetValue(b) as System.IComparable ?? (object)"");
                return (direction == ListSortDirection.Ascending) ? result : -result;
            });
            // Items is the list underneath the binding list, so clearing and refilling it raises
            // no per-item change events. The single Reset below tells binders that everything
            // changed.
            Items.Clear();
            foreach (T item in items)
                Items.Add(item);
            m_sorted = true;
            m_sortProperty = property;
            m_sortDirection = direction;
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        /// <summary>
        /// Only the flag is cleared. The items keep their last sorted order, and the sort property
        /// and direction keep their last values.
        /// </summary>
        protected override void RemoveSortCore()
        {
            m_sorted = false;
        }
    }
}
