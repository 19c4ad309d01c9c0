/*
 * A dialog that lists validation messages. BindData clears and refills the list, and the caller
 * reads the outcome from the dialog result set by the two buttons. Within each plug-in result,
 * fatals, errors, warnings and plain messages are added in that order. The most severe therefore
 * come first within each result, not across all results.
 */
using System.Windows.Forms;

namespace Home.Plugin.Controls
{
    /// <summary>
    /// Shows the messages of a validation run, the most severe first. Proceed Anyway closes it with
    /// OK, Cancel with Cancel; DisableProceedAnyway leaves only Cancel.
    /// </summary>
    public class PluginResultForm : Form
    {
        private readonly ListView m_list = new ListView();
        private readonly Label m_logFile = new Label();
        private readonly Button m_proceed = new Button();
        private readonly Button m_cancel = new Button();

        public PluginResultForm()
        {
            Text = "Validation Results";
            Width = 700;
            Height = 400;
            m_list.View = View.Details;
            m_list.FullRowSelect = true;
            m_list.Dock = DockStyle.Fill;
            m_list.Columns.Add("Severity", 80);
            m_list.Columns.Add("Message", 580);
            m_logFile.Dock = DockStyle.Top;
            // The right-to-left flow puts the first button added at the right, so Cancel sits on
            // the right with Proceed Anyway to its left.
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 35 };
            m_cancel.Text = "Cancel";
            m_cancel.DialogResult = DialogResult.Cancel;
            m_proceed.Text = "Proceed Anyway";
            m_proceed.AutoSize = true;
            m_proceed.DialogResult = DialogResult.OK;
            buttons.Controls.Add(m_cancel);
            buttons.Controls.Add(m_proceed);
            // Docked controls are laid out from the last one added, so the button row and the log
            // label take their edges first and the list fills what is left.
            Controls.Add(m_list);
            Controls.Add(m_logFile);
            Controls.Add(buttons);
            // Pressing Escape closes the dialog with Cancel.
            CancelButton = m_cancel;
        }

        public bool DisableProceedAnyway
        {
            get { return !m_proceed.Enabled; }
            // A disabled Proceed Anyway button cannot be clicked, so OK cannot be chosen through
            // it.
            set { m_proceed.Enabled = !value; }
        }

        public void BindData(PluginResultsSet results)
        {
            BindData(results, null);
        }

        /// <param name="logFile">The run's log, named above the list; null for none.</param>
        public void BindData(PluginResultsSet results, string logFile)
        {
            // A null log file leaves the label empty, but it stays docked at the top.
            m_logFile.Text = logFile == null ? "" : "Log: " + logFile;
            // The list is cleared first, so binding again replaces the shown messages instead of
            // appending to them.
            m_list.Items.Clear();
            foreach (PluginResult result in results.Results)
            {
                foreach (PluginMessage m in result.Fatals) m_list.Items.Add(new ListViewItem(new[] { "Fatal", m.Message }));
                foreach (PluginMessage m in result.Errors) m_list.Items.Add(new ListViewItem(new[] { "Error", m.Message }));
                foreach (PluginMessage m in result.Warnings) m_list.Items.Add(new ListViewItem(new[] { "Warning", m.Message }));
                foreach (PluginMessage m in result.Messages) m_list.Items.Add(new ListViewItem(new[] { "Message", m.Message }));
            }
        }
    }
}
