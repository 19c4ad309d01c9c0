/*
 * Check-in dialog: a list of the items' file paths fills the form above a multiline description
 * box and a check-in button. Clicking the button checks in each item with the description typed,
 * and the button's DialogResult then closes the dialog with OK.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pridaren.Dom.Editors
{
    /// <summary>The check-in dialog: lists the files and asks for a description, then checks them in</summary>
    public class CheckInForm : Form
    {
        public CheckInForm(ISourceControlService service, List<ISourceControlled> items)
        {
            m_service = service;
            m_items = items;
            Text = Localization.CheckIn;
            Width = 420;
            Height = 320;
            var files = new ListBox { Dock = DockStyle.Fill };
            foreach (ISourceControlled item in items)
                files.Items.Add(item.FilePath != null ? item.FilePath.LocalPath : item.ToString());
            m_description = new TextBox { Dock = DockStyle.Bottom, Multiline = true, Height = 80 };
            var ok = new Button { Text = Localization.CheckIn, DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            ok.Click += (s, e) => CheckIn();
            // Controls added later are docked first, so the button sits lowest, the description
            // sits above it and the list fills the rest.
            Controls.Add(files);
            Controls.Add(m_description);
            Controls.Add(ok);
            AcceptButton = ok;
        }

        private void CheckIn()
        {
            foreach (ISourceControlled item in m_items)
                item.CheckIn(m_service, m_description.Text);
        }

        private readonly ISourceControlService m_service;
        private readonly List<ISourceControlled> m_items;
        private readonly TextBox m_description;
    }
}
