namespace Home.RepertoireEditor
{
	partial class LocomotionControl
	{
		private System.ComponentModel.IContainer components = null;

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
			this.editButton = new System.Windows.Forms.Button();
			this.removeButton = new System.Windows.Forms.Button();
			this.addButton = new System.Windows.Forms.Button();
			this.LocomotionsListView = new System.Windows.Forms.ListView();
			this.ResourceColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.TypeColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.SpeedColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.ThresholdColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// editButton
			// 
			this.editButton.Location = new System.Drawing.Point(170, 451);
			this.editButton.Name = "editButton";
			this.editButton.Size = new System.Drawing.Size(152, 31);
			this.editButton.TabIndex = 38;
			this.editButton.Text = "Edit Selected";
			this.editButton.UseVisualStyleBackColor = true;
			this.editButton.Click += new System.EventHandler(this.editButton_Click);
			this.editButton.FontChanged += new System.EventHandler(this.editButton_FontChanged);
			// 
			// removeButton
			// 
			this.removeButton.Location = new System.Drawing.Point(328, 451);
			this.removeButton.Name = "removeButton";
			this.removeButton.Size = new System.Drawing.Size(152, 31);
			this.removeButton.TabIndex = 37;
			this.removeButton.Text = "Remove Selected";
			this.removeButton.UseVisualStyleBackColor = true;
			this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
			// 
			// addButton
			// 
			this.addButton.Location = new System.Drawing.Point(14, 451);
			this.addButton.Name = "addButton";
			this.addButton.Size = new System.Drawing.Size(150, 31);
			this.addButton.TabIndex = 36;
			this.addButton.Text = "Add New";
			this.addButton.UseVisualStyleBackColor = true;
			this.addButton.Click += new System.EventHandler(this.addButton_Click);
			// 
			// LocomotionsListView
			// 
			this.LocomotionsListView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.LocomotionsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.ResourceColumnHeader,
			this.TypeColumnHeader,
			this.SpeedColumnHeader,
			this.ThresholdColumnHeader});
			this.LocomotionsListView.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.LocomotionsListView.FullRowSelect = true;
			this.LocomotionsListView.GridLines = true;
			this.LocomotionsListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.LocomotionsListView.Location = new System.Drawing.Point(14, 19);
			this.LocomotionsListView.Name = "LocomotionsListView";
			this.LocomotionsListView.ShowItemToolTips = true;
			this.LocomotionsListView.Size = new System.Drawing.Size(466, 415);
			this.LocomotionsListView.TabIndex = 35;
			this.LocomotionsListView.UseCompatibleStateImageBehavior = false;
			this.LocomotionsListView.View = System.Windows.Forms.View.Details;
			// 
			// ResourceColumnHeader
			// 
			this.ResourceColumnHeader.Text = "Resource";
			this.ResourceColumnHeader.Width = 175;
			// 
			// TypeColumnHeader
			// 
			this.TypeColumnHeader.Text = "Type";
			this.TypeColumnHeader.Width = 120;
			// 
			// SpeedColumnHeader
			// 
			this.SpeedColumnHeader.Text = "Speed";
			this.SpeedColumnHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.SpeedColumnHeader.Width = 80;
			// 
			// ThresholdColumnHeader
			// 
			this.ThresholdColumnHeader.Text = "Threshold";
			this.ThresholdColumnHeader.Width = 80;
			// 
			// LocomotionControl
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.editButton);
			this.Controls.Add(this.removeButton);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.LocomotionsListView);
			this.Name = "LocomotionControl";
			this.Size = new System.Drawing.Size(495, 500);
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.Button editButton;
		private System.Windows.Forms.Button removeButton;
		private System.Windows.Forms.Button addButton;
		private System.Windows.Forms.ListView LocomotionsListView;
		private System.Windows.Forms.ColumnHeader ResourceColumnHeader;
		private System.Windows.Forms.ColumnHeader TypeColumnHeader;
		private System.Windows.Forms.ColumnHeader SpeedColumnHeader;
		private System.Windows.Forms.ColumnHeader ThresholdColumnHeader;
	}
}
