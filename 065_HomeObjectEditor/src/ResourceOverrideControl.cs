/*
 * A list view of one local resource's overrides, each row tagged with its ResourceOverride, with
 * Up and Down buttons below it. Editing and moving go through Run, which performs an
 * ObjectEditorCommand and queues it for undo only when it succeeds. The rows are a snapshot,
 * rebuilt by RefreshOverrides when Resource is set, after a move, and on Refresh. A change made
 * elsewhere shows only after one of these.
 */
using System;
using System.Windows.Forms;
using Home.Object;
using Home.ObjectEditor.Commands;

namespace Home.ObjectEditor
{
    /// <summary>
    /// The overrides of the selected local resource, in the order they are tried. A double click
    /// edits one; Up and Down move the selected one (both go on the undo queue).
    /// </summary>
    public class ResourceOverrideControl : UserControl
    {
        /// <summary>
        /// Single selection, because editing and moving act on the first selected row;
        /// HideSelection off keeps the row highlighted while a button has focus.
        /// </summary>
        private readonly ListView m_list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false };
        private ObjectLocalResource m_resource;

        public ResourceOverrideControl()
        {
            Name = "ResourceOverrides";
            Text = ApplicationLocalisation.Instance.GetPhrase("ResourceOverrides");
            m_list.Columns.Add(ApplicationLocalisation.Instance.GetPhrase("Locale"), 60);
            m_list.Columns.Add(ApplicationLocalisation.Instance.GetPhrase("File"), 160);
            m_list.Columns.Add(ApplicationLocalisation.Instance.GetPhrase("MinAge"), 50);
            m_list.Columns.Add(ApplicationLocalisation.Instance.GetPhrase("ParentalControlLevel"), 50);
            m_list.DoubleClick += (s, e) => EditSelected();
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 30 };
            Button up = new Button { Text = ApplicationLocalisation.Instance.GetPhrase("Up") };
            Button down = new Button { Text = ApplicationLocalisation.Instance.GetPhrase("Down") };
            up.Click += (s, e) => Move(-1);
            down.Click += (s, e) => Move(1);
            buttons.Controls.Add(up);
            buttons.Controls.Add(down);
            Controls.Add(m_list);
            Controls.Add(buttons);
        }

        public ListView OverrideListView
        {
            get { return m_list; }
        }

        /// <summary>The resource shown; null empties the list.</summary>
        public ObjectLocalResource Resource
        {
            get { return m_resource; }
            // Setting the resource rebuilds the rows at once.
            set { m_resource = value; RefreshOverrides(); }
        }

        public void RefreshOverrides()
        {
            m_list.Items.Clear();
            if (m_resource == null)
            {
                return;
            }
            foreach (ResourceOverride o in m_resource.Overrides)
            {
                ListViewItem item = new ListViewItem(new[] { o.Locale, o.Filename, o.MinAge.ToString(), o.ParentalControlLevel.ToString() });
                // The tag lets EditSelected hand the override object itself to the command, not
                // its text.
                item.Tag = o;
                m_list.Items.Add(item);
            }
        }

        /// <summary>
        /// Overridden so that a general Refresh also rereads the overrides before repainting.
        /// </summary>
        public override void Refresh()
        {
            RefreshOverrides();
            base.Refresh();
        }

        private void EditSelected()
        {
            // With no resource the list is empty, so this check also covers a null resource.
            if (m_list.SelectedItems.Count == 0)
            {
                return;
            }
            // Unlike Move, this does not rebuild the rows.
            Run(new EditResourceOverride(m_resource, (ResourceOverride)m_list.SelectedItems[0].Tag));
        }

        private void Move(int step)
        {
            if (m_resource == null || m_list.SelectedIndices.Count == 0)
            {
                return;
            }
            // Example: Up on the row at index 2 asks the command to move it to index 1.
            int index = m_list.SelectedIndices[0];
            Run(new ReorderResourceOverride(m_resource, index, index + step));
            // Rebuilt from the resource so the list shows the order the command left, whether or
            // not the command succeeded.
            RefreshOverrides();
            // Reselects the moved row at its new index, so repeated clicks keep moving it. A
            // target outside the list leaves nothing selected, since the rebuild cleared the
            // selection.
            if (index + step >= 0 && index + step < m_list.Items.Count)
            {
                m_list.Items[index + step].Selected = true;
            }
        }

        private void Run(ObjectEditorCommand command)
        {
            // Success is read only after Do; a failed command is dropped rather than queued for
            // undo.
            command.Do();
            if (command.Success)
            {
                ObjectEditorApplication.Editor.Context.CommandQueue.Add(command);
            }
        }
    }
}
