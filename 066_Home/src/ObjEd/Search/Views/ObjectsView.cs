/*
 * Shows a search's results as a details list with one row per object. Each row is keyed by its
 * UUID string and tagged with its ObjectInfo. Callers set ObjectViewList and then call Initialise
 * to rebuild the rows. Later edits such as RemoveItem, UpdateItemsFromSave and selection by UUID
 * find rows by that key. The view keeps the last selected UUID apart from the list's selection and
 * raises its own events for selection changes and double clicks.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Home.Object.Search.Views
{
    /// <summary>
    /// The list of objects found by a search, one row per object (name, uuid).
    /// </summary>
    public class ObjectsView : UserControl
    {
        private readonly ListView m_list = new ListView();
        private List<ObjectInfo> m_objectViewList = new List<ObjectInfo>();
        /// <summary>
        /// Kept apart from the list's selection: it keeps its value when the selection empties, and
        /// through the setter it can name an object that is not listed.
        /// </summary>
        private Uuid m_lastSelected;

        public event EventHandler ObjectSelectionChanged;
        public event EventHandler ObjectDoubleClicked;

        public ObjectsView()
        {
            m_list.Dock = DockStyle.Fill;
            m_list.View = View.Details;
            m_list.FullRowSelect = true;
            m_list.HideSelection = false;
            m_list.Columns.Add("Name", 150);
            m_list.Columns.Add("Uuid", 250);
            m_list.SelectedIndexChanged += delegate
            {
                if (m_list.SelectedItems.Count > 0)
                    m_lastSelected = ((ObjectInfo)m_list.SelectedItems[m_list.SelectedItems.Count - 1].Tag).Uuid;
                if (ObjectSelectionChanged != null) ObjectSelectionChanged(this, EventArgs.Empty);
            };
            m_list.DoubleClick += delegate { if (ObjectDoubleClicked != null) ObjectDoubleClicked(this, EventArgs.Empty); };
            Controls.Add(m_list);
        }

        public ListView BrowserList
        {
            get { return m_list; }
        }

        public List<ObjectInfo> ObjectViewList
        {
            get { return m_objectViewList; }
            // Null becomes an empty list, so Initialise can always iterate it.
            set { m_objectViewList = value ?? new List<ObjectInfo>(); }
        }

        public void ClearList()
        {
            // Removes only the rows; ObjectViewList is kept, so Initialise can restore them.
            m_list.Items.Clear();
        }

        /// <summary>
        /// Fills the list from ObjectViewList.
        /// </summary>
        public void Initialise()
        {
            m_list.BeginUpdate();
            m_list.Items.Clear();
            foreach (ObjectInfo info in m_objectViewList)
            {
                m_list.Items.Add(CreateItem(info));
            }
            m_list.EndUpdate();
        }

        private static ListViewItem CreateItem(ObjectInfo info)
        {
            ListViewItem item = new ListViewItem(new string[] { info.Name, info.Uuid.ToString() });
            // The UUID string is the item key that RemoveByKey and Items.Find match on.
            item.Name = info.Uuid.ToString();
            item.Tag = info;
            return item;
        }

        public void RemoveItem(string uuid)
        {
            m_list.Items.RemoveByKey(uuid);
        }

        /// <summary>
        /// Replaces the rows of the given objects with their saved state.
        /// </summary>
        public void UpdateItemsFromSave(ObjectInfo[] infos)
        {
            foreach (ObjectInfo info in infos)
            {
                ListViewItem[] found = m_list.Items.Find(info.Uuid.ToString(), false);
                foreach (ListViewItem item in found)
                {
                    // Only the first column and the tag are refreshed; objects that have no row
                    // are not added.
                    item.Text = info.Name;
                    item.Tag = info;
                }
            }
        }

        /// <summary>
        /// The object last selected, in the list or by the caller, whether or not it is listed.
        /// </summary>
        public Uuid LastSelectedObjectUuid
        {
            get { return m_lastSelected; }
            set
            {
                // Null clears the selection. The field is set after the selection so that it holds
                // the given UUID even when no listed row matches.
                SelectedObjectUuids = value == null ? null : new List<Uuid> { value };
                m_lastSelected = value;
            }
        }

        public List<Uuid> SelectedObjectUuids
        {
            get
            {
                List<Uuid> uuids = new List<Uuid>();
                foreach (ListViewItem item in m_list.SelectedItems)
                {
                    uuids.Add(((ObjectInfo)item.Tag).Uuid);
                }
                return uuids;
            }
            set
            {
                // Clearing first makes the setter replace the selection rather than add to it;
                // UUIDs that have no row are ignored.
                m_list.SelectedItems.Clear();
                if (value == null)
                    return;
                foreach (Uuid uuid in value)
                {
                    foreach (ListViewItem item in m_list.Items.Find(uuid.ToString(), false))
                    {
                        item.Selected = true;
                        item.EnsureVisible();
                    }
                }
            }
        }
    }
}
