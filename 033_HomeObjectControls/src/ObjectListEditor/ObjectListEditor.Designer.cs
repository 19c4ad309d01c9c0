namespace Home.Object.Controls.ObjectListEditor
{
    partial class ObjectListEditor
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.view = new System.Windows.Forms.DataGridView();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.addToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.editToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.deleteToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.undoToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.exploreToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.showExtraInfoToolStripButton = new System.Windows.Forms.ToolStripButton();
            ((System.ComponentModel.ISupportInitialize)(this.view)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // view
            // 
            this.view.AllowUserToAddRows = false;
            this.view.AllowUserToOrderColumns = true;
            this.view.AllowUserToResizeRows = false;
            this.view.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.view.BackgroundColor = System.Drawing.SystemColors.Control;
            this.view.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.view.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.SunkenHorizontal;
            this.view.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.view.ColumnHeadersVisible = false;
            this.view.Dock = System.Windows.Forms.DockStyle.Fill;
            this.view.Location = new System.Drawing.Point(0, 50);
            this.view.Name = "view";
            this.view.RowHeadersVisible = false;
            this.view.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.view.Size = new System.Drawing.Size(524, 271);
            this.view.TabIndex = 0;
            this.view.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellDoubleClick);
            // 
            // toolStrip1
            // 
            this.toolStrip1.AutoSize = false;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addToolStripButton,
            this.editToolStripButton,
            this.deleteToolStripButton,
            this.undoToolStripButton,
            this.toolStripSeparator1,
            this.exploreToolStripButton,
            this.showExtraInfoToolStripButton});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.toolStrip1.Size = new System.Drawing.Size(524, 50);
            this.toolStrip1.TabIndex = 2;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 50);
            // 
            // addToolStripButton
            // 
            this.addToolStripButton.AutoSize = false;
            this.addToolStripButton.Image = global::Home.Object.Controls.Properties.Resources.Add;
            this.addToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.addToolStripButton.Name = "addToolStripButton";
            this.addToolStripButton.Size = new System.Drawing.Size(60, 33);
            this.addToolStripButton.Text = "New";
            this.addToolStripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.addToolStripButton.ToolTipText = "Create a new object";
            this.addToolStripButton.Click += new System.EventHandler(this.addToolStripButton_Click);
            // 
            // editToolStripButton
            // 
            this.editToolStripButton.AutoSize = false;
            this.editToolStripButton.Image = global::Home.Object.Controls.Properties.Resources.Edit;
            this.editToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.editToolStripButton.Name = "editToolStripButton";
            this.editToolStripButton.Size = new System.Drawing.Size(60, 33);
            this.editToolStripButton.Text = "Edit";
            this.editToolStripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.editToolStripButton.ToolTipText = "Edit a selected object";
            this.editToolStripButton.Click += new System.EventHandler(this.editToolStripButton_Click);
            // 
            // deleteToolStripButton
            // 
            this.deleteToolStripButton.AutoSize = false;
            this.deleteToolStripButton.Image = global::Home.Object.Controls.Properties.Resources.Delete;
            this.deleteToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.deleteToolStripButton.Name = "deleteToolStripButton";
            this.deleteToolStripButton.Size = new System.Drawing.Size(60, 33);
            this.deleteToolStripButton.Text = "Delete";
            this.deleteToolStripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.deleteToolStripButton.ToolTipText = "Delete selected objects";
            this.deleteToolStripButton.Click += new System.EventHandler(this.deleteToolStripButton_Click);
            // 
            // undoToolStripButton
            // 
            this.undoToolStripButton.AutoSize = false;
            this.undoToolStripButton.Image = global::Home.Object.Controls.Properties.Resources.Undo;
            this.undoToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.undoToolStripButton.Name = "undoToolStripButton";
            this.undoToolStripButton.Size = new System.Drawing.Size(60, 33);
            this.undoToolStripButton.Text = "Undo";
            this.undoToolStripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.undoToolStripButton.ToolTipText = "Undo any changes made to selected objects";
            this.undoToolStripButton.Click += new System.EventHandler(this.undoToolStripButton_Click);
            // 
            // exploreToolStripButton
            // 
            this.exploreToolStripButton.AutoSize = false;
            this.exploreToolStripButton.Image = global::Home.Object.Controls.Properties.Resources.Explore;
            this.exploreToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.exploreToolStripButton.Name = "exploreToolStripButton";
            this.exploreToolStripButton.Size = new System.Drawing.Size(60, 33);
            this.exploreToolStripButton.Text = "Explore";
            this.exploreToolStripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.exploreToolStripButton.ToolTipText = "Explore the object's raw files";
            this.exploreToolStripButton.Click += new System.EventHandler(this.exploreToolStripButton_Click);
            // 
            // showExtraInfoToolStripButton
            // 
            this.showExtraInfoToolStripButton.AutoSize = false;
            this.showExtraInfoToolStripButton.Image = global::Home.Object.Controls.Properties.Resources.Localisation;
            this.showExtraInfoToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.showExtraInfoToolStripButton.Name = "showExtraInfoToolStripButton";
            this.showExtraInfoToolStripButton.Size = new System.Drawing.Size(60, 33);
            this.showExtraInfoToolStripButton.Text = "Extra Info";
            this.showExtraInfoToolStripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.showExtraInfoToolStripButton.ToolTipText = "Toggle viewing of extra object information.";
            this.showExtraInfoToolStripButton.Click += new System.EventHandler(this.optionsToolStripButton_Click);
            // 
            // ObjectListEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.view);
            this.Controls.Add(this.toolStrip1);
            this.Name = "ObjectListEditor";
            this.Size = new System.Drawing.Size(524, 321);
            ((System.ComponentModel.ISupportInitialize)(this.view)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.DataGridView view;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton addToolStripButton;
        private System.Windows.Forms.ToolStripButton editToolStripButton;
        private System.Windows.Forms.ToolStripButton deleteToolStripButton;
        private System.Windows.Forms.ToolStripButton undoToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton exploreToolStripButton;
        private System.Windows.Forms.ToolStripButton showExtraInfoToolStripButton;
    }
}
