/*
 * Hosts an ObjectBrowser pane in a picker form whose result is the pane's selected object Uuid.
 * The designer code hands the form's progress bar and filter combo box to the pane, and setting
 * FilterComboBox makes the pane fill that box with its filters. Double-clicking the list closes
 * the form with OK only when an object is selected.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Home.Object.Search;

namespace Home.Object
{
    public class ObjectBrowserDialog : Form
    {
        private System.ComponentModel.IContainer components;
        private Label label1;
        private ComboBox ComponentFilterComboBox;
        private Button AbortButton;
        private Button OpenButton;
        private ObjectBrowser ObjectBrowserPane;
        private Label label2;
        private ProgressBar progressBar;

        /// <summary>
        /// Constructor
        /// </summary>
        public ObjectBrowserDialog()
        {
            InitializeComponent();

            // Hooks the pane's inner ListView, because double-clicks land there rather than on the
            // pane itself.
            this.ObjectBrowserPane.BrowserList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(objectBrowser1_DoubleClick);
        }

        void objectBrowser1_DoubleClick(object sender, EventArgs e)
        {
            // A double-click that leaves no selection is ignored, so the dialog stays open.
            if(this.SelectedObjectUuid != null)
	        {
                this.DialogResult = DialogResult.OK;
	            this.Close();
	        }
        }

        /// <summary>
        /// Setting this clears the list's selection, then reselects the item whose Tag equals the
        /// value.
        /// </summary>
        public Uuid SelectedObjectUuid
        { 
            get
            {
                return ObjectBrowserPane.SelectedObjectUuid;
            }
            set
            {
                ObjectBrowserPane.SelectedObjectUuid = value;
            }
        }

        private void ObjectBrowserDialog_Shown(object sender, EventArgs e)
        {
            this.ObjectBrowserPane.Focus();
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
            this.label1 = new System.Windows.Forms.Label();
            this.ComponentFilterComboBox = new System.Windows.Forms.ComboBox();
            this.AbortButton = new System.Windows.Forms.Button();
            this.OpenButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.ObjectBrowserPane = new Home.Object.ObjectBrowser();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 478);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(32, 13);
            this.label1.TabIndex = 10;
            this.label1.Text = "Filter:";
            // 
            // ComponentFilterComboBox
            // 
            this.ComponentFilterComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ComponentFilterComboBox.FormattingEnabled = true;
            this.ComponentFilterComboBox.Location = new System.Drawing.Point(53, 475);
            this.ComponentFilterComboBox.Name = "ComponentFilterComboBox";
            this.ComponentFilterComboBox.Size = new System.Drawing.Size(186, 21);
            this.ComponentFilterComboBox.TabIndex = 9;
            this.ComponentFilterComboBox.Text = "None";
            // 
            // AbortButton
            // 
            this.AbortButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.AbortButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.AbortButton.Location = new System.Drawing.Point(630, 473);
            this.AbortButton.Name = "AbortButton";
            this.AbortButton.Size = new System.Drawing.Size(75, 23);
            this.AbortButton.TabIndex = 8;
            this.AbortButton.Text = "Cancel";
            this.AbortButton.UseVisualStyleBackColor = true;
            // 
            // OpenButton
            // 
            this.OpenButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.OpenButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OpenButton.Location = new System.Drawing.Point(711, 473);
            this.OpenButton.Name = "OpenButton";
            this.OpenButton.Size = new System.Drawing.Size(75, 23);
            this.OpenButton.TabIndex = 7;
            this.OpenButton.Text = "Open";
            this.OpenButton.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(245, 478);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(108, 13);
            this.label2.TabIndex = 12;
            this.label2.Text = "Type to filter by name";
            // 
            // progressBar
            // 
            this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.progressBar.Location = new System.Drawing.Point(359, 473);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(140, 23);
            this.progressBar.TabIndex = 13;
            // 
            // ObjectBrowserPane
            // 
            this.ObjectBrowserPane.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ObjectBrowserPane.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ObjectBrowserPane.BrowserProgressBar = this.progressBar;
            this.ObjectBrowserPane.FilterComboBox = this.ComponentFilterComboBox;
            this.ObjectBrowserPane.Location = new System.Drawing.Point(16, 12);
            this.ObjectBrowserPane.Name = "objectBrowser1";
            this.ObjectBrowserPane.SelectedObjectUuid = null;
            this.ObjectBrowserPane.Size = new System.Drawing.Size(787, 455);
            this.ObjectBrowserPane.TabIndex = 11;
            // 
            // ObjectBrowserDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(815, 508);
            this.ControlBox = false;
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.ObjectBrowserPane);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ComponentFilterComboBox);
            this.Controls.Add(this.AbortButton);
            this.Controls.Add(this.OpenButton);
            this.MinimumSize = new System.Drawing.Size(705, 269);
            this.Name = "ObjectBrowserDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Object Browser";
            this.Shown += new System.EventHandler(this.ObjectBrowserDialog_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion        
    }
}
