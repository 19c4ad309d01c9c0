namespace Home.Object.Controls.Facade
{
    partial class SummaryFacade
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
            this.thumbLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.uuidLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // thumbLabel
            // 
            this.thumbLabel.BackColor = System.Drawing.Color.White;
            this.thumbLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.thumbLabel.Location = new System.Drawing.Point(4, 4);
            this.thumbLabel.Name = "thumbLabel";
            this.thumbLabel.Size = new System.Drawing.Size(64, 64);
            this.thumbLabel.TabIndex = 0;
            this.thumbLabel.Click += new System.EventHandler(this.thumbLabel_Click);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoEllipsis = true;
            this.label1.BackColor = System.Drawing.SystemColors.Control;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label1.Location = new System.Drawing.Point(73, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(228, 20);
            this.label1.TabIndex = 3;
            this.label1.Text = "Localised Name";
            // 
            // uuidLabel
            // 
            this.uuidLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.uuidLabel.AutoEllipsis = true;
            this.uuidLabel.BackColor = System.Drawing.SystemColors.Control;
            this.uuidLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.uuidLabel.Location = new System.Drawing.Point(74, 24);
            this.uuidLabel.Name = "uuidLabel";
            this.uuidLabel.Size = new System.Drawing.Size(227, 13);
            this.uuidLabel.TabIndex = 4;
            this.uuidLabel.Text = "UUID";

            // 
            // SummaryFacade
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.uuidLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.thumbLabel);
            this.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.Name = "SummaryFacade";
            this.Size = new System.Drawing.Size(304, 77);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label thumbLabel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label uuidLabel;
    }
}
