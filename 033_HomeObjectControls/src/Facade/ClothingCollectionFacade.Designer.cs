namespace Home.Object.Controls.Facade
{
    partial class ClothingCollectionFacade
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
            this.panelItemContainer = new System.Windows.Forms.Panel();
            this.comboBoxRig = new System.Windows.Forms.ComboBox();
            this.labelRig = new System.Windows.Forms.Label();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.labelLock = new System.Windows.Forms.Label();
            this.panelMenuValidation = new System.Windows.Forms.Panel();
            this.labelMenuValidationText = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.chipEditButton = new System.Windows.Forms.Button();
            this.chipValueLabel = new System.Windows.Forms.Label();
            this.chipKeyLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.toolTipHelp = new System.Windows.Forms.ToolTip(this.components);
            this.toolTipValidation = new System.Windows.Forms.ToolTip(this.components);
            this.panel1.SuspendLayout();
            this.panelMenuValidation.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelItemContainer
            // 
            this.panelItemContainer.AutoScroll = true;
            this.panelItemContainer.BackColor = System.Drawing.SystemColors.ControlDark;
            this.panelItemContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelItemContainer.Location = new System.Drawing.Point(0, 0);
            this.panelItemContainer.Margin = new System.Windows.Forms.Padding(1);
            this.panelItemContainer.Name = "panelItemContainer";
            this.panelItemContainer.Padding = new System.Windows.Forms.Padding(1);
            this.panelItemContainer.Size = new System.Drawing.Size(447, 255);
            this.panelItemContainer.TabIndex = 2;
            this.panelItemContainer.DoubleClick += new System.EventHandler(this.panelItemContainer_DoubleClick);
            // 
            // comboBoxRig
            // 
            this.comboBoxRig.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxRig.FormattingEnabled = true;
            this.comboBoxRig.Items.AddRange(new object[] {
            "Male",
            "Female"});
            this.comboBoxRig.Location = new System.Drawing.Point(77, 14);
            this.comboBoxRig.Name = "comboBoxRig";
            this.comboBoxRig.Size = new System.Drawing.Size(130, 21);
            this.comboBoxRig.TabIndex = 3;
            // 
            // labelRig
            // 
            this.labelRig.AutoSize = true;
            this.labelRig.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelRig.Location = new System.Drawing.Point(32, 18);
            this.labelRig.Name = "labelRig";
            this.labelRig.Size = new System.Drawing.Size(30, 13);
            this.labelRig.TabIndex = 4;
            this.labelRig.Text = "Rig:";
            this.toolTipHelp.SetToolTip(this.labelRig, "The Character Component Collection Rig. All Character Components must match this.");
            // 
            // buttonAdd
            // 
            this.buttonAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonAdd.ForeColor = System.Drawing.SystemColors.Control;
            this.buttonAdd.Image = global::Home.Object.Controls.Properties.Resources.Add;
            this.buttonAdd.Location = new System.Drawing.Point(404, 3);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(42, 42);
            this.buttonAdd.TabIndex = 5;
            this.toolTipHelp.SetToolTip(this.buttonAdd, "Add new Character Component(s)");
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.labelLock);
            this.panel1.Controls.Add(this.panelMenuValidation);
            this.panel1.Controls.Add(this.chipEditButton);
            this.panel1.Controls.Add(this.chipValueLabel);
            this.panel1.Controls.Add(this.chipKeyLabel);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.comboBoxRig);
            this.panel1.Controls.Add(this.labelRig);
            this.panel1.Controls.Add(this.buttonAdd);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 255);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(447, 81);
            this.panel1.TabIndex = 7;
            // 
            // labelLock
            // 
            this.labelLock.Image = global::Home.Object.Controls.Properties.Resources.Lock;
            this.labelLock.Location = new System.Drawing.Point(7, 45);
            this.labelLock.Name = "labelLock";
            this.labelLock.Size = new System.Drawing.Size(20, 20);
            this.labelLock.TabIndex = 14;
            this.toolTipHelp.SetToolTip(this.labelLock, "Menu is locked (Custom)");
            // 
            // panelMenuValidation
            // 
            this.panelMenuValidation.BackColor = System.Drawing.SystemColors.Info;
            this.panelMenuValidation.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelMenuValidation.Controls.Add(this.labelMenuValidationText);
            this.panelMenuValidation.Controls.Add(this.label2);
            this.panelMenuValidation.Location = new System.Drawing.Point(218, 42);
            this.panelMenuValidation.Name = "panelMenuValidation";
            this.panelMenuValidation.Size = new System.Drawing.Size(151, 27);
            this.panelMenuValidation.TabIndex = 13;
            // 
            // labelMenuValidationText
            // 
            this.labelMenuValidationText.AutoEllipsis = true;
            this.labelMenuValidationText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelMenuValidationText.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelMenuValidationText.Location = new System.Drawing.Point(28, 0);
            this.labelMenuValidationText.Name = "labelMenuValidationText";
            this.labelMenuValidationText.Size = new System.Drawing.Size(121, 25);
            this.labelMenuValidationText.TabIndex = 11;
            this.labelMenuValidationText.Text = "menuValidation";
            this.labelMenuValidationText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelMenuValidationText.MouseEnter += new System.EventHandler(this.labelMenuValidationText_MouseEnter);
            // 
            // label2
            // 
            this.label2.Dock = System.Windows.Forms.DockStyle.Left;
            this.label2.Image = global::Home.Object.Controls.Properties.Resources.Error16x16;
            this.label2.Location = new System.Drawing.Point(0, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(28, 25);
            this.label2.TabIndex = 12;
            // 
            // chipEditButton
            // 
            this.chipEditButton.Location = new System.Drawing.Point(172, 41);
            this.chipEditButton.Name = "chipEditButton";
            this.chipEditButton.Size = new System.Drawing.Size(35, 28);
            this.chipEditButton.TabIndex = 10;
            this.chipEditButton.Text = "...";
            this.chipEditButton.UseVisualStyleBackColor = true;
            this.chipEditButton.Click += new System.EventHandler(this.chipEditButton_Click);
            // 
            // chipValueLabel
            // 
            this.chipValueLabel.AutoEllipsis = true;
            this.chipValueLabel.Location = new System.Drawing.Point(80, 41);
            this.chipValueLabel.Name = "chipValueLabel";
            this.chipValueLabel.Size = new System.Drawing.Size(86, 28);
            this.chipValueLabel.TabIndex = 9;
            this.chipValueLabel.Text = "Outfits Torso Legs";
            this.chipValueLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // chipKeyLabel
            // 
            this.chipKeyLabel.AutoSize = true;
            this.chipKeyLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chipKeyLabel.Location = new System.Drawing.Point(32, 49);
            this.chipKeyLabel.Name = "chipKeyLabel";
            this.chipKeyLabel.Size = new System.Drawing.Size(42, 13);
            this.chipKeyLabel.TabIndex = 8;
            this.chipKeyLabel.Text = "Menu:";
            this.toolTipHelp.SetToolTip(this.chipKeyLabel, "The Menu(s) this Collection will appear on");
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(378, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(29, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "Add";
            // 
            // toolTipHelp
            // 
            this.toolTipHelp.AutoPopDelay = 0;
            this.toolTipHelp.InitialDelay = 0;
            this.toolTipHelp.ReshowDelay = 0;
            this.toolTipHelp.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            // 
            // toolTipValidation
            // 
            this.toolTipValidation.AutomaticDelay = 0;
            this.toolTipValidation.AutoPopDelay = 30000;
            this.toolTipValidation.InitialDelay = 0;
            this.toolTipValidation.ReshowDelay = 0;
            this.toolTipValidation.ShowAlways = true;
            this.toolTipValidation.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Error;
            this.toolTipValidation.ToolTipTitle = "Validation Error";
            // 
            // ClothingCollectionFacade
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelItemContainer);
            this.Controls.Add(this.panel1);
            this.Name = "ClothingCollectionFacade";
            this.Size = new System.Drawing.Size(447, 336);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panelMenuValidation.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel panelItemContainer;
        private System.Windows.Forms.ComboBox comboBoxRig;
        private System.Windows.Forms.Label labelRig;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ToolTip toolTipHelp;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label chipValueLabel;
        private System.Windows.Forms.Label chipKeyLabel;
        private System.Windows.Forms.Button chipEditButton;
        private System.Windows.Forms.Label labelMenuValidationText;
        private System.Windows.Forms.Panel panelMenuValidation;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ToolTip toolTipValidation;
        private System.Windows.Forms.Label labelLock;
    }
}
