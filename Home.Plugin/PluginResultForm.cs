using System.Windows.Forms;

namespace Home.Plugin.Controls
{
    /// <summary>
    /// Lists the messages of a framework run. "Proceed anyway" closes with OK (unless disabled),
    /// Cancel with Cancel.
    /// </summary>
    public class PluginResultForm : Form
    {
        private readonly ListView m_list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
        private readonly Label m_log = new Label { Dock = DockStyle.Bottom, Height = 20 };
        private readonly Button m_proceed = new Button { Text = "Proceed anyway", DialogResult = DialogResult.OK, Width = 120 };
        private readonly Button m_cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Width = 120 };

        public PluginResultForm()
        {
            Text = "Validation Results";
            Width = 700; Height = 400;
            m_list.Columns.Add("Severity", 80);
            m_list.Columns.Add("Message", 580);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.Add(m_cancel);
            buttons.Controls.Add(m_proceed);
            Controls.Add(m_list);
            Controls.Add(m_log);
            Controls.Add(buttons);
            AcceptButton = m_proceed;
            CancelButton = m_cancel;
        }

        public bool DisableProceedAnyway
        {
            get { return !m_proceed.Enabled; }
            set { m_proceed.Enabled = !value; }
        }

        public void BindData(PluginResultsSet results)
        {
            m_list.Items.Clear();
            m_log.Text = "";
            foreach (PluginResult result in results.Results)
            {
                foreach (PluginMessage m in result.Fatals) m_list.Items.Add(new ListViewItem(new[] { "Fatal", m.Message }));
                foreach (PluginMessage m in result.Errors) m_list.Items.Add(new ListViewItem(new[] { "Error", m.Message }));
                foreach (PluginMessage m in result.Warnings) m_list.Items.Add(new ListViewItem(new[] { "Warning", m.Message }));
                foreach (PluginMessage m in result.Messages) m_list.Items.Add(new ListViewItem(new[] { "Message", m.Message }));
            }
        }

        public void BindData(PluginResultsSet results, string logFile)
        {
            BindData(results);
            m_log.Text = "Log: " + logFile;
        }
    }
}
