namespace Home.RepertoireEditor
{
    partial class AttributeForm
    {
        private System.ComponentModel.IContainer components;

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
            this.AbortButton = new System.Windows.Forms.Button();
            this.OkButton = new System.Windows.Forms.Button();
            this.PresetNameComboBox = new System.Windows.Forms.ComboBox();
            this.PresetValueComboBox = new System.Windows.Forms.ComboBox();
            this.NameLabel = new System.Windows.Forms.Label();
            this.ValueLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // AbortButton
            // 
            this.AbortButton.Location = new System.Drawing.Point(133, 174);
            this.AbortButton.Name = "AbortButton";
            this.AbortButton.Size = new System.Drawing.Size(102, 23);
            this.AbortButton.TabIndex = 16;
            this.AbortButton.Text = "Cancel";
            this.AbortButton.UseVisualStyleBackColor = true;
            this.AbortButton.Click += new System.EventHandler(this.AbortButton_Click);
            // 
            // OkButton
            // 
            this.OkButton.Location = new System.Drawing.Point(28, 174);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(102, 23);
            this.OkButton.TabIndex = 15;
            this.OkButton.Text = "OK";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // PresetNameComboBox
            // 
            this.PresetNameComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.PresetNameComboBox.FormattingEnabled = true;
            this.PresetNameComboBox.Location = new System.Drawing.Point(28, 49);
            this.PresetNameComboBox.Name = "PresetNameComboBox";
            this.PresetNameComboBox.Size = new System.Drawing.Size(207, 21);
            this.PresetNameComboBox.TabIndex = 17;
            // 
            // PresetValueComboBox
            // 
            this.PresetValueComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.PresetValueComboBox.FormattingEnabled = true;
            this.PresetValueComboBox.Location = new System.Drawing.Point(27, 112);
            this.PresetValueComboBox.Name = "PresetValueComboBox";
            this.PresetValueComboBox.Size = new System.Drawing.Size(207, 21);
            this.PresetValueComboBox.TabIndex = 18;
            // 
            // NameLabel
            // 
            this.NameLabel.AutoSize = true;
            this.NameLabel.Location = new System.Drawing.Point(28, 30);
            this.NameLabel.Name = "NameLabel";
            this.NameLabel.Size = new System.Drawing.Size(77, 13);
            this.NameLabel.TabIndex = 19;
            this.NameLabel.Text = "Attribute Name";
            // 
            // ValueLabel
            // 
            this.ValueLabel.AutoSize = true;
            this.ValueLabel.Location = new System.Drawing.Point(28, 93);
            this.ValueLabel.Name = "ValueLabel";
            this.ValueLabel.Size = new System.Drawing.Size(76, 13);
            this.ValueLabel.TabIndex = 20;
            this.ValueLabel.Text = "Attribute Value";
            // 
            // AttributeForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(267, 230);
            this.Controls.Add(this.ValueLabel);
            this.Controls.Add(this.NameLabel);
            this.Controls.Add(this.PresetValueComboBox);
            this.Controls.Add(this.PresetNameComboBox);
            this.Controls.Add(this.AbortButton);
            this.Controls.Add(this.OkButton);
            this.Name = "AttributeForm";
            this.Text = "AttributeForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button AbortButton;
        private System.Windows.Forms.Button OkButton;
        private System.Windows.Forms.ComboBox PresetNameComboBox;
        private System.Windows.Forms.ComboBox PresetValueComboBox;
        private System.Windows.Forms.Label NameLabel;
        private System.Windows.Forms.Label ValueLabel;
    }
}
