/*
 * A dialog listing every file of the manifest, found from the tools root, that the filter takes,
 * each ticked when filesToCopy already holds it. After the user picks OK, the caller reads
 * GetFilesToCopy, which returns the ticked entries in list order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Home.Core;

namespace ConfigurationManager
{
    /// <summary>
    /// Lets the user pick the files to copy: every file of the install's manifest that the filter
    /// takes, ticked when it is in the given list.
    /// </summary>
    public class AdvancedOptions : Form
    {
        private CheckedListBox m_fileList = new CheckedListBox();

        public AdvancedOptions(List<string> filesToCopy, Filter filter)
        {
            Text = "Files To Copy";
            ClientSize = new System.Drawing.Size(420, 360);
            MinimizeBox = false;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;

            m_fileList.SetBounds(10, 10, 400, 305);
            m_fileList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_fileList.CheckOnClick = true;
            // The path goes up one level from the tools root and is simplified; ManifestReader
            // reads the whole file at once, so a missing manifest throws while the form is being
            // built.
            string manifestFile = PathUtils.Simplify(PathUtils.GetToolsRoot() + "/../" + ConfigurationManager.ManifestFile);
            foreach (string file in ManifestReader.GetManifestFiles(manifestFile, filter))
            {
                // Contains compares strings exactly, so a path written with other case or slashes
                // is listed unticked.
                m_fileList.Items.Add(file, filesToCopy.Contains(file));
            }

            Button okButton = new Button();
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.SetBounds(254, 325, 75, 25);
            okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            Button cancelButton = new Button();
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.SetBounds(335, 325, 75, 25);
            cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            // Enter triggers OK and Escape triggers Cancel, each giving the DialogResult set on
            // its button.
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Controls.AddRange(new Control[] { m_fileList, okButton, cancelButton });
        }

        public string[] GetFilesToCopy()
        {
            // CheckedItems holds only the strings added above, so the cast always succeeds.
            return m_fileList.CheckedItems.Cast<string>().ToArray();
        }
    }
}
