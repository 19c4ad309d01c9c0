namespace ModelComponentEditor
{
    partial class ComponentControl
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.componentNameTextBox = new System.Windows.Forms.TextBox();
            this.componentBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.lod1CheckBox = new System.Windows.Forms.CheckBox();
            this.lodIndexBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.lod2CheckBox = new System.Windows.Forms.CheckBox();
            this.lod3CheckBox = new System.Windows.Forms.CheckBox();
            this.materialsPanel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.componentBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lodIndexBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // componentNameTextBox
            // 
            this.componentNameTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.componentBindingSource, "Name", true));
            this.componentNameTextBox.Location = new System.Drawing.Point(3, 3);
            this.componentNameTextBox.Name = "componentNameTextBox";
            this.componentNameTextBox.Size = new System.Drawing.Size(257, 20);
            this.componentNameTextBox.TabIndex = 0;
            // 
            // componentBindingSource
            // 
            this.componentBindingSource.DataSource = typeof(CharacterComponent.Component);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(294, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(66, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "LOD Levels:";
            // 
            // lod1CheckBox
            // 
            this.lod1CheckBox.AutoSize = true;
            this.lod1CheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.lodIndexBindingSource, "LodEnabled1", true));
            this.lod1CheckBox.Location = new System.Drawing.Point(366, 5);
            this.lod1CheckBox.Name = "lod1CheckBox";
            this.lod1CheckBox.Size = new System.Drawing.Size(32, 17);
            this.lod1CheckBox.TabIndex = 2;
            this.lod1CheckBox.Text = "1";
            this.lod1CheckBox.UseVisualStyleBackColor = true;
            // 
            // lodIndexBindingSource
            // 
            this.lodIndexBindingSource.DataSource = typeof(CharacterComponent.LodIndex);
            // 
            // lod2CheckBox
            // 
            this.lod2CheckBox.AutoSize = true;
            this.lod2CheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.lodIndexBindingSource, "LodEnabled2", true));
            this.lod2CheckBox.Location = new System.Drawing.Point(404, 5);
            this.lod2CheckBox.Name = "lod2CheckBox";
            this.lod2CheckBox.Size = new System.Drawing.Size(32, 17);
            this.lod2CheckBox.TabIndex = 3;
            this.lod2CheckBox.Text = "2";
            this.lod2CheckBox.UseVisualStyleBackColor = true;
            // 
            // lod3CheckBox
            // 
            this.lod3CheckBox.AutoSize = true;
            this.lod3CheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.lodIndexBindingSource, "LodEnabled3", true));
            this.lod3CheckBox.Location = new System.Drawing.Point(442, 5);
            this.lod3CheckBox.Name = "lod3CheckBox";
            this.lod3CheckBox.Size = new System.Drawing.Size(32, 17);
            this.lod3CheckBox.TabIndex = 4;
            this.lod3CheckBox.Text = "3";
            this.lod3CheckBox.UseVisualStyleBackColor = true;
            // 
            // materialsPanel
            // 
            this.materialsPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.materialsPanel.AutoSize = true;
            this.materialsPanel.Location = new System.Drawing.Point(69, 29);
            this.materialsPanel.Name = "materialsPanel";
            this.materialsPanel.Size = new System.Drawing.Size(405, 86);
            this.materialsPanel.TabIndex = 5;
            // 
            // ComponentControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.materialsPanel);
            this.Controls.Add(this.lod3CheckBox);
            this.Controls.Add(this.lod2CheckBox);
            this.Controls.Add(this.lod1CheckBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.componentNameTextBox);
            this.Name = "ComponentControl";
            this.Size = new System.Drawing.Size(477, 118);
            ((System.ComponentModel.ISupportInitialize)(this.componentBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lodIndexBindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox componentNameTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox lod1CheckBox;
        private System.Windows.Forms.CheckBox lod2CheckBox;
        private System.Windows.Forms.CheckBox lod3CheckBox;
        private System.Windows.Forms.Panel materialsPanel;
        private System.Windows.Forms.BindingSource componentBindingSource;
        private System.Windows.Forms.BindingSource lodIndexBindingSource;
    }
}
