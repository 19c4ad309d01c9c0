namespace Home.RepertoireEditor
{
    partial class EmoteControl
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
            this.tabControl = new System.Windows.Forms.TabControl();
            this.GeneralTabPage = new System.Windows.Forms.TabPage();
            this.NameTextBox = new System.Windows.Forms.TextBox();
            this.NameLabel = new System.Windows.Forms.Label();
            this.ActionRadioButton = new System.Windows.Forms.RadioButton();
            this.BehaviourRadioButton = new System.Windows.Forms.RadioButton();
            this.ActionComboBox = new System.Windows.Forms.ComboBox();
            this.BehaviourComboBox = new System.Windows.Forms.ComboBox();
            this.TargetLabel = new System.Windows.Forms.Label();
            this.tabControl.SuspendLayout();
            this.GeneralTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.GeneralTabPage);
            this.tabControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControl.Location = new System.Drawing.Point(0, 1);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(500, 600);
            this.tabControl.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.tabControl.TabIndex = 4;
            // 
            // GeneralTabPage
            // 
            this.GeneralTabPage.BackColor = System.Drawing.Color.Transparent;
            this.GeneralTabPage.Controls.Add(this.TargetLabel);
            this.GeneralTabPage.Controls.Add(this.BehaviourComboBox);
            this.GeneralTabPage.Controls.Add(this.ActionComboBox);
            this.GeneralTabPage.Controls.Add(this.BehaviourRadioButton);
            this.GeneralTabPage.Controls.Add(this.ActionRadioButton);
            this.GeneralTabPage.Controls.Add(this.NameTextBox);
            this.GeneralTabPage.Controls.Add(this.NameLabel);
            this.GeneralTabPage.Location = new System.Drawing.Point(4, 29);
            this.GeneralTabPage.Name = "GeneralTabPage";
            this.GeneralTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.GeneralTabPage.Size = new System.Drawing.Size(492, 567);
            this.GeneralTabPage.TabIndex = 0;
            this.GeneralTabPage.Text = "General";
            this.GeneralTabPage.UseVisualStyleBackColor = true;
            // 
            // NameTextBox
            // 
            this.NameTextBox.Location = new System.Drawing.Point(104, 25);
            this.NameTextBox.MaxLength = 32;
            this.NameTextBox.Name = "NameTextBox";
            this.NameTextBox.Size = new System.Drawing.Size(327, 26);
            this.NameTextBox.TabIndex = 1;
            // 
            // NameLabel
            // 
            this.NameLabel.AutoSize = true;
            this.NameLabel.Location = new System.Drawing.Point(34, 28);
            this.NameLabel.Name = "NameLabel";
            this.NameLabel.Size = new System.Drawing.Size(51, 20);
            this.NameLabel.TabIndex = 0;
            this.NameLabel.Text = "Name";
            // 
            // ActionRadioButton
            // 
            this.ActionRadioButton.AutoSize = true;
            this.ActionRadioButton.Location = new System.Drawing.Point(38, 117);
            this.ActionRadioButton.Name = "ActionRadioButton";
            this.ActionRadioButton.Size = new System.Drawing.Size(72, 24);
            this.ActionRadioButton.TabIndex = 2;
            this.ActionRadioButton.TabStop = true;
            this.ActionRadioButton.Text = "Action";
            this.ActionRadioButton.UseVisualStyleBackColor = true;
            // 
            // BehaviourRadioButton
            // 
            this.BehaviourRadioButton.AutoSize = true;
            this.BehaviourRadioButton.Location = new System.Drawing.Point(38, 161);
            this.BehaviourRadioButton.Name = "BehaviourRadioButton";
            this.BehaviourRadioButton.Size = new System.Drawing.Size(98, 24);
            this.BehaviourRadioButton.TabIndex = 3;
            this.BehaviourRadioButton.TabStop = true;
            this.BehaviourRadioButton.Text = "Behaviour";
            this.BehaviourRadioButton.UseVisualStyleBackColor = true;
            // 
            // ActionComboBox
            // 
            this.ActionComboBox.FormattingEnabled = true;
            this.ActionComboBox.Location = new System.Drawing.Point(160, 113);
            this.ActionComboBox.Name = "ActionComboBox";
            this.ActionComboBox.Size = new System.Drawing.Size(271, 28);
            this.ActionComboBox.TabIndex = 5;
            // 
            // BehaviourComboBox
            // 
            this.BehaviourComboBox.FormattingEnabled = true;
            this.BehaviourComboBox.Location = new System.Drawing.Point(160, 157);
            this.BehaviourComboBox.Name = "BehaviourComboBox";
            this.BehaviourComboBox.Size = new System.Drawing.Size(271, 28);
            this.BehaviourComboBox.TabIndex = 6;
            // 
            // TargetLabel
            // 
            this.TargetLabel.AutoSize = true;
            this.TargetLabel.Location = new System.Drawing.Point(34, 83);
            this.TargetLabel.Name = "TargetLabel";
            this.TargetLabel.Size = new System.Drawing.Size(55, 20);
            this.TargetLabel.TabIndex = 7;
            this.TargetLabel.Text = "Target";
            // 
            // EmoteControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.Controls.Add(this.tabControl);
            this.Name = "EmoteControl";
            this.Size = new System.Drawing.Size(500, 604);
            this.tabControl.ResumeLayout(false);
            this.GeneralTabPage.ResumeLayout(false);
            this.GeneralTabPage.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage GeneralTabPage;
        private System.Windows.Forms.TextBox NameTextBox;
        private System.Windows.Forms.Label NameLabel;
        private System.Windows.Forms.Label TargetLabel;
        private System.Windows.Forms.ComboBox BehaviourComboBox;
        private System.Windows.Forms.ComboBox ActionComboBox;
        private System.Windows.Forms.RadioButton BehaviourRadioButton;
        private System.Windows.Forms.RadioButton ActionRadioButton;
    }
}
