using System;
using System.Drawing;
using System.Windows.Forms;

namespace ConfigurationManager
{
    partial class ConfigurationForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
        /// This method InitializeComponent should not be modified.
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigurationForm));
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.projectComboBox = new System.Windows.Forms.ComboBox();
            this.projectButton = new System.Windows.Forms.Button();
            this.proceedButton = new System.Windows.Forms.Button();
            this.copyFilesButton = new System.Windows.Forms.Button();
            this.descLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // projectComboBox
            // 
            this.projectComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.projectComboBox.FormattingEnabled = true;
            this.projectComboBox.Location = new System.Drawing.Point(12, 46);
            this.projectComboBox.Name = "projectComboBox";
            this.projectComboBox.Size = new System.Drawing.Size(204, 21);
            this.projectComboBox.TabIndex = 3;
            this.projectComboBox.SelectedValueChanged += new System.EventHandler(this.projectComboBox_SelectedValueChanged);
            this.projectComboBox.TextChanged += new System.EventHandler(this.projectComboBox_TextChanged);
            // 
            // projectButton
            // 
            this.projectButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.projectButton.Location = new System.Drawing.Point(222, 46);
            this.projectButton.Name = "projectButton";
            this.projectButton.Size = new System.Drawing.Size(30, 21);
            this.projectButton.TabIndex = 4;
            this.projectButton.Text = "...";
            this.projectButton.UseVisualStyleBackColor = true;
            this.projectButton.Click += new System.EventHandler(this.projectButton_Click);
            // 
            // proceedButton
            // 
            this.proceedButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.proceedButton.Enabled = false;
            this.proceedButton.Location = new System.Drawing.Point(173, 97);
            this.proceedButton.Name = "proceedButton";
            this.proceedButton.Size = new System.Drawing.Size(79, 23);
            this.proceedButton.TabIndex = 11;
            this.proceedButton.Text = "Next";
            this.proceedButton.UseVisualStyleBackColor = true;
            this.proceedButton.Click += new System.EventHandler(this.proceedButton_Click);
            // 
            // copyFilesButton
            // 
            this.copyFilesButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.copyFilesButton.Location = new System.Drawing.Point(12, 97);
            this.copyFilesButton.Name = "copyFilesButton";
            this.copyFilesButton.Size = new System.Drawing.Size(79, 23);
            this.copyFilesButton.TabIndex = 31;
            this.copyFilesButton.Text = "Options ...";
            this.copyFilesButton.UseVisualStyleBackColor = true;
            this.copyFilesButton.Click += new System.EventHandler(this.copyFilesButton_Click);
            // 
            // descLabel
            // 
            this.descLabel.AutoSize = true;
            this.descLabel.Location = new System.Drawing.Point(12, 18);
            this.descLabel.Name = "descLabel";
            this.descLabel.Size = new System.Drawing.Size(174, 13);
            this.descLabel.TabIndex = 33;
            this.descLabel.Text = "Select the project path to switch to:";
            // 
            // ConfigurationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(264, 132);
            this.Controls.Add(this.descLabel);
            this.Controls.Add(this.copyFilesButton);
            this.Controls.Add(this.proceedButton);
            this.Controls.Add(this.projectButton);
            this.Controls.Add(this.projectComboBox);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(280, 170);
            this.Name = "ConfigurationForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Configuration Manager";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private ImageList imageList1;
        private ComboBox projectComboBox;
        private Button projectButton;
        private Button proceedButton;
        private Button copyFilesButton;
        private Label descLabel;

    }
}
