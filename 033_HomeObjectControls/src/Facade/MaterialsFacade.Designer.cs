namespace Home.Object.Controls.Facade
{
    partial class MaterialsFacade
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
            this.components = new System.ComponentModel.Container();
            this.fixPanel = new System.Windows.Forms.Panel();
            this.button1 = new System.Windows.Forms.Button();
            this.fullCopyButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip2 = new System.Windows.Forms.ToolTip(this.components);
            this.templateStructure = new Home.Object.Controls.Facade.MaterialStructureFacade();
            this.variationStructure = new Home.Object.Controls.Facade.MaterialStructureFacade();
            this.fixPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // fixPanel
            // 
            this.fixPanel.Controls.Add(this.button1);
            this.fixPanel.Controls.Add(this.fullCopyButton);
            this.fixPanel.Controls.Add(this.label2);
            this.fixPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.fixPanel.Location = new System.Drawing.Point(0, 80);
            this.fixPanel.Name = "fixPanel";
            this.fixPanel.Padding = new System.Windows.Forms.Padding(10);
            this.fixPanel.Size = new System.Drawing.Size(543, 62);
            this.fixPanel.TabIndex = 2;
            // 
            // button1
            // 
            this.button1.Dock = System.Windows.Forms.DockStyle.Right;
            this.button1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.button1.ForeColor = System.Drawing.Color.Red;
            this.button1.Location = new System.Drawing.Point(423, 10);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(110, 42);
            this.button1.TabIndex = 3;
            this.button1.Text = "Update Materials Only";
            this.toolTip2.SetToolTip(this.button1, "Update the object with the materials from the Maya Model Template but leave the " +
                    "textures");
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click_1);
            // 
            // fullCopyButton
            // 
            this.fullCopyButton.Dock = System.Windows.Forms.DockStyle.Left;
            this.fullCopyButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.fullCopyButton.ForeColor = System.Drawing.Color.Red;
            this.fullCopyButton.Location = new System.Drawing.Point(10, 10);
            this.fullCopyButton.Name = "fullCopyButton";
            this.fullCopyButton.Size = new System.Drawing.Size(110, 42);
            this.fullCopyButton.TabIndex = 0;
            this.fullCopyButton.Text = "Update Materials and Textures";
            this.toolTip1.SetToolTip(this.fullCopyButton, "Update the object with the materials and textures from the Maya Model Template");
            this.fullCopyButton.UseVisualStyleBackColor = true;
            this.fullCopyButton.Click += new System.EventHandler(this.updateVariation_Click_1);
            // 
            // label2
            // 
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Font = new System.Drawing.Font("Wingdings 3", 27.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.label2.Location = new System.Drawing.Point(10, 10);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(523, 42);
            this.label2.TabIndex = 2;
            this.label2.Text = "Ç";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Location = new System.Drawing.Point(0, 50);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(543, 13);
            this.label1.TabIndex = 3;
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.checkBox1.Location = new System.Drawing.Point(0, 63);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(543, 17);
            this.checkBox1.TabIndex = 5;
            this.checkBox1.Text = "Update From Maya Model Template";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // templateStructure
            // 
            this.templateStructure.AutoSize = true;
            this.templateStructure.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.templateStructure.Dock = System.Windows.Forms.DockStyle.Top;
            this.templateStructure.Enabled = false;
            this.templateStructure.Location = new System.Drawing.Point(0, 142);
            this.templateStructure.Name = "templateStructure";
            this.templateStructure.Padding = new System.Windows.Forms.Padding(3);
            this.templateStructure.Size = new System.Drawing.Size(543, 16);
            this.templateStructure.TabIndex = 4;
            // 
            // variationStructure
            // 
            this.variationStructure.AutoSize = true;
            this.variationStructure.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.variationStructure.Dock = System.Windows.Forms.DockStyle.Top;
            this.variationStructure.Location = new System.Drawing.Point(0, 0);
            this.variationStructure.MinimumSize = new System.Drawing.Size(50, 50);
            this.variationStructure.Name = "variationStructure";
            this.variationStructure.Padding = new System.Windows.Forms.Padding(3);
            this.variationStructure.Size = new System.Drawing.Size(543, 50);
            this.variationStructure.TabIndex = 0;
            // 
            // MaterialsFacade
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.templateStructure);
            this.Controls.Add(this.fixPanel);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.variationStructure);
            this.Name = "MaterialsFacade";
            this.Size = new System.Drawing.Size(543, 246);
            this.fixPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private MaterialStructureFacade variationStructure;
        private System.Windows.Forms.Panel fixPanel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button fullCopyButton;
        private MaterialStructureFacade templateStructure;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ToolTip toolTip2;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
