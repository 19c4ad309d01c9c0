/*
 * A form that closes itself when first shown, so ShowDialog on it returns as soon as it has
 * appeared.
 */
using System;
using System.Windows.Forms;

namespace ExportWizard
{
public class SelfClosingForm : Form
{
	public SelfClosingForm()
	{
		MinimizeBox = false;
		MaximizeBox = false;
		ShowIcon = false;
		ShowInTaskbar = false;
		Opacity = 1.0;
		
		this.Shown += new EventHandler(SelfClosingForm_Shown);
	}

	void SelfClosingForm_Shown(object sender, EventArgs e)
	{
		this.Close();
	}
}
}
