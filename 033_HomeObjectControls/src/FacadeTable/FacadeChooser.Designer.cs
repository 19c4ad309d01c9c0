namespace Home.Object.Controls.FacadeTable
{
    partial class FacadeChooser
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
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.facadeChooserListBox = new System.Windows.Forms.ListBox();
            this.facadeHolderPanel = new System.Windows.Forms.Panel();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.facadeChooserListBox);
            this.splitContainer1.Panel1.Padding = new System.Windows.Forms.Padding(3);
            this.splitContainer1.Panel1MinSize = 0;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.facadeHolderPanel);
            this.splitContainer1.Panel2.Padding = new System.Windows.Forms.Padding(3);
            this.splitContainer1.Size = new System.Drawing.Size(641, 296);
            this.splitContainer1.SplitterDistance = 100;
            this.splitContainer1.SplitterWidth = 2;
            this.splitContainer1.TabIndex = 1;
            // 
            // facadeChooserListBox
            // 
            this.facadeChooserListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.facadeChooserListBox.FormattingEnabled = true;
            this.facadeChooserListBox.Location = new System.Drawing.Point(3, 3);
            this.facadeChooserListBox.Name = "facadeChooserListBox";
            this.facadeChooserListBox.Size = new System.Drawing.Size(94, 290);
            this.facadeChooserListBox.TabIndex = 1;
            // 
            // facadeHolderPanel
            // 
            this.facadeHolderPanel.AutoScroll = true;
            this.facadeHolderPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.facadeHolderPanel.Location = new System.Drawing.Point(3, 3);
            this.facadeHolderPanel.Name = "facadeHolderPanel";
            this.facadeHolderPanel.Size = new System.Drawing.Size(533, 290);
            this.facadeHolderPanel.TabIndex = 0;
            // 
            // FacadeChooser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.splitContainer1);
            this.Name = "FacadeChooser";
            this.Size = new System.Drawing.Size(641, 296);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ListBox facadeChooserListBox;
        private System.Windows.Forms.Panel facadeHolderPanel;
    }
}
