namespace Home.Object.Controls.FacadeTable
{
    partial class FacadeChooserDialog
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
            this.okButton = new System.Windows.Forms.Button();
            this.bottomPanel = new System.Windows.Forms.Panel();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.objectView1 = new FacadeChooser();
            this.bottomPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(598, 12);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(82, 26);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.button1_Click);
            // 
            // bottomPanel
            // 
            this.bottomPanel.Controls.Add(this.checkBox1);
            this.bottomPanel.Controls.Add(this.okButton);
            this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomPanel.Location = new System.Drawing.Point(0, 421);
            this.bottomPanel.Name = "bottomPanel";
            this.bottomPanel.Size = new System.Drawing.Size(692, 52);
            this.bottomPanel.TabIndex = 4;
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(474, 20);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(80, 17);
            this.checkBox1.TabIndex = 3;
            this.checkBox1.Text = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.Visible = false;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // objectView1
            // 
            this.objectView1.BackColor = System.Drawing.SystemColors.Control;
            this.objectView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.objectView1.Location = new System.Drawing.Point(0, 0);
            this.objectView1.Name = "objectView1";
            this.objectView1.Size = new System.Drawing.Size(692, 421);
            this.objectView1.TabIndex = 1;
            // 
            // FacadeChooserDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(692, 473);
            this.Controls.Add(this.objectView1);
            this.Controls.Add(this.bottomPanel);
            this.MinimumSize = new System.Drawing.Size(700, 500);
            this.Name = "FacadeChooserDialog";
            this.ShowIcon = false;
            this.Text = "Edit";
            this.bottomPanel.ResumeLayout(false);
            this.bottomPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private FacadeChooser objectView1;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Panel bottomPanel;
        private System.Windows.Forms.CheckBox checkBox1;
    }
}
