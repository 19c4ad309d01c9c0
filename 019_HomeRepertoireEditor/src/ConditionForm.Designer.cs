namespace Home.RepertoireEditor {
    partial class ConditionForm {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose( bool disposing ) {
            if ( disposing && ( components != null ) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.conditionTypeComboBox = new System.Windows.Forms.ComboBox();
            this.conditionTypeLabel = new System.Windows.Forms.Label();
            this.sourceLabel = new System.Windows.Forms.Label();
            this.sourceTextBox = new System.Windows.Forms.TextBox();
            this.sourceTypeComboBox = new System.Windows.Forms.ComboBox();
            this.targetTypeComboBox = new System.Windows.Forms.ComboBox();
            this.targetTextBox = new System.Windows.Forms.TextBox();
            this.targetLabel = new System.Windows.Forms.Label();
            this.linkLabel = new System.Windows.Forms.Label();
            this.andRadioButton = new System.Windows.Forms.RadioButton();
            this.orRadioButton = new System.Windows.Forms.RadioButton();
            this.toolTip1 = new System.Windows.Forms.ToolTip( this.components );
            this.ComparisonLabel = new System.Windows.Forms.Label();
            this.OkButton = new System.Windows.Forms.Button();
            this.ComparisonTypeComboBox = new System.Windows.Forms.ComboBox();
            this.AbortButton = new System.Windows.Forms.Button();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // conditionTypeComboBox
            // 
            this.conditionTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.conditionTypeComboBox.FormattingEnabled = true;
            this.conditionTypeComboBox.Items.AddRange( new object[] {
            "COMPARE VALUE",
            "COMPARE REGISTER",
            "COMPARE PREVIOUS STATE",
            "COMPARE PREVIOUS BEHAVIOUR",
            "COMPARE CURRENT BEHAVIOUR",
            "COMPARE STATE AGE",
            "COMPARE BEHAVIOUR AGE",
            "COMPARE NETWORK AGE"} );
            this.conditionTypeComboBox.Location = new System.Drawing.Point( 15, 32 );
            this.conditionTypeComboBox.Name = "conditionTypeComboBox";
            this.conditionTypeComboBox.Size = new System.Drawing.Size( 204, 21 );
            this.conditionTypeComboBox.TabIndex = 0;
            // 
            // conditionTypeLabel
            // 
            this.conditionTypeLabel.AutoSize = true;
            this.conditionTypeLabel.Location = new System.Drawing.Point( 15, 12 );
            this.conditionTypeLabel.Name = "conditionTypeLabel";
            this.conditionTypeLabel.Size = new System.Drawing.Size( 78, 13 );
            this.conditionTypeLabel.TabIndex = 9;
            this.conditionTypeLabel.Text = "Condition Type";
            this.toolTip1.SetToolTip( this.conditionTypeLabel, "Select the Condition type" );
            // 
            // sourceLabel
            // 
            this.sourceLabel.AutoSize = true;
            this.sourceLabel.Location = new System.Drawing.Point( 15, 0 );
            this.sourceLabel.Name = "sourceLabel";
            this.sourceLabel.Size = new System.Drawing.Size( 41, 13 );
            this.sourceLabel.TabIndex = 11;
            this.sourceLabel.Text = "Source";
            // 
            // sourceTextBox
            // 
            this.sourceTextBox.Location = new System.Drawing.Point( 15, 16 );
            this.sourceTextBox.Name = "sourceTextBox";
            this.sourceTextBox.Size = new System.Drawing.Size( 204, 20 );
            this.sourceTextBox.TabIndex = 3;
            this.sourceTextBox.Leave += new System.EventHandler( this.sourceTextBox_Leave );
            this.sourceTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler( this.sourceTextBox_KeyPress );
            // 
            // sourceTypeComboBox
            // 
            this.sourceTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.sourceTypeComboBox.FormattingEnabled = true;
            this.sourceTypeComboBox.Items.AddRange( new object[] {
            "INTEGER",
            "FLOAT",
            "STRING",
            "BOOLEAN"} );
            this.sourceTypeComboBox.Location = new System.Drawing.Point( 15, 42 );
            this.sourceTypeComboBox.Name = "sourceTypeComboBox";
            this.sourceTypeComboBox.Size = new System.Drawing.Size( 204, 21 );
            this.sourceTypeComboBox.TabIndex = 2;
            // 
            // targetTypeComboBox
            // 
            this.targetTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.flowLayoutPanel1.SetFlowBreak( this.targetTypeComboBox, true );
            this.targetTypeComboBox.Items.AddRange( new object[] {
            "INTEGER",
            "FLOAT",
            "STRING",
            "BOOLEAN",
            "INTEGER RANGE",
            "FLOAT RANGE",
            "INTEGER SELECTION",
            "FLOAT SELECTION",
            "STRING SELECTION"} );
            this.targetTypeComboBox.Location = new System.Drawing.Point( 15, 108 );
            this.targetTypeComboBox.Name = "targetTypeComboBox";
            this.targetTypeComboBox.Size = new System.Drawing.Size( 204, 21 );
            this.targetTypeComboBox.TabIndex = 4;
            // 
            // targetTextBox
            // 
            this.targetTextBox.Location = new System.Drawing.Point( 15, 82 );
            this.targetTextBox.Name = "targetTextBox";
            this.targetTextBox.Size = new System.Drawing.Size( 204, 20 );
            this.targetTextBox.TabIndex = 5;
            this.targetTextBox.Leave += new System.EventHandler( this.targetTextBox_Leave );
            this.targetTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler( this.targetTextBox_KeyPress );
            // 
            // targetLabel
            // 
            this.targetLabel.AutoSize = true;
            this.targetLabel.Location = new System.Drawing.Point( 15, 66 );
            this.targetLabel.Name = "targetLabel";
            this.targetLabel.Size = new System.Drawing.Size( 38, 13 );
            this.targetLabel.TabIndex = 12;
            this.targetLabel.Text = "Target";
            // 
            // linkLabel
            // 
            this.linkLabel.AutoSize = true;
            this.flowLayoutPanel1.SetFlowBreak( this.linkLabel, true );
            this.linkLabel.Location = new System.Drawing.Point( 12, 132 );
            this.linkLabel.Margin = new System.Windows.Forms.Padding( 0 );
            this.linkLabel.Name = "linkLabel";
            this.linkLabel.Padding = new System.Windows.Forms.Padding( 0, 8, 0, 0 );
            this.linkLabel.Size = new System.Drawing.Size( 113, 21 );
            this.linkLabel.TabIndex = 13;
            this.linkLabel.Text = "Combine with previous";
            this.toolTip1.SetToolTip( this.linkLabel, "Selected the boolean operator used to combine this condition with the previous one at the same level" );
            // 
            // andRadioButton
            // 
            this.andRadioButton.AutoSize = true;
            this.andRadioButton.Checked = true;
            this.andRadioButton.Location = new System.Drawing.Point( 15, 158 );
            this.andRadioButton.Name = "andRadioButton";
            this.andRadioButton.Size = new System.Drawing.Size( 48, 17 );
            this.andRadioButton.TabIndex = 6;
            this.andRadioButton.TabStop = true;
            this.andRadioButton.Text = "AND";
            this.toolTip1.SetToolTip( this.andRadioButton, "Selected the boolean operator used to combine this condition with the previous one at the same level" );
            this.andRadioButton.UseVisualStyleBackColor = true;
            this.andRadioButton.CheckedChanged += new System.EventHandler( this.andRadioButton_CheckedChanged );
            // 
            // orRadioButton
            // 
            this.orRadioButton.AutoSize = true;
            this.flowLayoutPanel1.SetFlowBreak( this.orRadioButton, true );
            this.orRadioButton.Location = new System.Drawing.Point( 69, 158 );
            this.orRadioButton.Name = "orRadioButton";
            this.orRadioButton.Size = new System.Drawing.Size( 41, 17 );
            this.orRadioButton.TabIndex = 7;
            this.orRadioButton.Text = "OR";
            this.toolTip1.SetToolTip( this.orRadioButton, "Selected the boolean operator used to combine this condition with the previous one at the same level" );
            this.orRadioButton.UseVisualStyleBackColor = true;
            this.orRadioButton.CheckedChanged += new System.EventHandler( this.orRadioButton_CheckedChanged );
            // 
            // ComparisonLabel
            // 
            this.ComparisonLabel.AutoSize = true;
            this.ComparisonLabel.Location = new System.Drawing.Point( 15, 66 );
            this.ComparisonLabel.Name = "ComparisonLabel";
            this.ComparisonLabel.Size = new System.Drawing.Size( 89, 13 );
            this.ComparisonLabel.TabIndex = 10;
            this.ComparisonLabel.Text = "Comparison Type";
            this.toolTip1.SetToolTip( this.ComparisonLabel, "Select the Comparison type" );
            // 
            // OkButton
            // 
            this.OkButton.Location = new System.Drawing.Point( 15, 181 );
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size( 102, 23 );
            this.OkButton.TabIndex = 8;
            this.OkButton.Text = "OK";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new System.EventHandler( this.OkButton_Click_1 );
            // 
            // ComparisonTypeComboBox
            // 
            this.ComparisonTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComparisonTypeComboBox.FormattingEnabled = true;
            this.ComparisonTypeComboBox.Items.AddRange( new object[] {
            "EQUAL TO",
            "NOT EQUAL TO",
            "LESS THAN",
            "LESS THAN OR EQUAL TO",
            "GREATER THAN",
            "GREATER THAN OR EQUAL TO"} );
            this.ComparisonTypeComboBox.Location = new System.Drawing.Point( 15, 86 );
            this.ComparisonTypeComboBox.Name = "ComparisonTypeComboBox";
            this.ComparisonTypeComboBox.Size = new System.Drawing.Size( 204, 21 );
            this.ComparisonTypeComboBox.TabIndex = 1;
            // 
            // AbortButton
            // 
            this.flowLayoutPanel1.SetFlowBreak( this.AbortButton, true );
            this.AbortButton.Location = new System.Drawing.Point( 123, 181 );
            this.AbortButton.Name = "AbortButton";
            this.AbortButton.Size = new System.Drawing.Size( 102, 23 );
            this.AbortButton.TabIndex = 14;
            this.AbortButton.Text = "Cancel";
            this.AbortButton.UseVisualStyleBackColor = true;
            this.AbortButton.Click += new System.EventHandler( this.CancelButton_Click_1 );
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point( 0, 0 );
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add( this.conditionTypeLabel );
            this.splitContainer1.Panel1.Controls.Add( this.conditionTypeComboBox );
            this.splitContainer1.Panel1.Controls.Add( this.ComparisonTypeComboBox );
            this.splitContainer1.Panel1.Controls.Add( this.ComparisonLabel );
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add( this.flowLayoutPanel1 );
            this.splitContainer1.Size = new System.Drawing.Size( 237, 364 );
            this.splitContainer1.SplitterDistance = 116;
            this.splitContainer1.TabIndex = 15;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.Controls.Add( this.sourceLabel );
            this.flowLayoutPanel1.Controls.Add( this.sourceTextBox );
            this.flowLayoutPanel1.Controls.Add( this.sourceTypeComboBox );
            this.flowLayoutPanel1.Controls.Add( this.targetLabel );
            this.flowLayoutPanel1.Controls.Add( this.targetTextBox );
            this.flowLayoutPanel1.Controls.Add( this.targetTypeComboBox );
            this.flowLayoutPanel1.Controls.Add( this.linkLabel );
            this.flowLayoutPanel1.Controls.Add( this.andRadioButton );
            this.flowLayoutPanel1.Controls.Add( this.orRadioButton );
            this.flowLayoutPanel1.Controls.Add( this.OkButton );
            this.flowLayoutPanel1.Controls.Add( this.AbortButton );
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanel1.Location = new System.Drawing.Point( 0, 0 );
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Padding = new System.Windows.Forms.Padding( 12, 0, 0, 0 );
            this.flowLayoutPanel1.Size = new System.Drawing.Size( 237, 207 );
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // ConditionForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size( 237, 338 );
            this.Controls.Add( this.splitContainer1 );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "ConditionForm";
            this.Text = "Condition Settings";
            this.splitContainer1.Panel1.ResumeLayout( false );
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout( false );
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout( false );
            this.flowLayoutPanel1.ResumeLayout( false );
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout( false );
        }

        private System.Windows.Forms.ComboBox conditionTypeComboBox;
        private System.Windows.Forms.Label conditionTypeLabel;
        private System.Windows.Forms.Label sourceLabel;
        private System.Windows.Forms.TextBox sourceTextBox;
        private System.Windows.Forms.ComboBox sourceTypeComboBox;
        private System.Windows.Forms.ComboBox targetTypeComboBox;
        private System.Windows.Forms.TextBox targetTextBox;
        private System.Windows.Forms.Label targetLabel;
        private System.Windows.Forms.Label linkLabel;
        private System.Windows.Forms.RadioButton andRadioButton;
        private System.Windows.Forms.RadioButton orRadioButton;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button OkButton;
        private System.Windows.Forms.Label ComparisonLabel;
        private System.Windows.Forms.ComboBox ComparisonTypeComboBox;
        private System.Windows.Forms.Button AbortButton;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
    }
}
