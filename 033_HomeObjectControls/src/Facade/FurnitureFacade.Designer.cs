namespace Home.Object.Controls.Facade
{
    partial class FurnitureFacade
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.activeCollisionCheckBox = new System.Windows.Forms.CheckBox();
            this.activeCheckBox = new System.Windows.Forms.CheckBox();
            this.categoryLabel = new System.Windows.Forms.Label();
            this.applianceComboBox = new System.Windows.Forms.ComboBox();
            this.applianceLabel = new System.Windows.Forms.Label();
            this.categoryComboBox = new System.Windows.Forms.ComboBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.groupBox1.Controls.Add( this.groupBox2 );
            this.groupBox1.Controls.Add( this.categoryLabel );
            this.groupBox1.Controls.Add( this.applianceComboBox );
            this.groupBox1.Controls.Add( this.applianceLabel );
            this.groupBox1.Controls.Add( this.categoryComboBox );
            this.groupBox1.Location = new System.Drawing.Point( 5, 5 );
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.groupBox1.Size = new System.Drawing.Size( 413, 158 );
            this.groupBox1.TabIndex = 12;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Furniture";
            // 
            // activeCollisionCheckBox
            // 
            this.activeCollisionCheckBox.AutoSize = true;
            this.activeCollisionCheckBox.Location = new System.Drawing.Point( 36, 42 );
            this.activeCollisionCheckBox.Name = "activeCollisionCheckBox";
            this.activeCollisionCheckBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.activeCollisionCheckBox.Size = new System.Drawing.Size( 119, 17 );
            this.activeCollisionCheckBox.TabIndex = 12;
            this.activeCollisionCheckBox.Text = "Use Active Collision";
            this.activeCollisionCheckBox.UseVisualStyleBackColor = true;
            // 
            // activeCheckBox
            // 
            this.activeCheckBox.AutoSize = true;
            this.activeCheckBox.Location = new System.Drawing.Point( 16, 19 );
            this.activeCheckBox.Name = "activeCheckBox";
            this.activeCheckBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.activeCheckBox.Size = new System.Drawing.Size( 56, 17 );
            this.activeCheckBox.TabIndex = 11;
            this.activeCheckBox.Text = "Active";
            this.activeCheckBox.UseVisualStyleBackColor = true;
            // 
            // categoryLabel
            // 
            this.categoryLabel.Location = new System.Drawing.Point( 5, 25 );
            this.categoryLabel.Name = "categoryLabel";
            this.categoryLabel.Size = new System.Drawing.Size( 100, 13 );
            this.categoryLabel.TabIndex = 7;
            this.categoryLabel.Text = "Category";
            // 
            // applianceComboBox
            // 
            this.applianceComboBox.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.applianceComboBox.DropDownHeight = 400;
            this.applianceComboBox.FormattingEnabled = true;
            this.applianceComboBox.IntegralHeight = false;
            this.applianceComboBox.Location = new System.Drawing.Point( 120, 47 );
            this.applianceComboBox.Name = "applianceComboBox";
            this.applianceComboBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.applianceComboBox.Size = new System.Drawing.Size( 287, 21 );
            this.applianceComboBox.TabIndex = 10;
            // 
            // applianceLabel
            // 
            this.applianceLabel.Location = new System.Drawing.Point( 5, 50 );
            this.applianceLabel.Name = "applianceLabel";
            this.applianceLabel.Size = new System.Drawing.Size( 100, 13 );
            this.applianceLabel.TabIndex = 8;
            this.applianceLabel.Text = "Appliance";
            // 
            // categoryComboBox
            // 
            this.categoryComboBox.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.categoryComboBox.DropDownHeight = 400;
            this.categoryComboBox.FormattingEnabled = true;
            this.categoryComboBox.IntegralHeight = false;
            this.categoryComboBox.Location = new System.Drawing.Point( 120, 18 );
            this.categoryComboBox.Name = "categoryComboBox";
            this.categoryComboBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.categoryComboBox.Size = new System.Drawing.Size( 287, 21 );
            this.categoryComboBox.TabIndex = 9;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.groupBox2.Controls.Add( this.activeCheckBox );
            this.groupBox2.Controls.Add( this.activeCollisionCheckBox );
            this.groupBox2.Location = new System.Drawing.Point( 120, 74 );
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.groupBox2.Size = new System.Drawing.Size( 287, 73 );
            this.groupBox2.TabIndex = 13;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Active";
            // 
            // FurnitureFacade
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add( this.groupBox1 );
            this.Name = "FurnitureFacade";
            this.Size = new System.Drawing.Size( 422, 166 );
            this.groupBox1.ResumeLayout( false );
            this.groupBox2.ResumeLayout( false );
            this.groupBox2.PerformLayout();
            this.ResumeLayout( false );

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label categoryLabel;
        private System.Windows.Forms.ComboBox applianceComboBox;
        private System.Windows.Forms.Label applianceLabel;
        private System.Windows.Forms.ComboBox categoryComboBox;
        private System.Windows.Forms.CheckBox activeCheckBox;
        private System.Windows.Forms.CheckBox activeCollisionCheckBox;
        private System.Windows.Forms.GroupBox groupBox2;


    }
}
