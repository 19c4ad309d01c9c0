namespace ExportWizard.OptionsForms
{
    partial class NonAvatarAnimOptionsForm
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NonAvatarAnimOptionsForm));
            this.nacToolStrip = new System.Windows.Forms.ToolStrip();
            this.nacToolStripButtonAdd = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.nacToolStripButtonShowAllJoints = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.nacFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonOK = new System.Windows.Forms.Button();
            this.nacToolStrip.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // nacToolStrip
            // 
            resources.ApplyResources(this.nacToolStrip, "nacToolStrip");
            this.nacToolStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.nacToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.nacToolStripButtonAdd,
            this.toolStripSeparator1,
            this.nacToolStripButtonShowAllJoints,
            this.toolStripSeparator2,
            this.toolStripButton1});
            this.nacToolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this.nacToolStrip.Name = "nacToolStrip";
            // 
            // nacToolStripButtonAdd
            // 
            this.nacToolStripButtonAdd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.nacToolStripButtonAdd.Image = global::ExportWizard.Properties.Resources.fc16_add;
            resources.ApplyResources(this.nacToolStripButtonAdd, "nacToolStripButtonAdd");
            this.nacToolStripButtonAdd.Name = "nacToolStripButtonAdd";
            this.nacToolStripButtonAdd.Click += new System.EventHandler(this.naccToolStripButtonAdd_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // nacToolStripButtonShowAllJoints
            // 
            this.nacToolStripButtonShowAllJoints.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.nacToolStripButtonShowAllJoints.Image = global::ExportWizard.Properties.Resources.fc16_magnifier;
            resources.ApplyResources(this.nacToolStripButtonShowAllJoints, "nacToolStripButtonShowAllJoints");
            this.nacToolStripButtonShowAllJoints.Name = "nacToolStripButtonShowAllJoints";
            this.nacToolStripButtonShowAllJoints.Click += new System.EventHandler(this.nacToolStripButtonShowAllJoints_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton1.Image = global::ExportWizard.Properties.Resources.fc16_layer_redraw;
            resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // nacFlowLayoutPanel
            // 
            resources.ApplyResources(this.nacFlowLayoutPanel, "nacFlowLayoutPanel");
            this.nacFlowLayoutPanel.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.nacFlowLayoutPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.nacFlowLayoutPanel.Name = "nacFlowLayoutPanel";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.buttonOK);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // NonAvatarAnimOptionsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.nacFlowLayoutPanel);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.nacToolStrip);
            this.Name = "NonAvatarAnimOptionsForm";
            this.nacToolStrip.ResumeLayout(false);
            this.nacToolStrip.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ToolStrip nacToolStrip;
        private System.Windows.Forms.ToolStripButton nacToolStripButtonAdd;
        private System.Windows.Forms.FlowLayoutPanel nacFlowLayoutPanel;
        private System.Windows.Forms.ToolStripButton nacToolStripButtonShowAllJoints;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
    }
}
