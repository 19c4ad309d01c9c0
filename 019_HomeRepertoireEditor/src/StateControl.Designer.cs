namespace Home.RepertoireEditor
{
    partial class StateControl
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
            Home.Anim.Repertoire.EaseInOut easeInOut1 = new Home.Anim.Repertoire.EaseInOut();
            Home.Anim.Repertoire.EaseInOut easeInOut2 = new Home.Anim.Repertoire.EaseInOut();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.GeneralTabPage = new System.Windows.Forms.TabPage();
            this.easeOutCheckBox = new System.Windows.Forms.CheckBox();
            this.easeInCheckBox = new System.Windows.Forms.CheckBox();
            this.easeInControl = new Home.RepertoireEditor.EaseInOutControl(true);
            this.easeOutControl = new Home.RepertoireEditor.EaseInOutControl(false);
            this.NameTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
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
            this.tabControl.Size = new System.Drawing.Size(495, 500);
            this.tabControl.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.tabControl.TabIndex = 3;
            // 
            // GeneralTabPage
            // 
            this.GeneralTabPage.BackColor = System.Drawing.Color.Transparent;
            this.GeneralTabPage.Controls.Add(this.easeOutControl);
            this.GeneralTabPage.Controls.Add(this.easeOutCheckBox);
            this.GeneralTabPage.Controls.Add(this.easeInControl);
            this.GeneralTabPage.Controls.Add(this.easeInCheckBox);
            this.GeneralTabPage.Controls.Add(this.NameTextBox);
            this.GeneralTabPage.Controls.Add(this.label1);
            this.GeneralTabPage.Location = new System.Drawing.Point(4, 29);
            this.GeneralTabPage.Name = "GeneralTabPage";
            this.GeneralTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.GeneralTabPage.Size = new System.Drawing.Size(487, 467);
            this.GeneralTabPage.TabIndex = 0;
            this.GeneralTabPage.Text = "General";
            this.GeneralTabPage.UseVisualStyleBackColor = true;
            // 
            // easeOutControl
            // 
            this.easeOutControl.Enabled = false;
            this.easeOutControl.Location = new System.Drawing.Point(50, 295);
            this.easeOutControl.Name = "easeOutControl";
            this.easeOutControl.Size = new System.Drawing.Size(393, 112);
            this.easeOutControl.TabIndex = 5;
            this.easeOutControl.Tag = easeInOut1;
            // 
            // easeOutCheckBox
            // 
            this.easeOutCheckBox.AutoSize = true;
            this.easeOutCheckBox.Location = new System.Drawing.Point(38, 254);
            this.easeOutCheckBox.Name = "easeOutCheckBox";
            this.easeOutCheckBox.Size = new System.Drawing.Size(95, 24);
            this.easeOutCheckBox.TabIndex = 4;
            this.easeOutCheckBox.Text = "Ease Out";
            this.toolTip1.SetToolTip(this.easeOutCheckBox, "Enable this to blend out of this state gradually");
            this.easeOutCheckBox.UseVisualStyleBackColor = true;
            this.easeOutCheckBox.CheckedChanged += new System.EventHandler(this.easeOutCheckBox_CheckedChanged);
            // 
            // easeInControl
            // 
            this.easeInControl.Enabled = false;
            this.easeInControl.Location = new System.Drawing.Point(50, 145);
            this.easeInControl.Name = "easeInControl";
            this.easeInControl.Size = new System.Drawing.Size(393, 112);
            this.easeInControl.TabIndex = 3;
            this.easeInControl.Tag = easeInOut2;
            // 
            // easeInCheckBox
            // 
            this.easeInCheckBox.AutoSize = true;
            this.easeInCheckBox.Location = new System.Drawing.Point(38, 106);
            this.easeInCheckBox.Name = "easeInCheckBox";
            this.easeInCheckBox.Size = new System.Drawing.Size(83, 24);
            this.easeInCheckBox.TabIndex = 2;
            this.easeInCheckBox.Text = "Ease In";
            this.toolTip1.SetToolTip(this.easeInCheckBox, "Enable to blend into this state gradually");
            this.easeInCheckBox.UseVisualStyleBackColor = true;
            this.easeInCheckBox.CheckedChanged += new System.EventHandler(this.easeInCheckBox_CheckedChanged);
            // 
            // NameTextBox
            // 
            this.NameTextBox.Location = new System.Drawing.Point(104, 25);
            this.NameTextBox.Name = "NameTextBox";
            this.NameTextBox.Size = new System.Drawing.Size(327, 26);
            this.NameTextBox.TabIndex = 1;
            this.toolTip1.SetToolTip(this.NameTextBox, "Enter a name for the State");
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(34, 28);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(51, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Name";
            this.toolTip1.SetToolTip(this.label1, "Enter a name for the State");
            // 
            // StateControl
            // 
            this.Controls.Add(this.tabControl);
            this.Name = "StateControl";
            this.Size = new System.Drawing.Size(495, 500);
            this.tabControl.ResumeLayout(false);
            this.GeneralTabPage.ResumeLayout(false);
            this.GeneralTabPage.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage GeneralTabPage;
        private System.Windows.Forms.TextBox NameTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox easeInCheckBox;
        private EaseInOutControl easeInControl;
        private EaseInOutControl easeOutControl;
        private System.Windows.Forms.CheckBox easeOutCheckBox;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
