namespace Home.RepertoireEditor
{
    partial class EaseInOutControl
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
            this.components = new System.ComponentModel.Container();
            this.curveTypeComboBox = new System.Windows.Forms.ComboBox();
            this.curveTypeLabel = new System.Windows.Forms.Label();
            this.durationLabel = new System.Windows.Forms.Label();
            this.durationTextBox = new System.Windows.Forms.TextBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // curveTypeComboBox
            // 
            this.curveTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.curveTypeComboBox.FormattingEnabled = true;
            this.curveTypeComboBox.Items.AddRange(new object[] {
            "LINEAR",
            "S-CURVE"});
            this.curveTypeComboBox.Location = new System.Drawing.Point(78, 3);
            this.curveTypeComboBox.Name = "curveTypeComboBox";
            this.curveTypeComboBox.Size = new System.Drawing.Size(156, 21);
            this.curveTypeComboBox.TabIndex = 0;
            this.curveTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.curveTypeComboBox_SelectedIndexChanged);
            // 
            // curveTypeLabel
            // 
            this.curveTypeLabel.AutoSize = true;
            this.curveTypeLabel.Location = new System.Drawing.Point(10, 6);
            this.curveTypeLabel.Name = "curveTypeLabel";
            this.curveTypeLabel.Size = new System.Drawing.Size(62, 13);
            this.curveTypeLabel.TabIndex = 1;
            this.curveTypeLabel.Text = "Curve Type";
            this.toolTip1.SetToolTip(this.curveTypeLabel, "Select the curve type used when blending between States");
            // 
            // durationLabel
            // 
            this.durationLabel.AutoSize = true;
            this.durationLabel.Location = new System.Drawing.Point(13, 34);
            this.durationLabel.Name = "durationLabel";
            this.durationLabel.Size = new System.Drawing.Size(47, 13);
            this.durationLabel.TabIndex = 2;
            this.durationLabel.Text = "Duration";
            this.toolTip1.SetToolTip(this.durationLabel, "Enter the duration in seconds");
            // 
            // durationTextBox
            // 
            this.durationTextBox.Location = new System.Drawing.Point(78, 31);
            this.durationTextBox.Name = "durationTextBox";
            this.durationTextBox.Size = new System.Drawing.Size(156, 20);
            this.durationTextBox.TabIndex = 3;
            this.durationTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.durationTextBox_KeyPress);
            // 
            // EaseInOutControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.durationTextBox);
            this.Controls.Add(this.durationLabel);
            this.Controls.Add(this.curveTypeLabel);
            this.Controls.Add(this.curveTypeComboBox);
            this.Name = "EaseInOutControl";
            this.Size = new System.Drawing.Size(297, 65);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ComboBox curveTypeComboBox;
        private System.Windows.Forms.Label curveTypeLabel;
        private System.Windows.Forms.Label durationLabel;
        private System.Windows.Forms.TextBox durationTextBox;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
