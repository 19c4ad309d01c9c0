using System.Collections.Generic;
using System.Windows.Forms;

namespace SceneEditor
{
    /// <summary>
    /// Export dialog for coders: the scene's asset files, of which the checked ones are packaged
    /// as archives of their own.
    /// </summary>
    public class ExportOptions : Form
    {
        private readonly CheckedListBox m_files = new CheckedListBox();

        public ExportOptions()
        {
            Text = "Export Options";
            Width = 400;
            Height = 400;
            StartPosition = FormStartPosition.CenterParent;
            m_files.Dock = DockStyle.Fill;
            m_files.CheckOnClick = true;
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            Controls.Add(m_files);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Adds a file name once.
        /// </summary>
        public void AddListItem(string fileName)
        {
            if (!m_files.Items.Contains(fileName))
                m_files.Items.Add(fileName);
        }

        /// <summary>
        /// The checked file names.
        /// </summary>
        public IList<string> FileNames
        {
            get
            {
                List<string> names = new List<string>();
                foreach (object item in m_files.CheckedItems)
                    names.Add((string)item);
                return names;
            }
        }
    }
}
