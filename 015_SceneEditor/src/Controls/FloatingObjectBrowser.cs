/*
 * Hosts an ObjectBrowser in a tool window that closes itself as soon as the browser selects an
 * object different from the one held in SelectedUuid. The new choice is left in SelectedUuid for
 * the caller to read. The browser is docked to fill the form and is removed from the form's
 * controls when it closes, which detaches it before the form goes away.
 */
using System;
using System.Windows.Forms;

using Home.Object;

namespace SceneEditor.Controls
{
    public partial class FloatingObjectBrowser : Form
    {
        private ObjectBrowser m_browser = null;
        private Uuid m_selectedUuid = null;

        public ObjectBrowser Browser
        {
            get { return m_browser; }
            set
            {
                m_browser = value;
                SuspendLayout();
                // Any previously hosted control is removed before the new browser is docked in its
                // place.
                Controls.Clear();
                m_browser.Dock = DockStyle.Fill;
                Controls.Add(m_browser);
                ResumeLayout();
            }
        }

        public Uuid SelectedUuid
        {
            get { return m_selectedUuid; }
            set { m_selectedUuid = value; }
        }

        public FloatingObjectBrowser(ObjectBrowser browser)
        {
            InitializeComponent();
            Browser = browser;
            // The handler is attached only here, to the first browser's list, so assigning Browser
            // later does not move it.
            m_browser.BrowserList.SelectedIndexChanged += new System.EventHandler(BrowserList_SelectedIndexChanged);
        }

        private void BrowserList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // If SelectedUuid is set in advance to the current object, selecting that same object
            // again leaves the window open.
            if (m_browser.SelectedObjectUuid != null && !m_browser.SelectedObjectUuid.Equals(m_selectedUuid))
            {
                m_selectedUuid = m_browser.SelectedObjectUuid;
                Close();
            }
        }

        private void FloatingObjectBrowser_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_browser != null)
            {
                SuspendLayout();
                Controls.Clear();
                ResumeLayout();
            }
        }
    }
}
