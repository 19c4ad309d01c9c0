/*
 * Shows the outcome of a copy run: a summary line with the content folder and the counts, then a
 * list of each failed file, closed with OK.
 */
using System.Windows.Forms;

namespace ConfigurationManager
{
    /// <summary>
    /// The end of a run: the content folder now in use, how many files were copied and which
    /// failed.
    /// </summary>
    public class ConfigurationResults : Form
    {
        public ConfigurationResults(string projectPath, int fileCount, string[] failedFiles)
        {
            Text = "Configuration Complete";
            ClientSize = new System.Drawing.Size(420, 240);
            MinimizeBox = false;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;

            Label summary = new Label();
            summary.SetBounds(10, 10, 400, 48);
            // fileCount counts every file tried, so copied is fileCount minus failed; for 120
            // files with 3 failures it shows 117 copied and 3 failed. failedFiles must not be
            // null.
            summary.Text = string.Format("Current content folder: {0}\n{1} file(s) copied, {2} failed.",
                projectPath, fileCount - failedFiles.Length, failedFiles.Length);
            ListBox failedList = new ListBox();
            failedList.SetBounds(10, 62, 400, 135);
            failedList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            failedList.Items.AddRange(failedFiles);
            Button okButton = new Button();
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.SetBounds(335, 205, 75, 25);
            okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            AcceptButton = okButton;
            Controls.AddRange(new Control[] { summary, failedList, okButton });
        }
    }
}
