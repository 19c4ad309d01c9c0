namespace Home.ObjectEditor
{
	partial class AddComponentForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.AddComponentListBox = new System.Windows.Forms.ListBox();
			this.AbortButton = new System.Windows.Forms.Button();
			this.AddButton = new System.Windows.Forms.Button();
			this.DescriptionTextBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// AddComponentListBox
			// 
			this.AddComponentListBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.AddComponentListBox.FormattingEnabled = true;
			this.AddComponentListBox.Location = new System.Drawing.Point( 13, 13 );
			this.AddComponentListBox.Name = "AddComponentListBox";
			this.AddComponentListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.AddComponentListBox.Size = new System.Drawing.Size( 213, 199 );
			this.AddComponentListBox.Sorted = true;
			this.AddComponentListBox.TabIndex = 0;
			this.AddComponentListBox.SelectedIndexChanged += new System.EventHandler( this.AddComponentListBox_SelectedIndexChanged );
			// 
			// AbortButton
			// 
			this.AbortButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.AbortButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.AbortButton.Location = new System.Drawing.Point( 70, 279 );
			this.AbortButton.Name = "AbortButton";
			this.AbortButton.Size = new System.Drawing.Size( 75, 23 );
			this.AbortButton.TabIndex = 1;
			this.AbortButton.Text = "Cancel";
			this.AbortButton.UseVisualStyleBackColor = true;
			// 
			// AddButton
			// 
			this.AddButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.AddButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.AddButton.Location = new System.Drawing.Point( 151, 279 );
			this.AddButton.Name = "AddButton";
			this.AddButton.Size = new System.Drawing.Size( 75, 23 );
			this.AddButton.TabIndex = 2;
			this.AddButton.Text = "Add";
			this.AddButton.UseVisualStyleBackColor = true;
            this.AddButton.Click += new System.EventHandler(this.AddButton_Click);
			// 
			// DescriptionTextBox
			// 
			this.DescriptionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.DescriptionTextBox.BackColor = System.Drawing.SystemColors.Control;
			this.DescriptionTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.DescriptionTextBox.Location = new System.Drawing.Point( 13, 224 );
			this.DescriptionTextBox.Multiline = true;
			this.DescriptionTextBox.Name = "DescriptionTextBox";
			this.DescriptionTextBox.Size = new System.Drawing.Size( 213, 49 );
			this.DescriptionTextBox.TabIndex = 3;
			// 
			// AddComponentForm
			// 
			this.AcceptButton = this.AddButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.AbortButton;
			this.ClientSize = new System.Drawing.Size( 238, 314 );
			this.ControlBox = false;
			this.Controls.Add( this.DescriptionTextBox );
			this.Controls.Add( this.AddButton );
			this.Controls.Add( this.AbortButton );
			this.Controls.Add( this.AddComponentListBox );
			this.Name = "AddComponentForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add Component";
			this.ResumeLayout( false );
			this.PerformLayout();

		}

		#endregion
		private System.Windows.Forms.ListBox AddComponentListBox;
		private System.Windows.Forms.Button AbortButton;
		private System.Windows.Forms.Button AddButton;
		private System.Windows.Forms.TextBox DescriptionTextBox;
	}
}
