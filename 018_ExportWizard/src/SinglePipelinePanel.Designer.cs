using System.Drawing;
using System.Windows.Forms;

namespace ExportWizard
{
	partial class SinglePipelinePanel
	{
		private CheckBox togglePipelineCheckbox;
		private Button launchPipelineEditorButton;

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
			this.togglePipelineCheckbox = new CheckBox();
			this.launchPipelineEditorButton = new Button();
			this.SuspendLayout();
			// 
			// togglePipelineCheckbox
			// 
			this.togglePipelineCheckbox.BackColor = Color.Transparent;
			this.togglePipelineCheckbox.Dock = DockStyle.Fill;
			this.togglePipelineCheckbox.Location = new Point(0, 0);
			this.togglePipelineCheckbox.Name = "togglePipelineCheckbox";
			this.togglePipelineCheckbox.Size = new Size(297, 21);
			this.togglePipelineCheckbox.TabIndex = 0;
			this.togglePipelineCheckbox.Text = "checkBox1";
			this.togglePipelineCheckbox.UseVisualStyleBackColor = false;
			// 
			// launchPipelineEditorButton
			// 
			this.launchPipelineEditorButton.Dock = DockStyle.Right;
			this.launchPipelineEditorButton.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.launchPipelineEditorButton.Location = new Point(297, 0);
			this.launchPipelineEditorButton.Name = "launchPipelineEditorButton";
			this.launchPipelineEditorButton.Size = new Size(39, 21);
			this.launchPipelineEditorButton.TabIndex = 1;
			this.launchPipelineEditorButton.Text = "...";
			this.launchPipelineEditorButton.UseVisualStyleBackColor = true;
			this.launchPipelineEditorButton.Click += new System.EventHandler(this.launchPipelineEditorButton_Click);
			// 
			// SinglePipelinePanel
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.Transparent;
			this.Controls.Add(this.togglePipelineCheckbox);
			this.Controls.Add(this.launchPipelineEditorButton);
			this.Margin = new Padding(0);
			this.Name = "SinglePipelinePanel";
			this.Size = new Size(336, 21);
			this.ResumeLayout(false);
		}
	}
}
