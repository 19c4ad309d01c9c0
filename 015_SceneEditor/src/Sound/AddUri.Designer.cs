namespace SceneEditor.Sound
{
    partial class AddUri
    {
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AddUriTextBox = new System.Windows.Forms.TextBox();
            this.AddUriLabel = new System.Windows.Forms.Label();
            this.AddUriButton = new System.Windows.Forms.Button();
            this.AbortButton = new System.Windows.Forms.Button();
            this.UriValidErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.UriValidErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // AddUriTextBox
            // 
            this.AddUriTextBox.Location = new System.Drawing.Point(70, 12);
            this.AddUriTextBox.Name = "AddUriTextBox";
            this.AddUriTextBox.Size = new System.Drawing.Size(285, 20);
            this.AddUriTextBox.TabIndex = 0;
            this.AddUriTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.AddUriTextBox_Validating);
            this.AddUriTextBox.TextChanged += new System.EventHandler(this.AddUriTextBox_TextChanged);
            // 
            // AddUriLabel
            // 
            this.AddUriLabel.AutoSize = true;
            this.AddUriLabel.Location = new System.Drawing.Point(12, 15);
            this.AddUriLabel.Name = "AddUriLabel";
            this.AddUriLabel.Size = new System.Drawing.Size(51, 13);
            this.AddUriLabel.TabIndex = 1;
            this.AddUriLabel.Text = "Enter Uri:";
            // 
            // AddUriButton
            // 
            this.AddUriButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.AddUriButton.Location = new System.Drawing.Point(280, 38);
            this.AddUriButton.Name = "AddUriButton";
            this.AddUriButton.Size = new System.Drawing.Size(75, 23);
            this.AddUriButton.TabIndex = 2;
            this.AddUriButton.Text = "Add";
            this.AddUriButton.UseVisualStyleBackColor = true;
            // 
            // AbortButton
            // 
            this.AbortButton.CausesValidation = false;
            this.AbortButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.AbortButton.Location = new System.Drawing.Point(199, 38);
            this.AbortButton.Name = "AbortButton";
            this.AbortButton.Size = new System.Drawing.Size(75, 23);
            this.AbortButton.TabIndex = 3;
            this.AbortButton.Text = "Cancel";
            this.AbortButton.UseVisualStyleBackColor = true;
            this.AbortButton.Click += new System.EventHandler(this.AbortButton_Click);
            // 
            // UriValidErrorProvider
            // 
            this.UriValidErrorProvider.ContainerControl = this;
            // 
            // AddUri
            // 
            this.AcceptButton = this.AddUriButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.AbortButton;
            this.ClientSize = new System.Drawing.Size(381, 73);
            this.ControlBox = false;
            this.Controls.Add(this.AbortButton);
            this.Controls.Add(this.AddUriButton);
            this.Controls.Add(this.AddUriLabel);
            this.Controls.Add(this.AddUriTextBox);
            this.Name = "AddUri";
            this.ShowIcon = false;
            this.Text = "AddUri";
            ((System.ComponentModel.ISupportInitialize)(this.UriValidErrorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TextBox AddUriTextBox;
        private System.Windows.Forms.Label AddUriLabel;
        private System.Windows.Forms.Button AddUriButton;
        private System.Windows.Forms.Button AbortButton;
        private System.Windows.Forms.ErrorProvider UriValidErrorProvider;
    }
}
