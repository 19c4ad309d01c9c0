namespace Home.Object.Controls.Facade
{
    partial class ModelFacade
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.modelFile1Label = new System.Windows.Forms.Label();
            this.modelFile2Label = new System.Windows.Forms.Label();
            this.modelFile3Label = new System.Windows.Forms.Label();
            this.modelFile3TextBox = new System.Windows.Forms.TextBox();
            this.modelFile2TextBox = new System.Windows.Forms.TextBox();
            this.modelFile1TextBox = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.modelFile1TextBox);
            this.groupBox1.Controls.Add(this.modelFile2TextBox);
            this.groupBox1.Controls.Add(this.modelFile3TextBox);
            this.groupBox1.Controls.Add(this.modelFile3Label);
            this.groupBox1.Controls.Add(this.modelFile1Label);
            this.groupBox1.Controls.Add(this.modelFile2Label);
            this.groupBox1.Location = new System.Drawing.Point(3, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.groupBox1.Size = new System.Drawing.Size(533, 108);
            this.groupBox1.TabIndex = 13;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Model";
            // 
            // modelFile1Label
            // 
            this.modelFile1Label.Location = new System.Drawing.Point(5, 25);
            this.modelFile1Label.Name = "modelFile1Label";
            this.modelFile1Label.Size = new System.Drawing.Size(100, 13);
            this.modelFile1Label.TabIndex = 7;
            this.modelFile1Label.Text = "LOD 1";
            // 
            // modelFile2Label
            // 
            this.modelFile2Label.Location = new System.Drawing.Point(5, 50);
            this.modelFile2Label.Name = "modelFile2Label";
            this.modelFile2Label.Size = new System.Drawing.Size(100, 13);
            this.modelFile2Label.TabIndex = 8;
            this.modelFile2Label.Text = "LOD 2";
            // 
            // modelFile3Label
            // 
            this.modelFile3Label.Location = new System.Drawing.Point(5, 79);
            this.modelFile3Label.Name = "modelFile3Label";
            this.modelFile3Label.Size = new System.Drawing.Size(100, 13);
            this.modelFile3Label.TabIndex = 11;
            this.modelFile3Label.Text = "LOD 3";
            // 
            // modelFile3TextBox
            // 
            this.modelFile3TextBox.Enabled = false;
            this.modelFile3TextBox.Location = new System.Drawing.Point(120, 77);
            this.modelFile3TextBox.Name = "modelFile3TextBox";
            this.modelFile3TextBox.Size = new System.Drawing.Size(407, 20);
            this.modelFile3TextBox.TabIndex = 13;
            // 
            // modelFile2TextBox
            // 
            this.modelFile2TextBox.Enabled = false;
            this.modelFile2TextBox.Location = new System.Drawing.Point(120, 48);
            this.modelFile2TextBox.Name = "modelFile2TextBox";
            this.modelFile2TextBox.Size = new System.Drawing.Size(407, 20);
            this.modelFile2TextBox.TabIndex = 14;
            // 
            // modelFile1TextBox
            // 
            this.modelFile1TextBox.Enabled = false;
            this.modelFile1TextBox.Location = new System.Drawing.Point(120, 19);
            this.modelFile1TextBox.Name = "modelFile1TextBox";
            this.modelFile1TextBox.Size = new System.Drawing.Size(407, 20);
            this.modelFile1TextBox.TabIndex = 15;
            // 
            // ModelFacade
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.groupBox1);
            this.Name = "ModelFacade";
            this.Padding = new System.Windows.Forms.Padding(0, 13, 0, 13);
            this.Size = new System.Drawing.Size(542, 124);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox modelFile1TextBox;
        private System.Windows.Forms.TextBox modelFile2TextBox;
        private System.Windows.Forms.TextBox modelFile3TextBox;
        private System.Windows.Forms.Label modelFile3Label;
        private System.Windows.Forms.Label modelFile1Label;
        private System.Windows.Forms.Label modelFile2Label;
    }
}
