// Stand-in for Sce.Atf.Controls.HoverBase and HoverLabel of the Authoring Tools Framework (outside
// code that no registry serves): a borderless pop-up shown beside the pointer without taking focus.
using System.Drawing;
using System.Windows.Forms;

namespace Sce.Atf.Controls
{
    public class HoverBase : Form
    {
        public HoverBase()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            BackColor = SystemColors.Info;
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        /// <summary>Shows the pop-up on top, leaving the focus where it is.</summary>
        public void ShowWithoutFocus()
        {
            TopMost = true;
            Show();
        }
    }

    /// <summary>A pop-up holding one text.</summary>
    public class HoverLabel : HoverBase
    {
        public HoverLabel(string text)
        {
            var label = new Label { Text = text, AutoSize = true, Location = new Point(2, 2) };
            Controls.Add(label);
            Size = new Size(label.PreferredWidth + 4, label.PreferredHeight + 4);
        }
    }
}
