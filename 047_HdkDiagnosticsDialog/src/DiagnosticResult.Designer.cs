namespace HdkDiagnosticsDialog
{
    partial class DiagnosticResult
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
            this.ResultPictureBox = new System.Windows.Forms.PictureBox();
            this.TargetNameTextBox = new System.Windows.Forms.Label();
            this.HomePageLink = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.ResultPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // ResultPictureBox
            // 
            this.ResultPictureBox.Location = new System.Drawing.Point(212, 2);
            this.ResultPictureBox.Name = "ResultPictureBox";
            this.ResultPictureBox.Size = new System.Drawing.Size(29, 21);
            this.ResultPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.ResultPictureBox.TabIndex = 18;
            this.ResultPictureBox.TabStop = false;
            // 
            // TargetNameTextBox
            // 
            this.TargetNameTextBox.AutoSize = true;
            this.TargetNameTextBox.Location = new System.Drawing.Point(3, 10);
            this.TargetNameTextBox.Name = "TargetNameTextBox";
            this.TargetNameTextBox.Size = new System.Drawing.Size(69, 13);
            this.TargetNameTextBox.TabIndex = 16;
            this.TargetNameTextBox.Text = "Target Name";
            // 
            // HomePageLink
            // 
            this.HomePageLink.AutoSize = true;
            this.HomePageLink.Location = new System.Drawing.Point(247, 10);
            this.HomePageLink.Name = "HomePageLink";
            this.HomePageLink.Size = new System.Drawing.Size(63, 13);
            this.HomePageLink.TabIndex = 17;
            this.HomePageLink.TabStop = true;
            this.HomePageLink.Text = "Home Page";
            this.HomePageLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HomePageLink_LinkClicked);
            // 
            // DiagnosticResult
            // 
            this.Controls.Add(this.ResultPictureBox);
            this.Controls.Add(this.TargetNameTextBox);
            this.Controls.Add(this.HomePageLink);
            this.Name = "DiagnosticResult";
            this.Size = new System.Drawing.Size(315, 26);
            ((System.ComponentModel.ISupportInitialize)(this.ResultPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox ResultPictureBox;
        private System.Windows.Forms.Label TargetNameTextBox;
        private System.Windows.Forms.LinkLabel HomePageLink;

    }
}
