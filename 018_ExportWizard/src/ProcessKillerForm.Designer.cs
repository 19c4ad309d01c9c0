namespace ExportWizard
{
    partial class ProcessKillerForm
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
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.exitButton = new System.Windows.Forms.Button();
            this.killProcessesButton = new System.Windows.Forms.Button();
            this.forceDisclaimerLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Image = global::ExportWizard.Properties.Resources.Export_Wizard;
            this.label1.Location = new System.Drawing.Point(9, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(42, 43);
            this.label1.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(57, 18);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(352, 20);
            this.label2.TabIndex = 1;
            this.label2.Text = "Loading error: An export may currently be in progress.";
            // 
            // exitButton
            // 
            this.exitButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.exitButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.exitButton.Location = new System.Drawing.Point(334, 115);
            this.exitButton.Name = "exitButton";
            this.exitButton.Size = new System.Drawing.Size(75, 23);
            this.exitButton.TabIndex = 2;
            this.exitButton.Text = "Exit";
            this.exitButton.UseVisualStyleBackColor = true;
            this.exitButton.Click += new System.EventHandler(this.exitButton_Click);
            // 
            // killProcessesButton
            // 
            this.killProcessesButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.killProcessesButton.BackColor = System.Drawing.Color.Red;
            this.killProcessesButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.killProcessesButton.Location = new System.Drawing.Point(12, 115);
            this.killProcessesButton.Name = "killProcessesButton";
            this.killProcessesButton.Size = new System.Drawing.Size(114, 23);
            this.killProcessesButton.TabIndex = 3;
            this.killProcessesButton.Text = "Stop All Exports";
            this.killProcessesButton.UseVisualStyleBackColor = false;
            this.killProcessesButton.Visible = false;
            this.killProcessesButton.Click += new System.EventHandler(this.stopProcessesButton_Click);
            // 
            // forceDisclaimerLabel
            // 
            this.forceDisclaimerLabel.Location = new System.Drawing.Point(9, 93);
            this.forceDisclaimerLabel.Name = "forceDisclaimerLabel";
            this.forceDisclaimerLabel.Size = new System.Drawing.Size(174, 19);
            this.forceDisclaimerLabel.TabIndex = 4;
            this.forceDisclaimerLabel.Text = "Found 1 export process running!";
            this.forceDisclaimerLabel.Visible = false;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(57, 38);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(352, 43);
            this.label3.TabIndex = 5;
            this.label3.Text = "Please cancel the current export or wait for the export to complete.";
            // 
            // ProcessKillerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(421, 150);
            this.ControlBox = false;
            this.Controls.Add(this.label3);
            this.Controls.Add(this.forceDisclaimerLabel);
            this.Controls.Add(this.killProcessesButton);
            this.Controls.Add(this.exitButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProcessKillerForm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Export Wizard Error";
            this.TopMost = true;
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button exitButton;
        private System.Windows.Forms.Button killProcessesButton;
        private System.Windows.Forms.Label forceDisclaimerLabel;
        private System.Windows.Forms.Label label3;
    }
}
