namespace Home.Object.Controls.Browser
{
    partial class ObjectBrowserControlForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( ObjectBrowserControlForm ) );
            this.m_ObjectBrowserControl = new Home.Object.Controls.Browser.ObjectBrowserControl();
            this.AbortButton = new System.Windows.Forms.Button();
            this.OpenButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_ObjectBrowserControl
            // 
            this.m_ObjectBrowserControl.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
                        | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.m_ObjectBrowserControl.Location = new System.Drawing.Point( 0, 0 );
            this.m_ObjectBrowserControl.Name = "ObjectBrowserControl";
            this.m_ObjectBrowserControl.Size = new System.Drawing.Size( 391, 501 );
            this.m_ObjectBrowserControl.TabIndex = 0;
            // 
            // AbortButton
            // 
            this.AbortButton.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.AbortButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.AbortButton.Location = new System.Drawing.Point( 223, 541 );
            this.AbortButton.Name = "AbortButton";
            this.AbortButton.Size = new System.Drawing.Size( 75, 23 );
            this.AbortButton.TabIndex = 8;
            this.AbortButton.Text = "Cancel";
            this.AbortButton.UseVisualStyleBackColor = true;
            // 
            // OpenButton
            // 
            this.OpenButton.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.OpenButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OpenButton.Location = new System.Drawing.Point( 304, 541 );
            this.OpenButton.Name = "OpenButton";
            this.OpenButton.Size = new System.Drawing.Size( 75, 23 );
            this.OpenButton.TabIndex = 7;
            this.OpenButton.Text = "Open";
            this.OpenButton.UseVisualStyleBackColor = true;
            // 
            // ObjectBrowserControlForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size( 391, 576 );
            this.Controls.Add( this.m_ObjectBrowserControl );
            this.Controls.Add( this.AbortButton );
            this.Controls.Add( this.OpenButton );
            this.MinimumSize = this.Size;
            this.Name = "ObjectBrowserControlForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Object Search";
            this.ResumeLayout( false );
        }

        private ObjectBrowserControl m_ObjectBrowserControl;
        private System.Windows.Forms.Button AbortButton;
        private System.Windows.Forms.Button OpenButton;
    }
}
