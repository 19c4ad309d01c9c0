namespace HomeTable
{
    partial class HomeTable
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_gbOptions = new System.Windows.Forms.GroupBox();
            this.m_cbTopMost = new System.Windows.Forms.CheckBox();
            this.m_cbFilter = new System.Windows.Forms.ComboBox();
            this.m_lFilter = new System.Windows.Forms.Label();
            this.m_lvTable = new System.Windows.Forms.ListView();
            this.m_gbOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_gbOptions
            // 
            this.m_gbOptions.Controls.Add(this.m_cbTopMost);
            this.m_gbOptions.Controls.Add(this.m_cbFilter);
            this.m_gbOptions.Controls.Add(this.m_lFilter);
            this.m_gbOptions.Location = new System.Drawing.Point(0, 0);
            this.m_gbOptions.Name = "m_gbOptions";
            this.m_gbOptions.Size = new System.Drawing.Size(227, 40);
            this.m_gbOptions.TabIndex = 0;
            this.m_gbOptions.TabStop = false;
            this.m_gbOptions.Text = "Options";
            // 
            // m_cbTopMost
            // 
            this.m_cbTopMost.AutoSize = true;
            this.m_cbTopMost.Location = new System.Drawing.Point(149, 16);
            this.m_cbTopMost.Name = "m_cbTopMost";
            this.m_cbTopMost.Size = new System.Drawing.Size(71, 17);
            this.m_cbTopMost.TabIndex = 2;
            this.m_cbTopMost.Text = "Top Most";
            this.m_cbTopMost.UseVisualStyleBackColor = true;
            this.m_cbTopMost.CheckedChanged += new System.EventHandler(this.m_cbTopMost_CheckedChanged);
            // 
            // m_cbFilter
            // 
            this.m_cbFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cbFilter.FormattingEnabled = true;
            this.m_cbFilter.Items.AddRange(new object[] {
            "No Filter"});
            this.m_cbFilter.Location = new System.Drawing.Point(50, 12);
            this.m_cbFilter.Name = "m_cbFilter";
            this.m_cbFilter.Size = new System.Drawing.Size(93, 21);
            this.m_cbFilter.TabIndex = 1;
            this.m_cbFilter.SelectedIndexChanged += new System.EventHandler(this.m_cbFilter_SelectedIndexChanged);
            // 
            // m_lFilter
            // 
            this.m_lFilter.AutoSize = true;
            this.m_lFilter.Location = new System.Drawing.Point(12, 16);
            this.m_lFilter.Name = "m_lFilter";
            this.m_lFilter.Size = new System.Drawing.Size(32, 13);
            this.m_lFilter.TabIndex = 0;
            this.m_lFilter.Text = "Filter:";
            // 
            // m_lvTable
            // 
            this.m_lvTable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_lvTable.FullRowSelect = true;
            this.m_lvTable.GridLines = true;
            this.m_lvTable.HideSelection = false;
            this.m_lvTable.Location = new System.Drawing.Point(0, 46);
            this.m_lvTable.Name = "m_lvTable";
            this.m_lvTable.Size = new System.Drawing.Size(555, 378);
            this.m_lvTable.TabIndex = 1;
            this.m_lvTable.UseCompatibleStateImageBehavior = false;
            this.m_lvTable.View = System.Windows.Forms.View.Details;
            this.m_lvTable.SelectedIndexChanged += new System.EventHandler(this.m_lvTable_SelectedIndexChanged);
            // 
            // HomeTable
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(555, 424);
            this.Controls.Add(this.m_lvTable);
            this.Controls.Add(this.m_gbOptions);
            this.Name = "HomeTable";
            this.Text = "Home Table";
            this.m_gbOptions.ResumeLayout(false);
            this.m_gbOptions.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox m_gbOptions;
        private System.Windows.Forms.Label m_lFilter;
        private System.Windows.Forms.CheckBox m_cbTopMost;
        private System.Windows.Forms.ComboBox m_cbFilter;
        private System.Windows.Forms.ListView m_lvTable;
    }
}
