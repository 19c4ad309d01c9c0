using System.Drawing;
using System.Windows.Forms;

namespace ExportWizard
{
	partial class MainPanel
	{
		private System.ComponentModel.IContainer components = null;

		private GroupBox groupBox1;
		private ComboBox profileChooser;
		private Label profileDescriptionLabel;
		private GroupBox groupBox2;
		private Button exportButton;
		private Button cancelButton;
		private FlowLayoutPanel pipelineListPanel;
		private GroupBox groupBox5;
		private Label label2;
		private Label label3;
		private Label label4;
		private Label label5;
		private Label presetDescriptionLabel;
		private ComboBox presetChooser;
		private Button saveCustomPreset;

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
			this.groupBox1 = new GroupBox();
			this.label4 = new Label();
			this.label2 = new Label();
			this.profileDescriptionLabel = new Label();
			this.profileChooser = new ComboBox();
			this.groupBox2 = new GroupBox();
			this.saveCustomPreset = new Button();
			this.presetDescriptionLabel = new Label();
			this.presetChooser = new ComboBox();
			this.label5 = new Label();
			this.label3 = new Label();
			this.pipelineListPanel = new FlowLayoutPanel();
			this.exportButton = new Button();
			this.cancelButton = new Button();
			this.groupBox5 = new GroupBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.profileDescriptionLabel);
			this.groupBox1.Controls.Add(this.profileChooser);
			this.groupBox1.Location = new Point(20, 20);
			this.groupBox1.Margin = new Padding(20);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Padding = new Padding(10);
			this.groupBox1.Size = new Size(535, 116);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Step 1";
			// 
			// label4
			// 
			this.label4.Location = new Point(10, 62);
			this.label4.Name = "label4";
			this.label4.Size = new Size(157, 21);
			this.label4.TabIndex = 3;
			this.label4.Text = "Localisation here";
			// 
			// label2
			// 
			this.label2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.label2.Location = new Point(10, 28);
			this.label2.Name = "label2";
			this.label2.Size = new Size(163, 57);
			this.label2.TabIndex = 2;
			this.label2.Text = "Localisation here:";
			// 
			// profileDescriptionLabel
			// 
			this.profileDescriptionLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.profileDescriptionLabel.Location = new Point(179, 59);
			this.profileDescriptionLabel.Margin = new Padding(3);
			this.profileDescriptionLabel.Name = "profileDescriptionLabel";
			this.profileDescriptionLabel.Padding = new Padding(3);
			this.profileDescriptionLabel.Size = new Size(346, 52);
			this.profileDescriptionLabel.TabIndex = 0;
			this.profileDescriptionLabel.Text = "The description of the currently selected Export Profile goes here. For example if we selected \"Enviornments\", it would say something like: Export environment data or something like that.";
			// 
			// profileChooser
			// 
			this.profileChooser.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.profileChooser.DropDownStyle = ComboBoxStyle.DropDownList;
			this.profileChooser.FormattingEnabled = true;
			this.profileChooser.Location = new Point(182, 25);
			this.profileChooser.Name = "profileChooser";
			this.profileChooser.Size = new Size(136, 21);
			this.profileChooser.TabIndex = 1;
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.groupBox2.Controls.Add(this.saveCustomPreset);
			this.groupBox2.Controls.Add(this.presetDescriptionLabel);
			this.groupBox2.Controls.Add(this.presetChooser);
			this.groupBox2.Controls.Add(this.label5);
			this.groupBox2.Controls.Add(this.label3);
			this.groupBox2.Controls.Add(this.pipelineListPanel);
			this.groupBox2.Location = new Point(20, 151);
			this.groupBox2.Margin = new Padding(20);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Padding = new Padding(10);
			this.groupBox2.Size = new Size(535, 475);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Step 2";
			// 
			// saveCustomPreset
			// 
			this.saveCustomPreset.Location = new Point(360, 25);
			this.saveCustomPreset.Name = "saveCustomPreset";
			this.saveCustomPreset.Size = new Size(137, 21);
			this.saveCustomPreset.TabIndex = 5;
			this.saveCustomPreset.Text = "Save Custom Preset As...";
			this.saveCustomPreset.UseVisualStyleBackColor = true;
			this.saveCustomPreset.Click += new System.EventHandler(this.saveCustomPreset_Click);
			// 
			// presetDescriptionLabel
			// 
			this.presetDescriptionLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.presetDescriptionLabel.Location = new Point(179, 63);
			this.presetDescriptionLabel.Name = "presetDescriptionLabel";
			this.presetDescriptionLabel.Size = new Size(346, 59);
			this.presetDescriptionLabel.TabIndex = 4;
			this.presetDescriptionLabel.Text = "The description of the currently selected Preset Quality goes here. For example if we selected \"Low\", it would say something like, \"really low quality\"";
			// 
			// presetChooser
			// 
			this.presetChooser.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.presetChooser.DropDownStyle = ComboBoxStyle.DropDownList;
			this.presetChooser.FormattingEnabled = true;
			this.presetChooser.Location = new Point(182, 25);
			this.presetChooser.Name = "presetChooser";
			this.presetChooser.Size = new Size(136, 21);
			this.presetChooser.TabIndex = 3;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.label5.Location = new Point(13, 28);
			this.label5.Name = "label5";
			this.label5.Size = new Size(90, 13);
			this.label5.TabIndex = 2;
			this.label5.Text = "Export Quality:";
			// 
			// label3
			// 
			this.label3.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.label3.Location = new Point(10, 124);
			this.label3.Name = "label3";
			this.label3.Size = new Size(160, 85);
			this.label3.TabIndex = 1;
			this.label3.Text = "More Localisation:";
			// 
			// pipelineListPanel
			// 
			this.pipelineListPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.pipelineListPanel.BackColor = Color.Transparent;
			this.pipelineListPanel.FlowDirection = FlowDirection.TopDown;
			this.pipelineListPanel.Location = new Point(182, 122);
			this.pipelineListPanel.Margin = new Padding(0);
			this.pipelineListPanel.Name = "pipelineListPanel";
			this.pipelineListPanel.Size = new Size(333, 347);
			this.pipelineListPanel.TabIndex = 0;
			// 
			// exportButton
			// 
			this.exportButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
			this.exportButton.Location = new Point(440, 22);
			this.exportButton.Name = "exportButton";
			this.exportButton.Size = new Size(75, 30);
			this.exportButton.TabIndex = 2;
			this.exportButton.Text = "Export";
			this.exportButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
			this.cancelButton.Location = new Point(340, 22);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new Size(75, 30);
			this.cancelButton.TabIndex = 3;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// groupBox5
			// 
			this.groupBox5.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.groupBox5.Controls.Add(this.cancelButton);
			this.groupBox5.Controls.Add(this.exportButton);
			this.groupBox5.Location = new Point(20, 641);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.Padding = new Padding(10);
			this.groupBox5.Size = new Size(535, 66);
			this.groupBox5.TabIndex = 4;
			this.groupBox5.TabStop = false;
			this.groupBox5.Text = "Step 3";
			// 
			// MainPanel
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox5);
			this.Controls.Add(this.groupBox1);
			this.Name = "MainPanel";
			this.Padding = new Padding(20);
			this.Size = new Size(575, 750);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox5.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
