/*
 * Builds a modal about box for each call: the caller's control fills the form, the address shows
 * below it as a link when one is given, and an OK button closes the box and also answers the Enter
 * key.
 */
using System.Diagnostics;
using System.Windows.Forms;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;

namespace Pridaren.Editors.Host
{
    /// <summary>The Help/About box: the caller's content above a link to the given address.</summary>
    public class HelpDialogService : PluginBase, IHelpDialogService
    {
        public HelpDialogService(Form owner)
        {
            m_owner = owner;
        }

        public void ShowHelpAbout(string title, string url, Control content)
        {
            using (var dialog = new Form { Text = title, Width = 480, Height = 360, StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false, MinimizeBox = false, MaximizeBox = false })
            {
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                var link = new LinkLabel { Text = url, Dock = DockStyle.Bottom, Height = 24, TextAlign = System.Drawing.ContentAlignment.MiddleCenter };
                // Clicking the link hands the address to the shell to open.
                link.LinkClicked += (s, e) => Process.Start(url);
                if (content != null)
                {
                    content.Dock = DockStyle.Fill;
                    dialog.Controls.Add(content);
                }
                if (!string.IsNullOrEmpty(url))
                    dialog.Controls.Add(link);
                dialog.Controls.Add(ok);
                dialog.AcceptButton = ok;
                dialog.ShowDialog(m_owner);
                // The caller's control is taken out before the form is disposed, because disposing
                // a form also disposes the controls it still holds, and the caller keeps this one.
                dialog.Controls.Remove(content);
            }
        }

        private readonly Form m_owner;
    }
}
