namespace Home.ObjectEditor
{
    partial class ObjectOverview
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
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.ThumbnailPictureBox = new System.Windows.Forms.PictureBox();
            this.ObjectNameLabel = new System.Windows.Forms.Label();
            this.UuidTextBox = new System.Windows.Forms.TextBox();
            this.DescriptionTextBox = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.ThumbnailPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // ThumbnailPictureBox
            // 
            this.ThumbnailPictureBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.ThumbnailPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ThumbnailPictureBox.Location = new System.Drawing.Point(8, 64);
            this.ThumbnailPictureBox.MaximumSize = new System.Drawing.Size(128, 128);
            this.ThumbnailPictureBox.MinimumSize = new System.Drawing.Size(128, 128);
            this.ThumbnailPictureBox.Name = "ThumbnailPictureBox";
            this.ThumbnailPictureBox.Size = new System.Drawing.Size(128, 128);
            this.ThumbnailPictureBox.TabIndex = 0;
            this.ThumbnailPictureBox.TabStop = false;
            // 
            // ObjectNameLabel
            // 
            this.ObjectNameLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.ObjectNameLabel.AutoSize = true;
            this.ObjectNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ObjectNameLabel.Location = new System.Drawing.Point(3, 8);
            this.ObjectNameLabel.Name = "ObjectNameLabel";
            this.ObjectNameLabel.Size = new System.Drawing.Size(224, 29);
            this.ObjectNameLabel.TabIndex = 1;
            this.ObjectNameLabel.Text = "No Object Selected";
            this.ObjectNameLabel.Click += new System.EventHandler(this.label1_Click);
            // 
            // UuidTextBox
            // 
            this.UuidTextBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.UuidTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.UuidTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.UuidTextBox.Location = new System.Drawing.Point(8, 40);
            this.UuidTextBox.Name = "UuidTextBox";
            this.UuidTextBox.ReadOnly = true;
            this.UuidTextBox.Size = new System.Drawing.Size(219, 13);
            this.UuidTextBox.TabIndex = 3;
            // 
            // DescriptionTextBox
            // 
            this.DescriptionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.DescriptionTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.DescriptionTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.DescriptionTextBox.Location = new System.Drawing.Point(142, 64);
            this.DescriptionTextBox.Multiline = true;
            this.DescriptionTextBox.Name = "DescriptionTextBox";
            this.DescriptionTextBox.ReadOnly = true;
            this.DescriptionTextBox.Size = new System.Drawing.Size(275, 128);
            this.DescriptionTextBox.TabIndex = 4;
            // 
            // ObjectOverview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.DescriptionTextBox);
            this.Controls.Add(this.UuidTextBox);
            this.Controls.Add(this.ObjectNameLabel);
            this.Controls.Add(this.ThumbnailPictureBox);
            this.Name = "ObjectOverview";
            this.Size = new System.Drawing.Size(434, 207);
            ((System.ComponentModel.ISupportInitialize)(this.ThumbnailPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox ThumbnailPictureBox;
        private System.Windows.Forms.Label ObjectNameLabel;
        private System.Windows.Forms.TextBox UuidTextBox;
        private System.Windows.Forms.TextBox DescriptionTextBox;
    }
}
