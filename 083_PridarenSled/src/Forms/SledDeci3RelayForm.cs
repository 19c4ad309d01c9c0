using System.Windows.Forms;

namespace Pridaren.Sled
{
    /// <summary>Sets the port the DECI3 relay listens on and the host and port it passes on to.</summary>
    public class SledDeci3RelayForm : SledForm
    {
        private readonly TextBox m_tcpPort;
        private readonly TextBox m_deci3Host;
        private readonly TextBox m_deci3Port;

        public SledDeci3RelayForm()
            : base("DECI3 Relay Setup", 320)
        {
            m_tcpPort = AddTextRow("Listen on port:");
            m_deci3Host = AddTextRow("Relay to host:");
            m_deci3Port = AddTextRow("Relay to port:");
            AddButtons(null);
        }

        public string TcpPort { get { return m_tcpPort.Text; } set { m_tcpPort.Text = value; } }
        public string Deci3Host { get { return m_deci3Host.Text; } set { m_deci3Host.Text = value; } }
        public string Deci3Port { get { return m_deci3Port.Text; } set { m_deci3Port.Text = value; } }
    }
}
