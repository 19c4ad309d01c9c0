namespace Home.Object.Controls.Dialogs
{
    partial class ClothingMenuChooser
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.radioButtonUseDefault = new System.Windows.Forms.RadioButton();
            this.radioButtonUseCustom = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // listBox1
            // 
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Location = new System.Drawing.Point( 34, 66 );
            this.listBox1.Name = "listBox1";
            this.listBox1.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this.listBox1.Size = new System.Drawing.Size( 184, 186 );
            this.listBox1.TabIndex = 0;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.buttonCancel.Location = new System.Drawing.Point( 142, 285 );
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size( 75, 23 );
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler( this.buttonCancel_Click );
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.buttonOk.Location = new System.Drawing.Point( 61, 285 );
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size( 75, 23 );
            this.buttonOk.TabIndex = 1;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler( this.buttonOk_Click );
            // 
            // radioButtonUseDefault
            // 
            this.radioButtonUseDefault.AutoSize = true;
            this.radioButtonUseDefault.Location = new System.Drawing.Point( 15, 20 );
            this.radioButtonUseDefault.Name = "radioButtonUseDefault";
            this.radioButtonUseDefault.Size = new System.Drawing.Size( 128, 17 );
            this.radioButtonUseDefault.TabIndex = 6;
            this.radioButtonUseDefault.TabStop = true;
            this.radioButtonUseDefault.Text = "Auto-Update (Default)";
            this.radioButtonUseDefault.UseVisualStyleBackColor = true;
            // 
            // radioButtonUseCustom
            // 
            this.radioButtonUseCustom.AutoSize = true;
            this.radioButtonUseCustom.Location = new System.Drawing.Point( 15, 43 );
            this.radioButtonUseCustom.Name = "radioButtonUseCustom";
            this.radioButtonUseCustom.Size = new System.Drawing.Size( 60, 17 );
            this.radioButtonUseCustom.TabIndex = 7;
            this.radioButtonUseCustom.TabStop = true;
            this.radioButtonUseCustom.Text = "Custom";
            this.radioButtonUseCustom.UseVisualStyleBackColor = true;
            // 
            // ClothingMenuChooser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size( 228, 325 );
            this.Controls.Add( this.buttonOk );
            this.Controls.Add( this.listBox1 );
            this.Controls.Add( this.buttonCancel );
            this.Controls.Add( this.radioButtonUseCustom );
            this.Controls.Add( this.radioButtonUseDefault );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ClothingMenuChooser";
            this.Padding = new System.Windows.Forms.Padding( 5, 30, 5, 5 );
            this.ShowIcon = false;
            this.Text = "Menu Options";
            this.ResumeLayout( false );
            this.PerformLayout();
        }

        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.RadioButton radioButtonUseDefault;
        private System.Windows.Forms.RadioButton radioButtonUseCustom;
    }
}
