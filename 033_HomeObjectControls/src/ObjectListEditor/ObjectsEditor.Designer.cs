namespace Home.Object.Controls.ObjectListEditor
{
    partial class ObjectsEditor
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
            this.components = new System.ComponentModel.Container();
            this.mayaInfoPanel = new System.Windows.Forms.Panel();
            this.roundedPanel1 = new Home.Editors.RoundedPanel();
            this.modelTemplateTextBox = new System.Windows.Forms.TextBox();
            this.mayaFileTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.addButton = new System.Windows.Forms.Button();
            this.editContainer = new System.Windows.Forms.Panel();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.mayaInfoPanel.SuspendLayout();
            this.roundedPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mayaInfoPanel
            // 
            this.mayaInfoPanel.BackColor = System.Drawing.SystemColors.ControlDark;
            this.mayaInfoPanel.Controls.Add(this.roundedPanel1);
            this.mayaInfoPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.mayaInfoPanel.Location = new System.Drawing.Point(3, 3);
            this.mayaInfoPanel.Name = "mayaInfoPanel";
            this.mayaInfoPanel.Size = new System.Drawing.Size(821, 121);
            this.mayaInfoPanel.TabIndex = 9;
            // 
            // roundedPanel1
            // 
            this.roundedPanel1.BackColor = System.Drawing.SystemColors.Control;
            this.roundedPanel1.Controls.Add(this.modelTemplateTextBox);
            this.roundedPanel1.Controls.Add(this.mayaFileTextBox);
            this.roundedPanel1.Controls.Add(this.label1);
            this.roundedPanel1.Controls.Add(this.addButton);
            this.roundedPanel1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.roundedPanel1.Location = new System.Drawing.Point(25, 29);
            this.roundedPanel1.Name = "roundedPanel1";
            this.roundedPanel1.RoundRadius = 25;
            this.roundedPanel1.Size = new System.Drawing.Size(670, 92);
            this.roundedPanel1.TabIndex = 11;
            // 
            // modelTemplateTextBox
            // 
            this.modelTemplateTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.modelTemplateTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.modelTemplateTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.modelTemplateTextBox.Location = new System.Drawing.Point(650, 61);
            this.modelTemplateTextBox.Name = "modelTemplateTextBox";
            this.modelTemplateTextBox.Size = new System.Drawing.Size(10, 22);
            this.modelTemplateTextBox.TabIndex = 15;
            this.modelTemplateTextBox.Text = "male01_headphones_male01_headphone";
            this.modelTemplateTextBox.Visible = false;
            // 
            // mayaFileTextBox
            // 
            this.mayaFileTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.mayaFileTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.mayaFileTextBox.Enabled = false;
            this.mayaFileTextBox.Location = new System.Drawing.Point(45, 49);
            this.mayaFileTextBox.Multiline = true;
            this.mayaFileTextBox.Name = "mayaFileTextBox";
            this.mayaFileTextBox.ReadOnly = true;
            this.mayaFileTextBox.Size = new System.Drawing.Size(472, 31);
            this.mayaFileTextBox.TabIndex = 13;
            this.mayaFileTextBox.Text = "characters_v2/male/male01/headphones/male01_headphones_male01_headphone.mdl  ";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.SystemColors.Control;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label1.Location = new System.Drawing.Point(40, 23);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(167, 25);
            this.label1.TabIndex = 11;
            this.label1.Text = "Model Template";
            // 
            // addButton
            // 
            this.addButton.BackColor = System.Drawing.SystemColors.Control;
            this.addButton.FlatAppearance.BorderSize = 0;
            this.addButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.addButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.addButton.ForeColor = System.Drawing.SystemColors.ControlText;
            this.addButton.Image = global::Home.Object.Controls.Properties.Resources.Add;
            this.addButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.addButton.Location = new System.Drawing.Point(522, 26);
            this.addButton.Name = "addButton";
            this.addButton.Padding = new System.Windows.Forms.Padding(3);
            this.addButton.Size = new System.Drawing.Size(126, 41);
            this.addButton.TabIndex = 6;
            this.addButton.Text = " Add Object";
            this.addButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.toolTip1.SetToolTip(this.addButton, "Add a new object that references this model template");
            this.addButton.UseVisualStyleBackColor = false;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // editContainer
            // 
            this.editContainer.AutoScroll = true;
            this.editContainer.BackColor = System.Drawing.SystemColors.ControlDark;
            this.editContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.editContainer.Location = new System.Drawing.Point(3, 124);
            this.editContainer.Name = "editContainer";
            this.editContainer.Size = new System.Drawing.Size(821, 508);
            this.editContainer.TabIndex = 10;
            // 
            // ObjectsEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.editContainer);
            this.Controls.Add(this.mayaInfoPanel);
            this.Name = "ObjectsEditor";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.Size = new System.Drawing.Size(827, 635);
            this.mayaInfoPanel.ResumeLayout(false);
            this.roundedPanel1.ResumeLayout(false);
            this.roundedPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel mayaInfoPanel;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Panel editContainer;
        private Home.Editors.RoundedPanel roundedPanel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.TextBox mayaFileTextBox;
        private System.Windows.Forms.TextBox modelTemplateTextBox;
    }
}
