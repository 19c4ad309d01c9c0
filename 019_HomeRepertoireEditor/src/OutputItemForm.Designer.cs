namespace Home.RepertoireEditor
{
  partial class OutputItemForm
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.ComboBox TypeComboBox;
    private System.Windows.Forms.TextBox NameTextBox;
    private System.Windows.Forms.Label NameLabel;
    private System.Windows.Forms.Label ValueTypeLabel;
    private System.Windows.Forms.ComboBox ValueTypeComboBox;
    private System.Windows.Forms.Label ValueLabel;
    private System.Windows.Forms.TextBox ValueTextBox;
    private System.Windows.Forms.ToolTip toolTip1;
    private System.Windows.Forms.Button OKButton;
    private System.Windows.Forms.Button AbortButton;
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
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.TypeComboBox = new System.Windows.Forms.ComboBox();
      this.NameTextBox = new System.Windows.Forms.TextBox();
      this.NameLabel = new System.Windows.Forms.Label();
      this.ValueTypeLabel = new System.Windows.Forms.Label();
      this.ValueTypeComboBox = new System.Windows.Forms.ComboBox();
      this.ValueLabel = new System.Windows.Forms.Label();
      this.ValueTextBox = new System.Windows.Forms.TextBox();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.OKButton = new System.Windows.Forms.Button();
      this.AbortButton = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // TypeComboBox
      // 
      this.TypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.TypeComboBox.FormattingEnabled = true;
      this.TypeComboBox.Location = new System.Drawing.Point(31, 27);
      this.TypeComboBox.Name = "TypeComboBox";
      this.TypeComboBox.Size = new System.Drawing.Size(193, 21);
      this.TypeComboBox.TabIndex = 0;
      this.TypeComboBox.SelectedIndexChanged += new System.EventHandler(this.TypeComboBox_SelectedIndexChanged);
      // 
      // NameTextBox
      // 
      this.NameTextBox.Location = new System.Drawing.Point(31, 86);
      this.NameTextBox.Name = "NameTextBox";
      this.NameTextBox.Size = new System.Drawing.Size(193, 20);
      this.NameTextBox.TabIndex = 1;
      this.NameTextBox.Leave += new System.EventHandler(this.NameTextBox_Leave);
      this.NameTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.NameTextBox_KeyPress);
      // 
      // NameLabel
      // 
      this.NameLabel.AutoSize = true;
      this.NameLabel.Location = new System.Drawing.Point(28, 65);
      this.NameLabel.Name = "NameLabel";
      this.NameLabel.Size = new System.Drawing.Size(77, 13);
      this.NameLabel.TabIndex = 2;
      this.NameLabel.Text = "Register Name";
      // 
      // ValueTypeLabel
      // 
      this.ValueTypeLabel.AutoSize = true;
      this.ValueTypeLabel.Location = new System.Drawing.Point(31, 120);
      this.ValueTypeLabel.Name = "ValueTypeLabel";
      this.ValueTypeLabel.Size = new System.Drawing.Size(61, 13);
      this.ValueTypeLabel.TabIndex = 3;
      this.ValueTypeLabel.Text = "Value Type";
      // 
      // ValueTypeComboBox
      // 
      this.ValueTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.ValueTypeComboBox.FormattingEnabled = true;
      this.ValueTypeComboBox.Location = new System.Drawing.Point(34, 141);
      this.ValueTypeComboBox.Name = "ValueTypeComboBox";
      this.ValueTypeComboBox.Size = new System.Drawing.Size(190, 21);
      this.ValueTypeComboBox.TabIndex = 4;
      // 
      // ValueLabel
      // 
      this.ValueLabel.AutoSize = true;
      this.ValueLabel.Location = new System.Drawing.Point(28, 176);
      this.ValueLabel.Name = "ValueLabel";
      this.ValueLabel.Size = new System.Drawing.Size(34, 13);
      this.ValueLabel.TabIndex = 6;
      this.ValueLabel.Text = "Value";
      // 
      // ValueTextBox
      // 
      this.ValueTextBox.Location = new System.Drawing.Point(31, 197);
      this.ValueTextBox.Name = "ValueTextBox";
      this.ValueTextBox.Size = new System.Drawing.Size(193, 20);
      this.ValueTextBox.TabIndex = 5;
      this.ValueTextBox.Leave += new System.EventHandler(this.ValueTextBox_Leave);
      this.ValueTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ValueTextBox_KeyPress);
      // 
      // OKButton
      // 
      this.OKButton.Location = new System.Drawing.Point(31, 241);
      this.OKButton.Name = "OKButton";
      this.OKButton.Size = new System.Drawing.Size(92, 23);
      this.OKButton.TabIndex = 7;
      this.OKButton.Text = "OK";
      this.OKButton.UseVisualStyleBackColor = true;
      this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
      // 
      // AbortButton
      // 
      this.AbortButton.Location = new System.Drawing.Point(132, 241);
      this.AbortButton.Name = "AbortButton";
      this.AbortButton.Size = new System.Drawing.Size(92, 23);
      this.AbortButton.TabIndex = 8;
      this.AbortButton.Text = "Cancel";
      this.AbortButton.UseVisualStyleBackColor = true;
      this.AbortButton.Click += new System.EventHandler(this.CancelButton_Click);
      // 
      // OutputItemForm
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.ClientSize = new System.Drawing.Size(259, 293);
      this.Controls.Add(this.AbortButton);
      this.Controls.Add(this.OKButton);
      this.Controls.Add(this.ValueLabel);
      this.Controls.Add(this.ValueTextBox);
      this.Controls.Add(this.ValueTypeComboBox);
      this.Controls.Add(this.ValueTypeLabel);
      this.Controls.Add(this.NameLabel);
      this.Controls.Add(this.NameTextBox);
      this.Controls.Add(this.TypeComboBox);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "OutputItemForm";
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.Text = "Item Properties";
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion
  }
}
