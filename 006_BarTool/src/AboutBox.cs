/*
 * Builds a fixed-size About dialog in code. The version shown comes from the running assembly's
 * name.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace BarTool
{
	/// <summary>Shows the program's name, version and description from its assembly.</summary>
	public class AboutBox : Form
	{
		public AboutBox()
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			Text = "About BAR Tool";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 130);

			var label = new Label();
			label.Location = new Point(12, 12);
			label.Size = new Size(336, 70);
			label.Text = string.Format("BAR Tool\nVersion {0}\n\nLists, builds and extracts BAR archives.",
			                           assembly.GetName().Version);
			Controls.Add(label);

			var ok = new Button();
			ok.Text = "OK";
			// The OK result closes the form when it is shown with ShowDialog. AcceptButton makes
			// Enter do the same.
			ok.DialogResult = DialogResult.OK;
			ok.Location = new Point(273, 95);
			Controls.Add(ok);
			AcceptButton = ok;
		}
	}
}
