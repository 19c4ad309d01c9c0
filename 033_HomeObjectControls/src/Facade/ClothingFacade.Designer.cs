namespace Home.Object.Controls.Facade
{
    partial class ClothingFacade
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
            if( disposing && ( components != null ) )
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
            this.rigLabel = new System.Windows.Forms.Label();
            this.componentLabel = new System.Windows.Forms.Label();
            this.rigComboBox = new System.Windows.Forms.ComboBox();
            this.componentComboBox = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // rigLabel
            // 
            this.rigLabel.Location = new System.Drawing.Point( 5, 25 );
            this.rigLabel.Name = "rigLabel";
            this.rigLabel.Size = new System.Drawing.Size( 100, 13 );
            this.rigLabel.TabIndex = 7;
            this.rigLabel.Text = "Rig";
            // 
            // componentLabel
            // 
            this.componentLabel.Location = new System.Drawing.Point( 5, 50 );
            this.componentLabel.Name = "componentLabel";
            this.componentLabel.Size = new System.Drawing.Size( 100, 13 );
            this.componentLabel.TabIndex = 8;
            this.componentLabel.Text = "Component";
            // 
            // rigComboBox
            // 
            this.rigComboBox.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.rigComboBox.FormattingEnabled = true;
            this.rigComboBox.Location = new System.Drawing.Point( 120, 18 );
            this.rigComboBox.Name = "rigComboBox";
            this.rigComboBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.rigComboBox.Size = new System.Drawing.Size( 403, 21 );
            this.rigComboBox.TabIndex = 9;
            // 
            // componentComboBox
            // 
            this.componentComboBox.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.componentComboBox.FormattingEnabled = true;
            this.componentComboBox.Location = new System.Drawing.Point( 120, 47 );
            this.componentComboBox.Name = "componentComboBox";
            this.componentComboBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.componentComboBox.Size = new System.Drawing.Size( 403, 21 );
            this.componentComboBox.TabIndex = 10;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.groupBox1.Controls.Add( this.rigLabel );
            this.groupBox1.Controls.Add( this.componentComboBox );
            this.groupBox1.Controls.Add( this.componentLabel );
            this.groupBox1.Controls.Add( this.rigComboBox );
            this.groupBox1.Enabled = false;
            this.groupBox1.Location = new System.Drawing.Point( 5, 5 );
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.groupBox1.Size = new System.Drawing.Size( 529, 79 );
            this.groupBox1.TabIndex = 11;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Clothing";
            // 
            // ClothingFacade
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add( this.groupBox1 );
            this.Name = "ClothingFacade";
            this.Size = new System.Drawing.Size( 540, 87 );
            this.groupBox1.ResumeLayout( false );
            this.ResumeLayout( false );

        }

        #endregion

        private System.Windows.Forms.Label rigLabel;
        private System.Windows.Forms.Label componentLabel;
        private System.Windows.Forms.ComboBox rigComboBox;
        private System.Windows.Forms.ComboBox componentComboBox;
        private System.Windows.Forms.GroupBox groupBox1;
    }
}
