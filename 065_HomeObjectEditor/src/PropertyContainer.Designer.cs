namespace Home.ObjectEditor
{
    public class PropertyContainer : System.Windows.Forms.UserControl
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
            this.MainPropertyGrid = new Home.ObjectEditor.ObjectPropertyGrid();
            this.localisationSettings1 = new Home.ObjectEditor.LocalisationSettings();
            this.SuspendLayout();
            // 
            // MainPropertyGrid
            // 
            this.MainPropertyGrid.BackColor = System.Drawing.SystemColors.Control;
            this.MainPropertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainPropertyGrid.HelpVisible = true;
            this.MainPropertyGrid.Location = new System.Drawing.Point(0, 0);
            this.MainPropertyGrid.Name = "MainPropertyGrid";
            this.MainPropertyGrid.Size = new System.Drawing.Size(534, 468);
            this.MainPropertyGrid.TabIndex = 0;
            this.MainPropertyGrid.ToolbarVisible = false;
            // 
            // localisationSettings1
            // 
            this.localisationSettings1.BackColor = System.Drawing.SystemColors.Window;
            this.localisationSettings1.Location = new System.Drawing.Point(0, 0);
            this.localisationSettings1.Name = "localisationSettings1";
            this.localisationSettings1.Size = new System.Drawing.Size(248, 39);
            this.localisationSettings1.TabIndex = 1;
            this.localisationSettings1.Visible = false;
            // 
            // PropertyContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.localisationSettings1);
            this.Controls.Add(this.MainPropertyGrid);
            this.Name = "Properties";
            this.Size = new System.Drawing.Size(534, 468);
            this.Resize += new System.EventHandler(this.PropertyContainer_Resize);
            this.ResumeLayout(false);

        }

        #endregion

        public PropertyContainer()
        {
            InitializeComponent();
        }

        public ObjectPropertyGrid Properties
        {
            get { return MainPropertyGrid; }
        }

        public LocalisationSettings ObjectLocalisationSettings
        {
            get { return localisationSettings1; }
        }

        private void PropertyContainer_Resize(object sender, System.EventArgs e)
        {
        }

        private ObjectPropertyGrid MainPropertyGrid;
        private LocalisationSettings localisationSettings1;
    }
}
