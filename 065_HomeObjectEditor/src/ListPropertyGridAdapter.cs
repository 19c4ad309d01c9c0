/*
 * Presents each element of a list as a property of its own, so a PropertyGrid can show and edit
 * the list. GetProperties builds one ItemDescriptor for each index on every call. Each descriptor
 * reads and writes the shared list at that index, so edits land in the list directly. Row labels
 * are taken from the items as they are when GetProperties runs.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace Home.ObjectEditor
{
    /// <summary>
    /// Shows a list's items in the property grid, one row an item. An item that is a bag is
    /// named by its nameKey entry and shown read only; other items are edited in place.
    /// </summary>
    public class ListPropertyGridAdapter : CustomTypeDescriptor
    {
        private readonly string m_nameKey;
        private readonly IList m_list;

        public ListPropertyGridAdapter(string nameKey, IList list)
        {
            m_nameKey = nameKey;
            m_list = list;
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            PropertyDescriptor[] items = new PropertyDescriptor[m_list.Count];
            for (int i = 0; i < m_list.Count; i++)
            {
                IDictionary bag = m_list[i] as IDictionary;
                // Example: with nameKey "name", a dictionary at index 2 whose "name" is "Door" is
                // labelled "[2] Door"; a plain string at index 3 is labelled "[3]".
                string name = bag != null && bag.Contains(m_nameKey) ? string.Format("[{0}] {1}", i, bag[m_nameKey]) : string.Format("[{0}]", i);
                items[i] = new ItemDescriptor(m_list, i, name);
            }
            return new PropertyDescriptorCollection(items);
        }

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return GetProperties();
        }

        /// <summary>
        /// Every descriptor's component is this adapter; ItemDescriptor ignores the component
        /// argument and goes to the list it holds.
        /// </summary>
        public override object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        private class ItemDescriptor : PropertyDescriptor
        {
            private readonly IList m_list;
            private readonly int m_index;

            public ItemDescriptor(IList list, int index, string name) : base(name, null)
            {
                m_list = list;
                m_index = index;
            }

            public override Type ComponentType { get { return typeof(ListPropertyGridAdapter); } }
            /// <summary>
            /// A null item is typed as string, so the grid still has an editor for it.
            /// </summary>
            public override Type PropertyType { get { return m_list[m_index] == null ? typeof(string) : m_list[m_index].GetType(); } }
            /// <summary>
            /// Nested dictionaries and lists are shown but cannot be replaced from their row.
            /// </summary>
            public override bool IsReadOnly { get { return m_list[m_index] is IDictionary || m_list[m_index] is IList; } }
            public override object GetValue(object component) { return m_list[m_index]; }
            /// <summary>
            /// Writes straight into the list at the index fixed when this descriptor was made.
            /// </summary>
            public override void SetValue(object component, object value) { m_list[m_index] = value; }
            /// <summary>
            /// There is no default value to reset to, and nothing is marked for serialization.
            /// </summary>
            public override bool CanResetValue(object component) { return false; }
            public override void ResetValue(object component) { }
            public override bool ShouldSerializeValue(object component) { return false; }
        }
    }
}
