namespace Home.RepertoireEditor
{
    partial class AnimationForm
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
            this.components = new System.ComponentModel.Container();
            this.animTypeComboBox = new System.Windows.Forms.ComboBox();
            this.animTypeLabel = new System.Windows.Forms.Label();
            this.resourceLabel = new System.Windows.Forms.Label();
            this.durationCheckBox = new System.Windows.Forms.CheckBox();
            this.ResourceComboBox = new System.Windows.Forms.ComboBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.OKButton = new System.Windows.Forms.Button();
            this.AbortButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // animTypeComboBox
            // 
            this.animTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.animTypeComboBox.FormattingEnabled = true;
            this.animTypeComboBox.Items.AddRange(new object[] {
            "SKELETAL",
            "BLENDSHAPE"});
            this.animTypeComboBox.Location = new System.Drawing.Point(149, 95);
            this.animTypeComboBox.Name = "animTypeComboBox";
            this.animTypeComboBox.Size = new System.Drawing.Size(180, 21);
            this.animTypeComboBox.TabIndex = 0;
            this.animTypeComboBox.Visible = false;
            this.animTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.animTypeComboBox_SelectedIndexChanged);
            // 
            // animTypeLabel
            // 
            this.animTypeLabel.AutoSize = true;
            this.animTypeLabel.Location = new System.Drawing.Point(149, 75);
            this.animTypeLabel.Name = "animTypeLabel";
            this.animTypeLabel.Size = new System.Drawing.Size(80, 13);
            this.animTypeLabel.TabIndex = 1;
            this.animTypeLabel.Text = "Animation Type";
            this.toolTip1.SetToolTip(this.animTypeLabel, "Select the animation type of this Resource (");
            this.animTypeLabel.Visible = false;
            // 
            // resourceLabel
            // 
            this.resourceLabel.AutoSize = true;
            this.resourceLabel.Location = new System.Drawing.Point(36, 17);
            this.resourceLabel.Name = "resourceLabel";
            this.resourceLabel.Size = new System.Drawing.Size(84, 13);
            this.resourceLabel.TabIndex = 2;
            this.resourceLabel.Text = "Resource Name";
            this.toolTip1.SetToolTip(this.resourceLabel, "Select an Animation from the Resources attached to the object.");
            // 
            // durationCheckBox
            // 
            this.durationCheckBox.AutoSize = true;
            this.durationCheckBox.Location = new System.Drawing.Point(36, 85);
            this.durationCheckBox.Name = "durationCheckBox";
            this.durationCheckBox.Size = new System.Drawing.Size(109, 17);
            this.durationCheckBox.TabIndex = 4;
            this.durationCheckBox.Text = "Override Duration";
            this.toolTip1.SetToolTip(this.durationCheckBox, "Click to enable Override Duration.  States containing an animation resource with " +
        "this flag set will only play for the duration of this animation.");
            this.durationCheckBox.UseVisualStyleBackColor = true;
            this.durationCheckBox.CheckedChanged += new System.EventHandler(this.durationCheckBox_CheckedChanged);
            // 
            // ResourceComboBox
            // 
            this.ResourceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ResourceComboBox.FormattingEnabled = true;
            this.ResourceComboBox.Location = new System.Drawing.Point(36, 42);
            this.ResourceComboBox.Name = "ResourceComboBox";
            this.ResourceComboBox.Size = new System.Drawing.Size(269, 21);
            this.ResourceComboBox.TabIndex = 5;
            this.ResourceComboBox.SelectedIndexChanged += new System.EventHandler(this.ResourceComboBox_SelectedIndexChanged);
            // 
            // OKButton
            // 
            this.OKButton.Location = new System.Drawing.Point(33, 132);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(133, 23);
            this.OKButton.TabIndex = 6;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // AbortButton
            // 
            this.AbortButton.Location = new System.Drawing.Point(169, 132);
            this.AbortButton.Name = "AbortButton";
            this.AbortButton.Size = new System.Drawing.Size(133, 23);
            this.AbortButton.TabIndex = 7;
            this.AbortButton.Text = "Cancel";
            this.AbortButton.UseVisualStyleBackColor = true;
            this.AbortButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // AnimationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(336, 179);
            this.Controls.Add(this.AbortButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.ResourceComboBox);
            this.Controls.Add(this.durationCheckBox);
            this.Controls.Add(this.resourceLabel);
            this.Controls.Add(this.animTypeLabel);
            this.Controls.Add(this.animTypeComboBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "AnimationForm";
            this.Text = "Animation Settings";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ListViewItem m_animationItem;
        private System.Windows.Forms.ComboBox animTypeComboBox;
        private System.Windows.Forms.Label animTypeLabel;
        private System.Windows.Forms.Label resourceLabel;
        private System.Windows.Forms.CheckBox durationCheckBox;
        private System.Windows.Forms.ComboBox ResourceComboBox;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Button AbortButton;
    }
}
