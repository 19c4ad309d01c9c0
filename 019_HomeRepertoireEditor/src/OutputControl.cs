/*
 * Edits the two OutputItem lists of an Output, OnEntry and OnExit, each shown in its own ListView
 * whose rows carry the OutputItem in Tag. Adding creates an item and a row, then opens
 * OutputItemForm on that row. On OK the item is appended to the model, otherwise the row is
 * removed again. Editing hands the form a copy and, on OK, swaps the copy into the list at the
 * original's position. Deleting removes every selected row after a confirmation. Selection
 * handlers repaint row backgrounds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Home.Anim.Repertoire;

namespace Home.RepertoireEditor
{
	public class OutputControl : UserControl
	{
		#region Member Variables
		// Output instance contains both out stuff
		private Output m_output;
		#endregion

		#region UI Variables
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ColumnHeader OnEntryNameColumnHeader;
		private System.Windows.Forms.ListView OnEntryListView;
		private System.Windows.Forms.Label OnEntryLabel;
		private System.Windows.Forms.ListView OnExitListView;
		private System.Windows.Forms.ColumnHeader OnExitNameColumnHeader;
		private System.Windows.Forms.Label OnExitLabel;
		private System.Windows.Forms.Button addOnEntryButton;
		private System.Windows.Forms.Button deleteOnEntryButton;
		private System.Windows.Forms.Button onExitDeleteButton;
		private System.Windows.Forms.Button onExitAddButton;
		private Button editOnEntryButton;
		private Button editOnExitButton;
		private ToolTip toolTip1;
		#endregion

		#region Initialization
		/// <summary>
		/// The Output is stored before PopulateControl reads it.
		/// </summary>
		public OutputControl(Output o)
		{
			m_output = o;
			InitializeComponent();

			PopulateControl();
		}

		/// <summary>
		/// Each row shows the item's ToString. A null Output returns before the selection handlers
		/// are attached, so rows are only highlighted when an Output was supplied.
		/// </summary>
		public void PopulateControl()
		{
			if (m_output == null)
			{
				return;
			}

			if (m_output.OnEntry != null)
			{
				foreach (OutputItem item in m_output.OnEntry)
				{
					ListViewItem lvi = new ListViewItem(item.ToString());
					lvi.Tag = item;
					OnEntryListView.Items.Add(lvi);
				}
			}

			if (m_output.OnExit != null)
			{
				foreach (OutputItem item in m_output.OnExit)
				{
					ListViewItem lvi = new ListViewItem(item.ToString());
					lvi.Tag = item;
					OnExitListView.Items.Add(lvi);
				}
			}

			OnEntryListView.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(OnEntryListView_ItemSelectionChanged);
			OnExitListView.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(OnExitListView_ItemSelectionChanged);
		}
		#endregion


		#region UI callbacks
		// highlights selected item in listview
		private void OnExitListView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			if (e.IsSelected)
			{
				e.Item.BackColor = SystemColors.Highlight;
			}
			else
			{
				e.Item.BackColor = SystemColors.Window;
			}
		}

		// highlights selected item in listview
		private void OnEntryListView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			if (e.IsSelected)
			{
				e.Item.BackColor = SystemColors.Highlight;
			}
			else
			{
				e.Item.BackColor = SystemColors.Window;
			}
		}

		/// <summary>
		/// Handles multiple selection. Each selected row's OutputItem is removed from OnEntry and
		/// the row from the view.
		/// </summary>
		private void deleteOnEntryButton_Click(object sender, EventArgs e)
		{
			if (OnEntryListView.SelectedItems.Count == 0)
			{
				return;
			}

			DialogResult d = MessageBox.Show("Do you want to delete the selected items?", "Delete Items", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

			if (d == DialogResult.Yes)
			{
				foreach (ListViewItem item in OnEntryListView.SelectedItems)
				{
					m_output.OnEntry.Remove(item.Tag as OutputItem);
					OnEntryListView.Items.Remove(item);
				}
			}
		}

		private void onExitDeleteButton_Click(object sender, EventArgs e)
		{
			if (OnExitListView.SelectedItems.Count == 0)
			{
				return;
			}

			DialogResult dr = MessageBox.Show("Do you want to delete the selected items?", "Delete Items", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

			if (dr == DialogResult.Yes)
			{
				foreach (ListViewItem item in OnExitListView.SelectedItems)
				{
					m_output.OnExit.Remove(item.Tag as OutputItem);
					OnExitListView.Items.Remove(item);
				}
			}
		}

		/// <summary>
		/// The new row becomes the only selected row before the form opens on it. The item joins
		/// OnEntry only on OK; on cancel the row is dropped.
		/// </summary>
		private void addOnEntryButton_Click(object sender, EventArgs e)
		{
			OutputItem oi = new OutputItem();
			ListViewItem newLVI = new ListViewItem("new Item");
			newLVI.Tag = oi;
			OnEntryListView.Items.Add(newLVI);

			//deselect all selected
			foreach (ListViewItem item in OnEntryListView.SelectedItems)
			{
				item.Selected = false;
			}
			newLVI.Selected = true;

			OutputItemForm form = new OutputItemForm(newLVI);
			if (form.ShowDialog() == DialogResult.OK)
			{
				if (m_output == null)
				{
					m_output = new Output();
				}

				m_output.OnEntry.Add(oi);
			}
			else
			{
				OnEntryListView.Items.Remove(newLVI);
			}
		}

		/// <summary>
		/// Runs only with exactly one row selected. The form edits a copy placed in Tag. On OK the
		/// copy is inserted at the original's index and then the original is removed, which keeps
		/// the order. For example, editing B in [A,B,C] gives [A,B',B,C], then [A,B',C].
		/// </summary>
		private void editOnEntryButton_Click(object sender, EventArgs e)
		{
			if (OnEntryListView.SelectedItems.Count == 1)
			{
				ListViewItem lvi = OnEntryListView.SelectedItems[0];
				OutputItem oi = (lvi.Tag as OutputItem);
				//force saving of original Object since this is reference type
				OutputItem backupOI = new OutputItem(oi);
				lvi.Tag = backupOI;

				OutputItemForm form = new OutputItemForm(lvi);
				if (form.ShowDialog() == DialogResult.OK)
				{
					int index = m_output.OnEntry.IndexOf(oi);
					m_output.OnEntry.Insert(index, backupOI);
					m_output.OnEntry.Remove(oi);
				}
				else
				{
					//restore old OutputItem
					lvi.Tag = oi;
					lvi.Text = oi.ToString();
				}
			}
		}

		/// <summary>
		/// Same copy-and-swap editing as the OnEntry handler, applied to OnExit.
		/// </summary>
		private void editOnExitButton_Click(object sender, EventArgs e)
		{
			if (OnExitListView.SelectedItems.Count == 1)
			{
				ListViewItem lvi = OnExitListView.SelectedItems[0];
				OutputItem oi = (lvi.Tag as OutputItem);
				//force saving of original Object since this is reference type
				OutputItem backupOI = new OutputItem(oi);
				lvi.Tag = backupOI;

				OutputItemForm form = new OutputItemForm(lvi);
				if (form.ShowDialog() == DialogResult.OK)
				{
					int index = m_output.OnExit.IndexOf(oi);
					m_output.OnExit.Insert(index, backupOI);
					m_output.OnExit.Remove(oi);
				}
				else
				{
					//restore old OutputItem
					lvi.Tag = oi;
					lvi.Text = oi.ToString();
				}
			}
		}

		/// <summary>
		/// Mirrors the OnEntry add: the row is made the only selection, the item is appended to
		/// OnExit on OK, and the row is removed on cancel.
		/// </summary>
		private void onExitAddButton_Click(object sender, EventArgs e)
		{
			OutputItem oi = new OutputItem();
			ListViewItem newLVI = new ListViewItem("new Item");
			newLVI.Tag = oi;
			OnExitListView.Items.Add(newLVI);

			//deselect all selected
			foreach (ListViewItem item in OnExitListView.SelectedItems)
			{
				item.Selected = false;
			}
			newLVI.Selected = true;

			OutputItemForm form = new OutputItemForm(newLVI);
			if (form.ShowDialog() == DialogResult.OK)
			{
				if (m_output == null)
				{
					m_output = new Output();
				}

				m_output.OnExit.Add(oi);
			}
			else
			{
				OnExitListView.Items.Remove(newLVI);
			}
		}
		#endregion

		#region Designer Functions 

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// components owns the tooltip created in InitializeComponent.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.OnEntryNameColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.OnEntryListView = new System.Windows.Forms.ListView();
			this.OnEntryLabel = new System.Windows.Forms.Label();
			this.OnExitListView = new System.Windows.Forms.ListView();
			this.OnExitNameColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.OnExitLabel = new System.Windows.Forms.Label();
			this.addOnEntryButton = new System.Windows.Forms.Button();
			this.deleteOnEntryButton = new System.Windows.Forms.Button();
			this.onExitDeleteButton = new System.Windows.Forms.Button();
			this.onExitAddButton = new System.Windows.Forms.Button();
			this.editOnEntryButton = new System.Windows.Forms.Button();
			this.editOnExitButton = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// OnEntryNameColumnHeader
			// 
			this.OnEntryNameColumnHeader.Width = 410;
			// 
			// OnEntryListView
			// 
			this.OnEntryListView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			            | System.Windows.Forms.AnchorStyles.Right)));
			this.OnEntryListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			            this.OnEntryNameColumnHeader});
			this.OnEntryListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.OnEntryListView.Location = new System.Drawing.Point(15, 45);
			this.OnEntryListView.Name = "OnEntryListView";
			this.OnEntryListView.Size = new System.Drawing.Size(466, 126);
			this.OnEntryListView.TabIndex = 0;
			this.OnEntryListView.UseCompatibleStateImageBehavior = false;
			this.OnEntryListView.View = System.Windows.Forms.View.Details;
			// 
			// OnEntryLabel
			// 
			this.OnEntryLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point,
			        ((byte)(0)));
			this.OnEntryLabel.Location = new System.Drawing.Point(213, 9);
			this.OnEntryLabel.Name = "OnEntryLabel";
			this.OnEntryLabel.Size = new System.Drawing.Size(79, 20);
			this.OnEntryLabel.TabIndex = 29;
			this.OnEntryLabel.Text = "On Entry";
			// 
			// OnExitListView
			// 
			this.OnExitListView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			            | System.Windows.Forms.AnchorStyles.Right)));
			this.OnExitListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			            this.OnExitNameColumnHeader});
			this.OnExitListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.OnExitListView.Location = new System.Drawing.Point(15, 300);
			this.OnExitListView.Name = "OnExitListView";
			this.OnExitListView.Size = new System.Drawing.Size(466, 125);
			this.OnExitListView.TabIndex = 4;
			this.OnExitListView.UseCompatibleStateImageBehavior = false;
			this.OnExitListView.View = System.Windows.Forms.View.Details;
			// 
			// OnExitNameColumnHeader
			// 
			this.OnExitNameColumnHeader.Width = 410;
			// 
			// OnExitLabel
			// 
			this.OnExitLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point,
			        ((byte)(0)));
			this.OnExitLabel.Location = new System.Drawing.Point(213, 263);
			this.OnExitLabel.Name = "OnExitLabel";
			this.OnExitLabel.Size = new System.Drawing.Size(79, 20);
			this.OnExitLabel.TabIndex = 31;
			this.OnExitLabel.Text = "On Exit";
			// 
			// addOnEntryButton
			// 
			this.addOnEntryButton.Location = new System.Drawing.Point(15, 178);
			this.addOnEntryButton.Name = "addOnEntryButton";
			this.addOnEntryButton.Size = new System.Drawing.Size(75, 23);
			this.addOnEntryButton.TabIndex = 1;
			this.addOnEntryButton.Text = "Add";
			this.toolTip1.SetToolTip(this.addOnEntryButton, "Add an Output Item to be executed on entering the Action/Behaviour/State");
			this.addOnEntryButton.UseVisualStyleBackColor = true;
			this.addOnEntryButton.Click += new System.EventHandler(this.addOnEntryButton_Click);
			// 
			// deleteOnEntryButton
			// 
			this.deleteOnEntryButton.Location = new System.Drawing.Point(177, 177);
			this.deleteOnEntryButton.Name = "deleteOnEntryButton";
			this.deleteOnEntryButton.Size = new System.Drawing.Size(75, 23);
			this.deleteOnEntryButton.TabIndex = 3;
			this.deleteOnEntryButton.Text = "Delete";
			this.toolTip1.SetToolTip(this.deleteOnEntryButton, "Delete the selected Output Item(s)");
			this.deleteOnEntryButton.UseVisualStyleBackColor = true;
			this.deleteOnEntryButton.Click += new System.EventHandler(this.deleteOnEntryButton_Click);
			// 
			// onExitDeleteButton
			// 
			this.onExitDeleteButton.Location = new System.Drawing.Point(177, 431);
			this.onExitDeleteButton.Name = "onExitDeleteButton";
			this.onExitDeleteButton.Size = new System.Drawing.Size(75, 23);
			this.onExitDeleteButton.TabIndex = 7;
			this.onExitDeleteButton.Text = "Delete";
			this.toolTip1.SetToolTip(this.onExitDeleteButton, "Delete the selected Output Item(s)");
			this.onExitDeleteButton.UseVisualStyleBackColor = true;
			this.onExitDeleteButton.Click += new System.EventHandler(this.onExitDeleteButton_Click);
			// 
			// onExitAddButton
			// 
			this.onExitAddButton.Location = new System.Drawing.Point(15, 431);
			this.onExitAddButton.Name = "onExitAddButton";
			this.onExitAddButton.Size = new System.Drawing.Size(75, 23);
			this.onExitAddButton.TabIndex = 5;
			this.onExitAddButton.Text = "Add";
			this.toolTip1.SetToolTip(this.onExitAddButton, "Add an Output Item to be executed on exiting the Action/Behaviour/State");
			this.onExitAddButton.UseVisualStyleBackColor = true;
			this.onExitAddButton.Click += new System.EventHandler(this.onExitAddButton_Click);
			// 
			// editOnEntryButton
			// 
			this.editOnEntryButton.Location = new System.Drawing.Point(96, 178);
			this.editOnEntryButton.Name = "editOnEntryButton";
			this.editOnEntryButton.Size = new System.Drawing.Size(75, 23);
			this.editOnEntryButton.TabIndex = 2;
			this.editOnEntryButton.Text = "Edit";
			this.toolTip1.SetToolTip(this.editOnEntryButton, "Edit the selected Output Item");
			this.editOnEntryButton.UseVisualStyleBackColor = true;
			this.editOnEntryButton.Click += new System.EventHandler(this.editOnEntryButton_Click);
			// 
			// editOnExitButton
			// 
			this.editOnExitButton.Location = new System.Drawing.Point(96, 431);
			this.editOnExitButton.Name = "editOnExitButton";
			this.editOnExitButton.Size = new System.Drawing.Size(75, 23);
			this.editOnExitButton.TabIndex = 6;
			this.editOnExitButton.Text = "Edit";
			this.toolTip1.SetToolTip(this.editOnExitButton, "Edit the selected Output Item");
			this.editOnExitButton.UseVisualStyleBackColor = true;
			this.editOnExitButton.Click += new System.EventHandler(this.editOnExitButton_Click);
			// 
			// OutputControl
			// 
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.editOnExitButton);
			this.Controls.Add(this.editOnEntryButton);
			this.Controls.Add(this.onExitDeleteButton);
			this.Controls.Add(this.onExitAddButton);
			this.Controls.Add(this.deleteOnEntryButton);
			this.Controls.Add(this.addOnEntryButton);
			this.Controls.Add(this.OnExitListView);
			this.Controls.Add(this.OnExitLabel);
			this.Controls.Add(this.OnEntryListView);
			this.Controls.Add(this.OnEntryLabel);
			this.Name = "OutputControl";
			this.Size = new System.Drawing.Size(495, 500);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
