/*
 * A window with an Open button and an XPath box in a top panel, a status label at the bottom, and
 * the XML tree filling the rest. Each edit of the box sends its text to the tree's SelectNodes.
 * The tree answers through XPathChanged with a count or a message, which the status label shows.
 */
using System.Drawing;
using System.Windows.Forms;

namespace XPathViewer
{
    /// <summary>
    /// The viewer's window: an XML file as a tree, and an XPath box whose matches the tree
    /// highlights as the text changes.
    /// </summary>
    public class MainForm : Form
    {
        private XmlTreeControl m_tree = new XmlTreeControl();
        private TextBox m_xpathBox = new TextBox();
        private Button m_openButton = new Button();
        private Label m_status = new Label();

        public MainForm()
        {
            Text = "XPath Viewer";
            ClientSize = new Size(600, 500);
            m_openButton.Text = "Open...";
            m_openButton.Dock = DockStyle.Left;
            m_openButton.Click += delegate { OpenFile(); };
            m_xpathBox.Dock = DockStyle.Fill;
            // This runs on every keystroke, so incomplete expressions are sent too, and the tree's
            // reply decides what the status shows.
            m_xpathBox.TextChanged += delegate { m_tree.SelectNodes(m_xpathBox.Text); };
            Panel top = new Panel();
            top.Dock = DockStyle.Top;
            // The panel is exactly one button high, so the box fills the width beside the button.
            top.Height = m_openButton.Height;
            // Docking is laid out in reverse order of adding, so the Fill box is added first and
            // takes the space left over by the button.
            top.Controls.Add(m_xpathBox);
            top.Controls.Add(m_openButton);
            m_status.Dock = DockStyle.Bottom;
            m_tree.Dock = DockStyle.Fill;
            m_tree.XPathChanged += delegate(int count, string message)
            {
                // An empty message means the expression worked, and the count is shown instead.
                m_status.Text = message == "" ? count + " node(s) selected" : message;
            };
            // The tree is added before the top panel and status label, so it fills what they
            // leave.
            Controls.Add(m_tree);
            Controls.Add(top);
            Controls.Add(m_status);
        }

        public void LoadFile(string fileName)
        {
            m_tree.LoadFile(fileName);
            Text = "XPath Viewer - " + fileName;
        }

        private void OpenFile()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                LoadFile(dialog.FileName);
            }
        }
    }
}
