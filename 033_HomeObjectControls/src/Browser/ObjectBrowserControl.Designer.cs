namespace Home.Object.Controls.Browser
{
    partial class ObjectBrowserControl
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
            this.SuspendLayout();
            this.HowToSearchPane = new Home.Object.Search.Views.HowToSearch();
            this.ObjectBrowserPane = new Home.Object.Search.Views.ObjectsView();
            // 
            // ObjectBrowserPane
            // 
            this.ObjectBrowserPane.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ObjectBrowserPane.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectBrowserPane.Location = new System.Drawing.Point( 0, 50 );
            this.ObjectBrowserPane.Name = "ObjectBrowserPane";
            this.ObjectBrowserPane.Size = new System.Drawing.Size( 290, 383 );
            this.ObjectBrowserPane.TabIndex = 0;
            // 
            // HowToSearchPane
            // 
            this.HowToSearchPane.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.HowToSearchPane.Dock = System.Windows.Forms.DockStyle.Fill;
            this.HowToSearchPane.Location = new System.Drawing.Point( 0, 50 );
            this.HowToSearchPane.Name = "HowToSearchPane1";
            this.HowToSearchPane.Size = new System.Drawing.Size( 290, 383 );
            this.HowToSearchPane.TabIndex = 1;
            // 
            // SearchController
            // 
            this.SearchController = new Home.Object.Search.Controllers.SearchController();
            this.SearchController.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.SearchController.Location = new System.Drawing.Point( 0, 0 );
            this.SearchController.Size = new System.Drawing.Size( 300, 145 );
            this.SearchController.Dock = System.Windows.Forms.DockStyle.Bottom;
            // 
            // ObjectBrowserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ObjectBrowserControl";
            this.Size = new System.Drawing.Size( 265, 352 );
            this.ResumeLayout( false );
            this.Controls.Add( this.HowToSearchPane );
            this.Controls.Add( this.ObjectBrowserPane );
            this.Controls.Add( this.SearchController );
        }

        private Home.Object.Search.Views.ObjectsView ObjectBrowserPane;
        private Home.Object.Search.Controllers.SearchController SearchController;
        private Home.Object.Search.Views.HowToSearch HowToSearchPane;
    }
}
