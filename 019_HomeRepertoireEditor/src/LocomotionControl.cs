/*
 * Shows a State's Locomotions in a four-column list view. Each row's Tag holds its Locomotion, so
 * edits and removals reach the object in the state. Add appends the dialog's new locomotion to
 * both the state and the view. Edit works on a copy and writes fields back only on OK. Remove
 * refuses to empty the list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Home.Anim.Repertoire;
using Home.Plugin;

namespace Home.RepertoireEditor
{
	public partial class LocomotionControl : UserControl
	{
		State m_state;

		public LocomotionControl(State s)
		{
			InitializeComponent();

			m_state = s;

			PopulateControl();

		}

		private void PopulateControl()
		{
			foreach (Locomotion l in m_state.Locomotions)
			{
				List<string> items = new List<string>();
				items.Add(l.Resource);
				items.Add(l.AnimationType.ToString());
				items.Add(l.Speed.ToString());
				items.Add(l.Threshold.ToString());

				// The column order Resource, Type, Speed, Threshold matches the headers;
				// editButton_Click updates SubItems by these indices.
				ListViewItem newitem = new ListViewItem(items.ToArray());
				newitem.Tag = l;
				this.LocomotionsListView.Items.Add(newitem);
			}
		}

		private void addButton_Click(object sender, EventArgs e)
		{
			LocomotionForm dlg = new LocomotionForm();
			
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				this.m_state.Locomotions.Add(dlg.Locomotion);

				List<string> items = new List<string>();
				items.Add(dlg.Locomotion.Resource);
				items.Add(dlg.Locomotion.AnimationType.ToString());
				items.Add(dlg.Locomotion.Speed.ToString());
				items.Add(dlg.Locomotion.Threshold.ToString());

				ListViewItem newitem = new ListViewItem(items.ToArray());
				newitem.Tag = dlg.Locomotion;
				this.LocomotionsListView.Items.Add(newitem);
			}
		}

		private void editButton_Click(object sender, EventArgs e)
		{
			// Runs only with exactly one row selected; otherwise the click does nothing.
			if (this.LocomotionsListView.SelectedItems.Count == 1)
			{
				ListViewItem lvi = this.LocomotionsListView.SelectedItems[0];
				Locomotion l = lvi.Tag as Locomotion;
				// The dialog edits a copy, so cancelling leaves the original and its row
				// untouched.
				Locomotion l2 = new Locomotion(l);

				LocomotionForm dlg = new LocomotionForm(l2);

				if (dlg.ShowDialog() == DialogResult.OK)
				{
					l.AnimationType = l2.AnimationType;
					l.Resource = l2.Resource;
					l.Speed = l2.Speed;
					l.Threshold = l2.Threshold;

					lvi.SubItems[0].Text = l.Resource;
					lvi.SubItems[1].Text = l.AnimationType.ToString();
					lvi.SubItems[2].Text = l.Speed.ToString();
					lvi.SubItems[3].Text = l.Threshold.ToString();

					// Tooltips are set only here, so rows built by PopulateControl or
					// addButton_Click have none until edited.
					lvi.ToolTipText = RepertoireManager.Instance.GetResourceFile(l.Resource);
				}
			}
		}

		private void removeButton_Click(object sender, EventArgs e)
		{
			if (this.LocomotionsListView.SelectedItems.Count == 0)
			{
				return;
			}
			// Selecting every row is refused: with 3 rows, selecting 3 shows the message, while
			// selecting 2 goes on to the confirmation.
			if (this.LocomotionsListView.SelectedItems.Count >= this.LocomotionsListView.Items.Count)
			{
				MessageBox.Show("You need at least 1 item in this list.");
				return;
			}

			if (System.Windows.Forms.MessageBox.Show("Do you want to delete the selected items?", "Delete Items", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
			{
				foreach (ListViewItem lvi in this.LocomotionsListView.SelectedItems)
				{
					this.m_state.Locomotions.Remove(lvi.Tag as Locomotion);
					this.LocomotionsListView.Items.Remove(lvi);
				}
			}
		}

		private void editButton_FontChanged(object sender, EventArgs e)
		{

		}


	}
}
