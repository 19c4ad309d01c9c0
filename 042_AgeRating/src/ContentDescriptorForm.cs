/*
 * Dialog that lists a rating system's content descriptors as checkboxes and edits a
 * caller-supplied list of checked indices. OK rewrites that list from the checked items, while
 * Cancel leaves it as it was.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AgeRating
{
	public class ContentDescriptorForm : Form
	{
		public ContentDescriptorForm(string ratingSystem, List<int> descriptors)
		{
			InitializeComponent();
			// The caller's list is kept by reference, so OK updates it directly.
			m_checked = descriptors;
			m_system = ratingSystem;
			PopulateList();
		}

		void PopulateList()
		{
			m_descriptorsCheckedListBox.Items.Clear();

			List<string> Descriptors = AgeRatingResources.GetDescriptorsForSystem(m_system);

			// With no descriptors for the system, the checkbox list stays empty.
			if (Descriptors == null)
			{
				return;
			}

			for (int index = 0; index < Descriptors.Count; index++)
			{
				string D = Descriptors[index];
				// Descriptors are identified by their position in the system's list, so stored
				// indices stay meaningful only while that list keeps its order.
				bool CheckState = m_checked.Contains(index);
				m_descriptorsCheckedListBox.Items.Add(D, CheckState);
			}
		}

		List<int> m_checked;
		string m_system;

		private void m_okButton_Click(object sender, EventArgs e)
		{
			// The list is cleared and refilled, so it ends up holding exactly the checked
			// positions.
			m_checked.Clear();
			foreach (int index in m_descriptorsCheckedListBox.CheckedIndices)
			{
				m_checked.Add(index);
			}
			DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		private void m_descriptorsCheckedListBox_ItemCheck(object sender, ItemCheckEventArgs e)
		{

		}

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.CheckedListBox m_descriptorsCheckedListBox;
		private System.Windows.Forms.Button m_okButton;
		private System.Windows.Forms.Button m_cancelButton;
		private System.Windows.Forms.Panel panel1;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.m_descriptorsCheckedListBox = new System.Windows.Forms.CheckedListBox();
			this.m_okButton = new System.Windows.Forms.Button();
			this.m_cancelButton = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_descriptorsCheckedListBox
			// 
			this.m_descriptorsCheckedListBox.CheckOnClick = true;
			this.m_descriptorsCheckedListBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_descriptorsCheckedListBox.FormattingEnabled = true;
			this.m_descriptorsCheckedListBox.IntegralHeight = false;
			this.m_descriptorsCheckedListBox.Location = new System.Drawing.Point(0, 0);
			this.m_descriptorsCheckedListBox.Name = "m_descriptorsCheckedListBox";
			this.m_descriptorsCheckedListBox.ScrollAlwaysVisible = true;
			this.m_descriptorsCheckedListBox.Size = new System.Drawing.Size(217, 361);
			this.m_descriptorsCheckedListBox.TabIndex = 0;
			this.m_descriptorsCheckedListBox.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.m_descriptorsCheckedListBox_ItemCheck);
			// 
			// m_okButton
			// 
			this.m_okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.m_okButton.Location = new System.Drawing.Point(12, 9);
			this.m_okButton.Name = "m_okButton";
			this.m_okButton.Size = new System.Drawing.Size(95, 23);
			this.m_okButton.TabIndex = 1;
			this.m_okButton.Text = "OK";
			this.m_okButton.UseVisualStyleBackColor = true;
			this.m_okButton.Click += new System.EventHandler(this.m_okButton_Click);
			// 
			// m_cancelButton
			// 
			this.m_cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_cancelButton.Location = new System.Drawing.Point(113, 9);
			this.m_cancelButton.Name = "m_cancelButton";
			this.m_cancelButton.Size = new System.Drawing.Size(92, 23);
			this.m_cancelButton.TabIndex = 2;
			this.m_cancelButton.Text = "Cancel";
			this.m_cancelButton.UseVisualStyleBackColor = true;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.m_okButton);
			this.panel1.Controls.Add(this.m_cancelButton);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 361);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(217, 44);
			this.panel1.TabIndex = 3;
			// 
			// ContentDescriptorForm
			// 
			this.AcceptButton = this.m_okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.m_cancelButton;
			this.ClientSize = new System.Drawing.Size(217, 405);
			this.ControlBox = false;
			this.Controls.Add(this.m_descriptorsCheckedListBox);
			this.Controls.Add(this.panel1);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MaximumSize = new System.Drawing.Size(300, 800);
			this.MinimumSize = new System.Drawing.Size(225, 200);
			this.Name = "ContentDescriptorForm";
			this.ShowInTaskbar = false;
			this.Text = "ContentDescriptorForm";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
