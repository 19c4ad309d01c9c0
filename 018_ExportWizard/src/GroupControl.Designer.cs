namespace ExportWizard
{
    partial class GroupControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkBox = new System.Windows.Forms.CheckBox();
            this.optionsButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // checkBox
            // 
            this.checkBox.AutoSize = true;
            this.checkBox.Dock = System.Windows.Forms.DockStyle.Left;
            this.checkBox.Location = new System.Drawing.Point( 0, 0 );
            this.checkBox.Name = "checkBox";
            this.checkBox.Size = new System.Drawing.Size( 81, 23 );
            this.checkBox.TabIndex = 0;
            this.checkBox.Text = "groupName";
            this.checkBox.UseVisualStyleBackColor = true;
            // 
            // optionsButton
            // 
            this.optionsButton.Dock = System.Windows.Forms.DockStyle.Right;
            this.optionsButton.Location = new System.Drawing.Point( 253, 0 );
            this.optionsButton.Name = "optionsButton";
            this.optionsButton.Size = new System.Drawing.Size( 39, 23 );
            this.optionsButton.TabIndex = 1;
            this.optionsButton.Text = "...";
            this.optionsButton.UseVisualStyleBackColor = true;
            // 
            // GroupControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.optionsButton );
            this.Controls.Add( this.checkBox );
            this.Name = "GroupControl";
            this.Size = new System.Drawing.Size( 292, 23 );
            this.ResumeLayout( false );
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.CheckBox checkBox;
        private System.Windows.Forms.Button optionsButton;
    }
}
