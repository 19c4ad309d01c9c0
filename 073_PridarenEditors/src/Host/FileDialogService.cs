/*
 * Shows the standard open and save file dialogs and a yes/no/cancel close prompt, all owned by the
 * given form. Each file dialog goes through Show, which applies the filter, starts in the given
 * file's folder or else in InitialDirectory, and after OK stores the chosen file's folder in
 * InitialDirectory so the next dialog opens there. The ref argument changes only when the user
 * presses OK.
 */
using System.IO;
using System.Windows.Forms;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;

namespace Pridaren.Editors.Host
{
    /// <summary>The standard open and save dialogs, starting in InitialDirectory.</summary>
    public class FileDialogService : PluginBase, IFileDialogService
    {
        public FileDialogService(Form owner)
        {
            m_owner = owner;
        }

        public string InitialDirectory { get; set; }

        public DialogResult OpenFileName(ref string fileName, string filter)
        {
            using (var dialog = new OpenFileDialog())
            {
                DialogResult result = Show(dialog, fileName, filter);
                if (result == DialogResult.OK)
                    fileName = dialog.FileName;
                return result;
            }
        }

        public DialogResult OpenFileNames(ref string[] fileNames, string filter)
        {
            using (var dialog = new OpenFileDialog { Multiselect = true })
            {
                // Only the first earlier name sets the start folder and file name; a null or empty
                // array starts in InitialDirectory.
                DialogResult result = Show(dialog, fileNames != null && fileNames.Length > 0 ? fileNames[0] : null, filter);
                if (result == DialogResult.OK)
                    fileNames = dialog.FileNames;
                return result;
            }
        }

        public DialogResult SaveFileName(ref string fileName, string filter)
        {
            using (var dialog = new SaveFileDialog())
            {
                DialogResult result = Show(dialog, fileName, filter);
                if (result == DialogResult.OK)
                    fileName = dialog.FileName;
                return result;
            }
        }

        public DialogResult ConfirmFileClose(string message)
        {
            // The box takes the owner's title as its caption, or an empty caption when there is no
            // owner.
            return MessageBox.Show(m_owner, message, m_owner != null ? m_owner.Text : string.Empty,
                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
        }

        private DialogResult Show(FileDialog dialog, string fileName, string filter)
        {
            if (!string.IsNullOrEmpty(filter))
                dialog.Filter = filter;
            // A bare file name has an empty folder part, so it also falls back to
            // InitialDirectory; for example, C:\maps\a.xml starts in C:\maps with a.xml filled in.
            string folder = string.IsNullOrEmpty(fileName) ? null : Path.GetDirectoryName(fileName);
            dialog.InitialDirectory = string.IsNullOrEmpty(folder) ? InitialDirectory : folder;
            if (!string.IsNullOrEmpty(fileName))
                dialog.FileName = Path.GetFileName(fileName);
            DialogResult result = dialog.ShowDialog(m_owner);
            if (result == DialogResult.OK)
                InitialDirectory = Path.GetDirectoryName(dialog.FileName);
            return result;
        }

        private readonly Form m_owner;
    }
}
