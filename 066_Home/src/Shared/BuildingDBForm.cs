using System.Drawing;
using System.Windows.Forms;

namespace Home.Shared
{
    /// <summary>
    /// Shown by the Finder while the object database is (re)built; the Finder hides it when the
    /// rebuild completes.
    /// </summary>
    public class BuildingDBForm : Form
    {
        public BuildingDBForm()
        {
            Label label = new Label();
            label.Text = "Building the object database, please wait...";
            label.AutoSize = true;
            label.Location = new Point(12, 12);
            ProgressBar bar = new ProgressBar();
            bar.Style = ProgressBarStyle.Marquee;
            bar.Location = new Point(12, 40);
            bar.Size = new Size(300, 20);
            Controls.Add(label);
            Controls.Add(bar);
            Text = "Object database";
            ClientSize = new Size(324, 72);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
        }
    }
}
