using System.Drawing;
using System;

namespace Home.RepertoireEditor
{   
    partial class EmoteDataForm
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
            this.AbortButton = new System.Windows.Forms.Button();
            this.EmotesFileButton = new System.Windows.Forms.Button();
            this.EmotesFileTextBox = new System.Windows.Forms.TextBox();
            this.EmotesFileLabel = new System.Windows.Forms.Label();
            this.TargetRepertoireComboBox = new System.Windows.Forms.ComboBox();
            this.TargetRepertoireLabel = new System.Windows.Forms.Label();
            this.OkButton = new System.Windows.Forms.Button();
            this.EmoteDataNameTextBox = new System.Windows.Forms.TextBox();
            this.EmoteDataNameLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // AbortButton
            // 
            this.AbortButton.Location = new System.Drawing.Point(149, 197);
            this.AbortButton.Name = "AbortButton";
            this.AbortButton.Size = new System.Drawing.Size(117, 22);
            this.AbortButton.TabIndex = 19;
            this.AbortButton.Text = "Cancel";
            this.AbortButton.UseVisualStyleBackColor = true;
            this.AbortButton.Click += new System.EventHandler(this.AbortButton_Click);
            // 
            // EmotesFileButton
            // 
            this.EmotesFileButton.Location = new System.Drawing.Point(236, 143);
            this.EmotesFileButton.Name = "EmotesFileButton";
            this.EmotesFileButton.Size = new System.Drawing.Size(30, 23);
            this.EmotesFileButton.TabIndex = 17;
            this.EmotesFileButton.Text = "...";
            this.EmotesFileButton.UseVisualStyleBackColor = true;
            this.EmotesFileButton.Click += new System.EventHandler(this.EmotesFileButton_Click);
            // 
            // EmotesFileTextBox
            // 
            this.EmotesFileTextBox.Location = new System.Drawing.Point(27, 144);
            this.EmotesFileTextBox.Name = "EmotesFileTextBox";
            this.EmotesFileTextBox.Size = new System.Drawing.Size(203, 20);
            this.EmotesFileTextBox.TabIndex = 16;
            // 
            // EmotesFileLabel
            // 
            this.EmotesFileLabel.AutoSize = true;
            this.EmotesFileLabel.Location = new System.Drawing.Point(27, 127);
            this.EmotesFileLabel.Name = "EmotesFileLabel";
            this.EmotesFileLabel.Size = new System.Drawing.Size(23, 13);
            this.EmotesFileLabel.TabIndex = 15;
            this.EmotesFileLabel.Text = "File";
            // 
            // TargetRepertoireComboBox
            // 
            this.TargetRepertoireComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.TargetRepertoireComboBox.FormattingEnabled = true;
            this.TargetRepertoireComboBox.Location = new System.Drawing.Point(27, 93);
            this.TargetRepertoireComboBox.Name = "TargetRepertoireComboBox";
            this.TargetRepertoireComboBox.Size = new System.Drawing.Size(219, 21);
            this.TargetRepertoireComboBox.TabIndex = 14;
            // 
            // TargetRepertoireLabel
            // 
            this.TargetRepertoireLabel.AutoSize = true;
            this.TargetRepertoireLabel.Location = new System.Drawing.Point(27, 76);
            this.TargetRepertoireLabel.Name = "TargetRepertoireLabel";
            this.TargetRepertoireLabel.Size = new System.Drawing.Size(90, 13);
            this.TargetRepertoireLabel.TabIndex = 13;
            this.TargetRepertoireLabel.Text = "Target Repertoire";
            // 
            // OkButton
            // 
            this.OkButton.Location = new System.Drawing.Point(27, 197);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(117, 22);
            this.OkButton.TabIndex = 18;
            this.OkButton.Text = "OK";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // EmoteDataNameTextBox
            // 
            this.EmoteDataNameTextBox.Location = new System.Drawing.Point(27, 37);
            this.EmoteDataNameTextBox.MaxLength = 32;
            this.EmoteDataNameTextBox.Name = "EmoteDataNameTextBox";
            this.EmoteDataNameTextBox.Size = new System.Drawing.Size(206, 20);
            this.EmoteDataNameTextBox.TabIndex = 12;
            // 
            // EmoteDataNameLabel
            // 
            this.EmoteDataNameLabel.AutoSize = true;
            this.EmoteDataNameLabel.Location = new System.Drawing.Point(27, 21);
            this.EmoteDataNameLabel.Name = "EmoteDataNameLabel";
            this.EmoteDataNameLabel.Size = new System.Drawing.Size(105, 13);
            this.EmoteDataNameLabel.TabIndex = 11;
            this.EmoteDataNameLabel.Text = "Name (max. 32 char)";
            // 
            // EmoteDataForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 257);
            this.Controls.Add(this.AbortButton);
            this.Controls.Add(this.EmotesFileButton);
            this.Controls.Add(this.EmotesFileTextBox);
            this.Controls.Add(this.EmotesFileLabel);
            this.Controls.Add(this.TargetRepertoireComboBox);
            this.Controls.Add(this.TargetRepertoireLabel);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.EmoteDataNameTextBox);
            this.Controls.Add(this.EmoteDataNameLabel);
            this.Name = "EmoteDataForm";
            this.Text = "EmoteDataForm";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button AbortButton;
        private System.Windows.Forms.Button EmotesFileButton;
        private System.Windows.Forms.TextBox EmotesFileTextBox;
        private System.Windows.Forms.Label EmotesFileLabel;
        private System.Windows.Forms.ComboBox TargetRepertoireComboBox;
        private System.Windows.Forms.Label TargetRepertoireLabel;
        private System.Windows.Forms.Button OkButton;
        private System.Windows.Forms.TextBox EmoteDataNameTextBox;
        private System.Windows.Forms.Label EmoteDataNameLabel;
    }
}
