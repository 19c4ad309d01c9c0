namespace Home.RepertoireEditor
{
    partial class TransitionControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.GeneralTabPage = new System.Windows.Forms.TabPage();
            this.TypeComboBox = new System.Windows.Forms.ComboBox();
            this.TypeLabel = new System.Windows.Forms.Label();
            this.ViaComboBox = new System.Windows.Forms.ComboBox();
            this.ViaLabel = new System.Windows.Forms.Label();
            this.ToComboBox = new System.Windows.Forms.ComboBox();
            this.FromComboBox = new System.Windows.Forms.ComboBox();
            this.ToLabel = new System.Windows.Forms.Label();
            this.FromLabel = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tabControl.SuspendLayout();
            this.GeneralTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.GeneralTabPage);
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(500, 600);
            this.tabControl.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.tabControl.TabIndex = 3;
            // 
            // GeneralTabPage
            // 
            this.GeneralTabPage.BackColor = System.Drawing.Color.Transparent;
            this.GeneralTabPage.Controls.Add(this.TypeComboBox);
            this.GeneralTabPage.Controls.Add(this.TypeLabel);
            this.GeneralTabPage.Controls.Add(this.ViaComboBox);
            this.GeneralTabPage.Controls.Add(this.ViaLabel);
            this.GeneralTabPage.Controls.Add(this.ToComboBox);
            this.GeneralTabPage.Controls.Add(this.FromComboBox);
            this.GeneralTabPage.Controls.Add(this.ToLabel);
            this.GeneralTabPage.Controls.Add(this.FromLabel);
            this.GeneralTabPage.Location = new System.Drawing.Point(4, 29);
            this.GeneralTabPage.Name = "GeneralTabPage";
            this.GeneralTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.GeneralTabPage.Size = new System.Drawing.Size(492, 567);
            this.GeneralTabPage.TabIndex = 0;
            this.GeneralTabPage.Text = "General";
            this.GeneralTabPage.UseVisualStyleBackColor = true;
            // 
            // TypeComboBox
            // 
            this.TypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.TypeComboBox.FormattingEnabled = true;
            this.TypeComboBox.Location = new System.Drawing.Point(190, 184);
            this.TypeComboBox.Name = "TypeComboBox";
            this.TypeComboBox.Size = new System.Drawing.Size(233, 28);
            this.TypeComboBox.TabIndex = 8;
            this.toolTip1.SetToolTip(this.TypeComboBox, "Select the type for the transition animation");
            this.TypeComboBox.SelectedIndexChanged += new System.EventHandler(this.TypeComboBox_SelectedIndexChanged);
            // 
            // TypeLabel
            // 
            this.TypeLabel.AutoSize = true;
            this.TypeLabel.Location = new System.Drawing.Point(106, 184);
            this.TypeLabel.Name = "TypeLabel";
            this.TypeLabel.Size = new System.Drawing.Size(43, 20);
            this.TypeLabel.TabIndex = 7;
            this.TypeLabel.Text = "Type";
            this.toolTip1.SetToolTip(this.TypeLabel, "Select the type for the transition animation");
            // 
            // ViaComboBox
            // 
            this.ViaComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ViaComboBox.FormattingEnabled = true;
            this.ViaComboBox.Location = new System.Drawing.Point(110, 135);
            this.ViaComboBox.Name = "ViaComboBox";
            this.ViaComboBox.Size = new System.Drawing.Size(313, 28);
            this.ViaComboBox.TabIndex = 6;
            this.toolTip1.SetToolTip(this.ViaComboBox, "Select the Animation Resource used to transition between the above animations");
            this.ViaComboBox.SelectedIndexChanged += new System.EventHandler(this.ViaComboBox_SelectedIndexChanged);
            // 
            // ViaLabel
            // 
            this.ViaLabel.AutoSize = true;
            this.ViaLabel.Location = new System.Drawing.Point(34, 138);
            this.ViaLabel.Name = "ViaLabel";
            this.ViaLabel.Size = new System.Drawing.Size(32, 20);
            this.ViaLabel.TabIndex = 5;
            this.ViaLabel.Text = "Via";
            this.toolTip1.SetToolTip(this.ViaLabel, "Select the Animation Resource used to transition between the above animations");
            // 
            // ToComboBox
            // 
            this.ToComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ToComboBox.FormattingEnabled = true;
            this.ToComboBox.Location = new System.Drawing.Point(110, 81);
            this.ToComboBox.Name = "ToComboBox";
            this.ToComboBox.Size = new System.Drawing.Size(313, 28);
            this.ToComboBox.TabIndex = 4;
            this.toolTip1.SetToolTip(this.ToComboBox, "Select the Animation Resource with which the Transition will end");
            this.ToComboBox.SelectedIndexChanged += new System.EventHandler(this.ToComboBox_SelectedIndexChanged);
            // 
            // FromComboBox
            // 
            this.FromComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.FromComboBox.FormattingEnabled = true;
            this.FromComboBox.Location = new System.Drawing.Point(110, 25);
            this.FromComboBox.Name = "FromComboBox";
            this.FromComboBox.Size = new System.Drawing.Size(313, 28);
            this.FromComboBox.TabIndex = 3;
            this.toolTip1.SetToolTip(this.FromComboBox, "Select the Animation Resource from which the Transition will start");
            this.FromComboBox.SelectedIndexChanged += new System.EventHandler(this.FromComboBox_SelectedIndexChanged);
            // 
            // ToLabel
            // 
            this.ToLabel.AutoSize = true;
            this.ToLabel.Location = new System.Drawing.Point(34, 84);
            this.ToLabel.Name = "ToLabel";
            this.ToLabel.Size = new System.Drawing.Size(27, 20);
            this.ToLabel.TabIndex = 2;
            this.ToLabel.Text = "To";
            this.toolTip1.SetToolTip(this.ToLabel, "Select the Animation Resource with which the Transition will end");
            // 
            // FromLabel
            // 
            this.FromLabel.AutoSize = true;
            this.FromLabel.Location = new System.Drawing.Point(34, 28);
            this.FromLabel.Name = "FromLabel";
            this.FromLabel.Size = new System.Drawing.Size(46, 20);
            this.FromLabel.TabIndex = 0;
            this.FromLabel.Text = "From";
            this.toolTip1.SetToolTip(this.FromLabel, "Select the Animation Resource from which the Transition will start");
            // 
            // TransitionControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.tabControl);
            this.Name = "TransitionControl";
            this.Size = new System.Drawing.Size(500, 600);
            this.tabControl.ResumeLayout(false);
            this.GeneralTabPage.ResumeLayout(false);
            this.GeneralTabPage.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage GeneralTabPage;
        private System.Windows.Forms.Label ToLabel;
        private System.Windows.Forms.Label FromLabel;
        private System.Windows.Forms.ComboBox ToComboBox;
        private System.Windows.Forms.ComboBox FromComboBox;
        private System.Windows.Forms.ComboBox TypeComboBox;
        private System.Windows.Forms.Label TypeLabel;
        private System.Windows.Forms.ComboBox ViaComboBox;
        private System.Windows.Forms.Label ViaLabel;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
