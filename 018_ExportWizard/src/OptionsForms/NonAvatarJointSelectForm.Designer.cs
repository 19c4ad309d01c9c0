namespace ExportWizard.OptionsForms
{
    partial class NonAvatarJointSelectForm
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
            this.nacajTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.nacajListView = new System.Windows.Forms.ListView();
            this.JointName = new System.Windows.Forms.ColumnHeader();
            this.nacajButtonTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.nacajButtonOK = new System.Windows.Forms.Button();
            this.nacajButtonCanel = new System.Windows.Forms.Button();
            this.nacajTableLayoutPanel.SuspendLayout();
            this.nacajButtonTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // nacajTableLayoutPanel
            // 
            this.nacajTableLayoutPanel.ColumnCount = 1;
            this.nacajTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.nacajTableLayoutPanel.Controls.Add(this.nacajListView, 0, 0);
            this.nacajTableLayoutPanel.Controls.Add(this.nacajButtonTableLayoutPanel, 0, 1);
            this.nacajTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.nacajTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.nacajTableLayoutPanel.Margin = new System.Windows.Forms.Padding(5);
            this.nacajTableLayoutPanel.Name = "nacajTableLayoutPanel";
            this.nacajTableLayoutPanel.RowCount = 2;
            this.nacajTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 94.5946F));
            this.nacajTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 5.405406F));
            this.nacajTableLayoutPanel.Size = new System.Drawing.Size(406, 777);
            this.nacajTableLayoutPanel.TabIndex = 0;
            // 
            // nacajListView
            // 
            this.nacajListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.JointName});
            this.nacajListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.nacajListView.FullRowSelect = true;
            this.nacajListView.GridLines = true;
            this.nacajListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.nacajListView.Location = new System.Drawing.Point(5, 5);
            this.nacajListView.Margin = new System.Windows.Forms.Padding(5);
            this.nacajListView.Name = "nacajListView";
            this.nacajListView.Size = new System.Drawing.Size(396, 725);
            this.nacajListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.nacajListView.TabIndex = 0;
            this.nacajListView.UseCompatibleStateImageBehavior = false;
            this.nacajListView.View = System.Windows.Forms.View.Details;
            // 
            // JointName
            // 
            this.JointName.Text = "Joint/Bone Name";
            this.JointName.Width = 300;
            // 
            // nacajButtonTableLayoutPanel
            // 
            this.nacajButtonTableLayoutPanel.ColumnCount = 2;
            this.nacajButtonTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.nacajButtonTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.nacajButtonTableLayoutPanel.Controls.Add(this.nacajButtonOK, 0, 0);
            this.nacajButtonTableLayoutPanel.Controls.Add(this.nacajButtonCanel, 1, 0);
            this.nacajButtonTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.nacajButtonTableLayoutPanel.Location = new System.Drawing.Point(3, 738);
            this.nacajButtonTableLayoutPanel.Name = "nacajButtonTableLayoutPanel";
            this.nacajButtonTableLayoutPanel.RowCount = 1;
            this.nacajButtonTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.nacajButtonTableLayoutPanel.Size = new System.Drawing.Size(400, 36);
            this.nacajButtonTableLayoutPanel.TabIndex = 1;
            // 
            // nacajButtonOK
            // 
            this.nacajButtonOK.Dock = System.Windows.Forms.DockStyle.Fill;
            this.nacajButtonOK.Location = new System.Drawing.Point(3, 3);
            this.nacajButtonOK.Name = "nacajButtonOK";
            this.nacajButtonOK.Size = new System.Drawing.Size(194, 30);
            this.nacajButtonOK.TabIndex = 0;
            this.nacajButtonOK.Text = "OK";
            this.nacajButtonOK.UseVisualStyleBackColor = true;
            this.nacajButtonOK.Click += new System.EventHandler(this.nacajButtonOK_Click);
            // 
            // nacajButtonCanel
            // 
            this.nacajButtonCanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.nacajButtonCanel.Location = new System.Drawing.Point(203, 3);
            this.nacajButtonCanel.Name = "nacajButtonCanel";
            this.nacajButtonCanel.Size = new System.Drawing.Size(194, 30);
            this.nacajButtonCanel.TabIndex = 1;
            this.nacajButtonCanel.Text = "Cancel";
            this.nacajButtonCanel.UseVisualStyleBackColor = true;
            this.nacajButtonCanel.Click += new System.EventHandler(this.nacajButtonCanel_Click);
            // 
            // NonAvatarJointSelectForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(406, 777);
            this.Controls.Add(this.nacajTableLayoutPanel);
            this.Name = "NonAvatarAllJointListForm";
            this.Text = "All Joint/Bone List";
            this.nacajTableLayoutPanel.ResumeLayout(false);
            this.nacajButtonTableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.TableLayoutPanel nacajTableLayoutPanel;
        private System.Windows.Forms.ListView nacajListView;
        private System.Windows.Forms.TableLayoutPanel nacajButtonTableLayoutPanel;
        private System.Windows.Forms.Button nacajButtonOK;
        private System.Windows.Forms.Button nacajButtonCanel;
        private System.Windows.Forms.ColumnHeader JointName;
    }
}
