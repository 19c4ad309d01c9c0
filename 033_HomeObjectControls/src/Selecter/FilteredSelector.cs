/*
 * Shows the results of an object-service search in a list and lets the user narrow them live. The
 * constructor loads the candidate objects once and builds a checkbox and combo box for each
 * visible filter. Each change to those controls writes into the filter and calls Fill, which
 * rebuilds the list from Matching. The chosen rows' objects come back through Selected, and
 * GetObjectsFromUser wraps the whole modal round trip.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Home.Object.Database;
using Home.Object.Search;

namespace Home.Object.Controls.Selecter
{
    /// <summary>
    /// A dialog that lets the user pick objects: the object service's search (searchFilters) gives
    /// the candidates, the field filters narrow them; each visible filter is a row the user can
    /// switch on or off and change.
    /// </summary>
    public class FilteredSelector : Form
    {
        private readonly List<IObjectDef> m_candidates = new List<IObjectDef>();
        private readonly List<SearchFilterBase> m_filters;
        private readonly ListView m_list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };

        public FilteredSelector(List<SearchFilter> searchFilters, List<SearchFilterBase> filters, bool multiSelect)
        {
            m_filters = filters;
            Text = "Select Objects";
            ClientSize = new Size(520, 420);
            StartPosition = FormStartPosition.CenterParent;

            SearchQuery query = new SearchQuery();
            query.Filters.AddRange(searchFilters);
            foreach (ObjectInfo info in ObjectManager.ObjectService.Find(query))
            {
                IObjectDef objectDef = ObjectManager.Instance.GetObject(info.Uuid);
                // Search results whose object can't be loaded are left out of the candidates.
                if (objectDef != null)
                    m_candidates.Add(objectDef);
            }

            m_list.MultiSelect = multiSelect;
            m_list.Columns.Add("Name", 200);
            m_list.Columns.Add("Uuid", 290);
            // Double-clicking with a selection closes the modal dialog as if OK were pressed.
            m_list.DoubleClick += delegate { if (m_list.SelectedItems.Count > 0) DialogResult = DialogResult.OK; };

            TableLayoutPanel rows = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 2, Padding = new Padding(5) };
            foreach (SearchFilterBase filter in filters.Where(f => f.Visible))
            {
                // Each handler captures its own copy of the loop variable so that it changes its
                // own filter; the edits go into the caller's filter objects and stay there after
                // the dialog closes.
                SearchFilterBase current = filter;
                CheckBox enabled = new CheckBox { Text = filter.Label, Checked = filter.Enabled, AutoSize = true };
                ComboBox value = new ComboBox { Text = filter.Value, Width = 380 };
                value.Items.AddRange(filter.Choices.ToArray());
                enabled.CheckedChanged += delegate { current.Enabled = enabled.Checked; Fill(); };
                // The handlers are attached after the initial Checked and Text values are set, so
                // building the rows triggers no Fill; the last line of the constructor does the
                // first one.
                value.TextChanged += delegate { current.Value = value.Text; Fill(); };
                rows.Controls.Add(enabled);
                rows.Controls.Add(value);
            }

            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;

            // The Fill-docked list is added first so that docking, which lays out from the last
            // control back, places the buttons and filter rows before the list takes the remaining
            // space.
            Controls.Add(m_list);
            Controls.Add(rows);
            Controls.Add(buttons);
            Fill();
        }

        /// <summary>The candidates that every enabled filter allows.</summary>
        public List<IObjectDef> Matching
        {
            // Hidden filters still apply when enabled; with no filters every candidate matches,
            // and a disabled filter passes everything.
            get { return m_candidates.Where(o => m_filters.All(f => !f.Enabled || f.Allow(o))).ToList(); }
        }

        private void Fill()
        {
            m_list.BeginUpdate();
            m_list.Items.Clear();
            foreach (IObjectDef objectDef in Matching)
            {
                ListViewItem item = new ListViewItem(new[] { SafeObjectAccess.SafeGetLocalisedNameString(objectDef, ""), objectDef.Uuid.ToString() });
                item.Tag = objectDef;
                m_list.Items.Add(item);
            }
            m_list.EndUpdate();
        }

        public List<IObjectDef> Selected
        {
            get { return m_list.SelectedItems.Cast<ListViewItem>().Select(item => (IObjectDef)item.Tag).ToList(); }
        }

        /// <summary>The objects the user picked; none when the dialog is cancelled.</summary>
        public static List<IObjectDef> GetObjectsFromUser(List<SearchFilter> searchFilters, List<SearchFilterBase> filters, bool multiSelect)
        {
            using (FilteredSelector selector = new FilteredSelector(searchFilters, filters, multiSelect))
            {
                // Selected is read before the form is disposed; a cancelled dialog yields an empty
                // list, not null.
                return selector.ShowDialog() == DialogResult.OK ? selector.Selected : new List<IObjectDef>();
            }
        }
    }
}
