/*
 * Subscribes to the configuration manager's copy events in its constructor. A run calls Start,
 * which clears the failed list and opens a progress window; the manager then raises events while
 * copying, and End closes the window. The handlers use that window's controls, so Start must run
 * before any event fires. The read-only and error handlers return the user's choice to the manager
 * as a bool and record a file as failed when it is skipped or cancelled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace ConfigurationManager
{
    /// <summary>
    /// Answers the configuration manager's copy events: shows the progress between Start and End,
    /// logs each file, asks before a read-only file is replaced, offers a retry on each error and
    /// keeps the files that failed.
    /// </summary>
    public class CopyErrorHandler
    {
        private ConfigurationManager m_configManager;
        private List<string> m_failedFiles = new List<string>();
        private Form m_progressForm;
        private ProgressBar m_progressBar;
        private Label m_fileLabel;

        public CopyErrorHandler(ConfigurationManager configManager)
        {
            m_configManager = configManager;
            m_configManager.OnFileCopied += FileCopied;
            m_configManager.OnFileReadOnly += FileReadOnly;
            m_configManager.OnFileIOError += FileError;
            // IO errors, missing files and other errors share one handler, so each gets the same
            // retry prompt.
            m_configManager.OnFileNotFound += FileError;
            m_configManager.OnFileError += FileError;
        }

        public string[] FailedFiles
        {
            // ToArray returns a copy, so callers cannot change the list; it holds only the last
            // run's files because Start clears it.
            get { return m_failedFiles.ToArray(); }
        }

        public void Start(int fileCount, string caption, string message)
        {
            m_failedFiles.Clear();
            m_configManager.Logger.Info(message);

            m_progressForm = new Form();
            m_progressForm.Text = caption;
            m_progressForm.FormBorderStyle = FormBorderStyle.FixedDialog;
            m_progressForm.StartPosition = FormStartPosition.CenterScreen;
            m_progressForm.ClientSize = new System.Drawing.Size(460, 110);
            Label messageLabel = new Label();
            messageLabel.Text = message;
            messageLabel.SetBounds(10, 10, 440, 36);
            m_fileLabel = new Label();
            m_fileLabel.SetBounds(10, 50, 440, 18);
            m_progressBar = new ProgressBar();
            m_progressBar.SetBounds(10, 76, 440, 20);
            // Kept at least 1 so a run with no files still gives a valid range; with 40 files,
            // each FileCopied step moves the bar one fortieth.
            m_progressBar.Maximum = Math.Max(fileCount, 1);
            m_progressBar.Step = 1;
            m_progressForm.Controls.AddRange(new Control[] { messageLabel, m_fileLabel, m_progressBar });
            m_progressForm.Show();
            // Show is not modal; DoEvents pumps pending messages so the new window paints before
            // Start returns.
            Application.DoEvents();
        }

        public void End()
        {
            m_configManager.Logger.Info(string.Format("Done: {0} file(s) failed.", m_failedFiles.Count));
            m_progressForm.Close();
        }

        private void FileCopied(string source, string dest)
        {
            m_configManager.Logger.Info(string.Format("Copying {0} to {1}", source, dest));
            m_fileLabel.Text = dest;
            m_progressBar.PerformStep();
            // Pumping messages after each file keeps the label and bar redrawn during the copy.
            Application.DoEvents();
        }

        /// <summary>
        /// On Yes the read-only flag is cleared, so the copy that follows can replace the file.
        /// </summary>
        private bool FileReadOnly(string source, string dest)
        {
            string message = string.Format("{0} is read-only.\n\nDo you wish to overwrite it?", dest);
            // Any answer but Yes skips the file, records it as failed and returns false; Yes
            // returns true once the flag is cleared.
            if (MessageBox.Show(message, "Read-Only File", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                m_configManager.Logger.Warn("Skipped read-only " + dest);
                m_failedFiles.Add(dest);
                return false;
            }
            // Normal replaces the whole attribute set, so hidden or archive flags are cleared
            // along with read-only.
            File.SetAttributes(dest, FileAttributes.Normal);
            return true;
        }

        private bool FileError(string file, Exception exception)
        {
            m_configManager.Logger.Error(string.Format("{0}: {1}", file, exception.Message));
            string message = string.Format("{0}\n\n{1}", file, exception.Message);
            // Retry returns true without recording the file; only Cancel adds it to the failed
            // list, so a file that fails once and then copies is not listed.
            if (MessageBox.Show(message, "Copy Error", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error) == DialogResult.Retry)
            {
                return true;
            }
            m_failedFiles.Add(file);
            return false;
        }
    }
}
