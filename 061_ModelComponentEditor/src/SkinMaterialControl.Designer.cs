namespace ModelComponentEditor
{
    partial class SkinMaterialControl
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
            this.label1 = new System.Windows.Forms.Label();
            this.skinTypeComboBox = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(-3, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(58, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Skin Type:";
            // 
            // skinTypeComboBox
            // 
            this.skinTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.skinTypeComboBox.FormattingEnabled = true;
            this.skinTypeComboBox.Location = new System.Drawing.Point(61, 0);
            this.skinTypeComboBox.Name = "skinTypeComboBox";
            this.skinTypeComboBox.Size = new System.Drawing.Size(200, 21);
            this.skinTypeComboBox.TabIndex = 1;
            this.skinTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.skinTypeComboBox_SelectedIndexChanged);
            // 
            // SkinMaterialControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.skinTypeComboBox);
            this.Controls.Add(this.label1);
            this.Name = "SkinMaterialControl";
            this.Size = new System.Drawing.Size(603, 27);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox skinTypeComboBox;
    }
}
