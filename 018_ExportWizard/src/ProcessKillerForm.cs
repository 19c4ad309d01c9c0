/*
 * Dialog that counts running ExportConfigRunner processes and, after an explicit confirmation,
 * kills all of them. The count label is rebuilt when the form is built and again after each kill
 * attempt, whether or not it succeeded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

namespace ExportWizard
{
    public partial class ProcessKillerForm : Form
    {
        public ProcessKillerForm()
        {
            InitializeComponent();
            RefreshProcessesRunningLabel();
        }

        private void stopProcessesButton_Click(object sender, EventArgs e)
        {
            // Only Yes goes on. No, Cancel and closing the box all return, and Cancel (Button3) is
            // the default button.
            if (DialogResult.Yes != MessageBox.Show("Stopping Export Processes may result in lost work! ARE YOU SURE?",
                                                    "Warning",
                                                    MessageBoxButtons.YesNoCancel,
                                                    MessageBoxIcon.Warning,
                                                    MessageBoxDefaultButton.Button3))
            {
                return;
            }

            List<Process> exportProcesses = GetNamedProcesses("ExportConfigRunner");
            // The first Kill that throws stops the loop, so processes later in the list keep
            // running. The label refresh after the catch then shows how many are left.
            try
            {
                foreach (Process process in exportProcesses)
                {
                    process.Kill();
                }

                MessageBox.Show("All export processes have been stopped.", "");
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occured while forcing export processes to stop.\n\n" + ex.ToString(), "Error");
            }

            RefreshProcessesRunningLabel();
        }

        private void RefreshProcessesRunningLabel()
        {
            List<Process> exportProcesses = GetNamedProcesses("ExportConfigRunner");

            // The noun is singular only for exactly one match. For example, 1 gives "Found 1
            // export process running!", while 0 or 2 use "processes".
            forceDisclaimerLabel.Text = String.Format("Found {0} export {1} running!",
                                                      exportProcesses.Count,
                                                      (exportProcesses.Count == 1) ? "process" : "processes");
        }

        private void exitButton_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a form shown as a modal dialog closes it.
            DialogResult = DialogResult.OK;
        }

        private static List<Process> GetNamedProcesses(String name)
        {
            List<Process> namedProcesses = new List<Process>();

            Process[] allProcesses = Process.GetProcesses();
            foreach (Process process in allProcesses)
            {
                // ProcessName has no ".exe" extension, and the comparison is exact and
                // case-sensitive.
                if (process.ProcessName == name)
                {
                    namedProcesses.Add(process);
                }
            }

            return namedProcesses;
        }
    }
}
