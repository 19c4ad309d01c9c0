/*
 * One row of the pipeline list: a checkbox whose text is the pipeline's localised description, and
 * a "..." button docked to its right. MainPanel reads PipelineId and attaches its own handlers to
 * CheckBox and Button. The "Validate" pipeline cannot be toggled. Its checkbox is hidden and
 * forced on, and a plain label shows the description instead.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Localisation;

namespace ExportWizard
{
	public partial class SinglePipelinePanel : UserControl
	{
		private string _pipelineId;
		private	IContainer components;

		public string PipelineId
		{
			get { return _pipelineId; }
			set { _pipelineId = value; }
		}
		/// <summary>
		/// When false, the button is hidden and the checkbox, which fills the row, takes the rest
		/// of the width.
		/// </summary>
		public bool AdvancedOptionsVisible
		{
			get { return launchPipelineEditorButton.Visible; }
			set { launchPipelineEditorButton.Visible = value; }
		}
		public bool EnablePipelineView
		{
			get { return launchPipelineEditorButton.Enabled; }
			set { launchPipelineEditorButton.Enabled = value; }
		}

		public bool Checked
		{
			get { return togglePipelineCheckbox.Checked; }
			set { togglePipelineCheckbox.Checked = value; }
		}

		public CheckBox CheckBox { get { return togglePipelineCheckbox; } }
		public Button Button { get { return launchPipelineEditorButton; } }

		public SinglePipelinePanel(string pipelineId)
		{
			InitializeComponent();

			_pipelineId = pipelineId;

			string desc = Localiser.GetString(Options.Get.LocalisedRegion, "Pipelines", PipelineId, "Description");

			// some pipelines aren't able to be toggled

			if (pipelineId == "Validate")
			{
				// The label is placed 18 pixels right and 4 pixels down from the checkbox's
				// position, with the checkbox's size.
				Label l = new Label();
				Controls.Add(l);

				Point p = togglePipelineCheckbox.Location;
				p.Offset(18, 4);
				l.Location = p;
				l.Size = togglePipelineCheckbox.Size;

				l.Text = desc;
				// This is set before MainPanel attaches its CheckedChanged handler, so it does not
				// reach the cache.
				togglePipelineCheckbox.Checked = true;
				togglePipelineCheckbox.Visible = false;
			}
			else
			{
				togglePipelineCheckbox.Text = desc;
			}
		}

		private void launchPipelineEditorButton_Click(object sender, EventArgs e)
		{
		}
	}
}
