namespace Home.Object.Controls.Facade
{
    partial class MapView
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
            this.mapNameLabel = new System.Windows.Forms.Label();
            this.texturePathDropDown = new System.Windows.Forms.ComboBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // mapNameLabel
            // 
            this.mapNameLabel.Location = new System.Drawing.Point(24, 5);
            this.mapNameLabel.Name = "mapNameLabel";
            this.mapNameLabel.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.mapNameLabel.Size = new System.Drawing.Size(81, 13);
            this.mapNameLabel.TabIndex = 6;
            this.mapNameLabel.Text = "colourMap";
            // 
            // texturePathDropDown
            // 
            this.texturePathDropDown.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.texturePathDropDown.DropDownHeight = 700;
            this.texturePathDropDown.DropDownStyle = System.Windows.Forms.ComboBoxStyle.Simple;
            this.texturePathDropDown.FormattingEnabled = true;
            this.texturePathDropDown.IntegralHeight = false;
            this.texturePathDropDown.Location = new System.Drawing.Point(111, 0);
            this.texturePathDropDown.Name = "texturePathDropDown";
            this.texturePathDropDown.Size = new System.Drawing.Size(308, 21);
            this.texturePathDropDown.TabIndex = 7;
            // 
            // browseButton
            // 
            this.browseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.browseButton.Location = new System.Drawing.Point(425, 1);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(42, 20);
            this.browseButton.TabIndex = 8;
            this.browseButton.Text = "...";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // MapView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.texturePathDropDown);
            this.Controls.Add(this.mapNameLabel);
            this.Name = "MapView";
            this.Size = new System.Drawing.Size(470, 24);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label mapNameLabel;
        private System.Windows.Forms.ComboBox texturePathDropDown;
        private System.Windows.Forms.Button browseButton;
    }
}
