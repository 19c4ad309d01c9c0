/*
 * Lets the user pick one object from an embedded ObjectBrowser pane and exposes the picked
 * object's Uuid. The designer code gives that pane the dialog's own combo box, for filtering, and
 * its own progress bar. Open and Cancel close the dialog through their DialogResult values. A
 * double-click on the list closes it with OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Home.Object.Search;

namespace Home.Object
{
	public class ObjectBrowserDialog : Form
	{
		public ObjectBrowserDialog()
		{
			// Create the control
			InitializeComponent();

			// register with object browsers MouseDoubleClick event - to allow double-click handling
			ObjectBrowserPane.BrowserList.MouseDoubleClick +=new MouseEventHandler(objectBrowser1_DoubleClick);
		}

		/// <summary>
		/// Only a double-click that leaves the pane holding a Uuid closes the dialog; a
		/// double-click on empty space leaves it open.
		/// </summary>
		private void objectBrowser1_DoubleClick(object sender, EventArgs e)
		{
			// dont allow the dialog to go if nothing is selected
			if (SelectedObjectUuid != null)
			{
				// Ends a modal loop
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		/// <summary>
		/// Reads and writes the pane directly, so setting a Uuid before showing the dialog selects
		/// the matching list item if it is already loaded.
		/// </summary>
		public Uuid SelectedObjectUuid
		{
			get { return ObjectBrowserPane.SelectedObjectUuid; }
			set { ObjectBrowserPane.SelectedObjectUuid = value; }
		}

		private void ObjectBrowserDialog_Shown(object sender, System.EventArgs e)
		{
			// focus on the ObjectBrowserPane
			ObjectBrowserPane.Focus();
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox ComponentFilterComboBox;
		private System.Windows.Forms.Button AbortButton;
		private System.Windows.Forms.Button OpenButton;
		private ObjectBrowser ObjectBrowserPane;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ProgressBar progressBar;

		#region Windows Form Designer generated code
		
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.ComponentFilterComboBox = new System.Windows.Forms.ComboBox();
			this.AbortButton = new System.Windows.Forms.Button();
			this.OpenButton = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.ObjectBrowserPane = new Home.Object.ObjectBrowser();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(15, 478);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(32, 13);
			this.label1.TabIndex = 10;
			this.label1.Text = "Filter:";
			// 
			// ComponentFilterComboBox
			// 
			this.ComponentFilterComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.ComponentFilterComboBox.FormattingEnabled = true;
			this.ComponentFilterComboBox.Location = new System.Drawing.Point(53, 475);
			this.ComponentFilterComboBox.Name = "ComponentFilterComboBox";
			this.ComponentFilterComboBox.Size = new System.Drawing.Size(186, 21);
			this.ComponentFilterComboBox.TabIndex = 9;
			this.ComponentFilterComboBox.Text = "None";
			// 
			// AbortButton
			// 
			this.AbortButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.AbortButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.AbortButton.Location = new System.Drawing.Point(630, 473);
			this.AbortButton.Name = "AbortButton";
			this.AbortButton.Size = new System.Drawing.Size(75, 23);
			this.AbortButton.TabIndex = 8;
			this.AbortButton.Text = "Cancel";
			this.AbortButton.UseVisualStyleBackColor = true;
			// 
			// OpenButton
			// 
			this.OpenButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.OpenButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OpenButton.Location = new System.Drawing.Point(711, 473);
			this.OpenButton.Name = "OpenButton";
			this.OpenButton.Size = new System.Drawing.Size(75, 23);
			this.OpenButton.TabIndex = 7;
			this.OpenButton.Text = "Open";
			this.OpenButton.UseVisualStyleBackColor = true;
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(245, 478);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(108, 13);
			this.label2.TabIndex = 12;
			this.label2.Text = "Type to filter by name";
			// 
			// progressBar
			// 
			this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.progressBar.Location = new System.Drawing.Point(359, 473);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(140, 23);
			this.progressBar.TabIndex = 13;
			// 
			// objectBrowser1
			// 
			this.ObjectBrowserPane.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.ObjectBrowserPane.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ObjectBrowserPane.BrowserProgressBar = this.progressBar;
			this.ObjectBrowserPane.FilterComboBox = this.ComponentFilterComboBox;
			this.ObjectBrowserPane.Location = new System.Drawing.Point(16, 12);
			this.ObjectBrowserPane.Name = "objectBrowser1";
			this.ObjectBrowserPane.SelectedObjectUuid = null;
			this.ObjectBrowserPane.Size = new System.Drawing.Size(787, 455);
			this.ObjectBrowserPane.TabIndex = 11;
			// 
			// ObjectBrowserDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(815, 508);
			this.ControlBox = false;
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.ObjectBrowserPane);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.ComponentFilterComboBox);
			this.Controls.Add(this.AbortButton);
			this.Controls.Add(this.OpenButton);
			this.MinimumSize = new System.Drawing.Size(705, 269);
			this.Name = "ObjectBrowserDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Object Browser";
			this.Shown += new System.EventHandler(this.ObjectBrowserDialog_Shown);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
