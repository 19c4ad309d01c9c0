namespace Home.RepertoireEditor
{
    partial class BehaviourControl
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.GeneralTabPage = new System.Windows.Forms.TabPage();
            this.InitialStateComboBox = new System.Windows.Forms.ComboBox();
            this.InitialStateCheckBox = new System.Windows.Forms.CheckBox();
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
            this.GeneralTabPage.Controls.Add(this.InitialStateComboBox);
            this.GeneralTabPage.Controls.Add(this.InitialStateCheckBox);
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
            // InitialStateComboBox
            // 
            this.InitialStateComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.InitialStateComboBox.FormattingEnabled = true;
            this.InitialStateComboBox.Location = new System.Drawing.Point(152, 81);
            this.InitialStateComboBox.Name = "InitialStateComboBox";
            this.InitialStateComboBox.Size = new System.Drawing.Size(279, 28);
            this.InitialStateComboBox.TabIndex = 11;
            this.toolTip1.SetToolTip(this.InitialStateComboBox, "Select an Initial State");
            // 
            // InitialStateCheckBox
            // 
            this.InitialStateCheckBox.AutoSize = true;
            this.InitialStateCheckBox.Location = new System.Drawing.Point(38, 85);
            this.InitialStateCheckBox.Name = "InitialStateCheckBox";
            this.InitialStateCheckBox.Size = new System.Drawing.Size(108, 24);
            this.InitialStateCheckBox.TabIndex = 10;
            this.InitialStateCheckBox.Text = "Initial State";
            this.toolTip1.SetToolTip(this.InitialStateCheckBox, "Enable to specify an Initial State. The Behaviour will begin with this state (if" +
        " valid)");
            this.InitialStateCheckBox.UseVisualStyleBackColor = true;
            // 
            // NameTextBox
            // 
            this.NameTextBox.Location = new System.Drawing.Point(104, 25);
            this.NameTextBox.Name = "NameTextBox";
            this.NameTextBox.Size = new System.Drawing.Size(327, 26);
            this.NameTextBox.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(34, 28);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(51, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Name";
            this.toolTip1.SetToolTip(this.label1, "Enter the name of the Behaviour");
            // 
            // BehaviourControl
            // 
            this.Controls.Add(this.tabControl);
            this.Name = "BehaviourControl";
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
        private System.Windows.Forms.ComboBox InitialStateComboBox;
        private System.Windows.Forms.CheckBox InitialStateCheckBox;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
