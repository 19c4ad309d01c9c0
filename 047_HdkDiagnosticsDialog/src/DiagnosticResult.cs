using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel.Design;

namespace HdkDiagnosticsDialog
{
    /// <summary> Control dedicated to displaying the results of a single 
    /// diagnostic check or showing a message similar to the diagnostic
    /// results UI.
    /// 
    /// This control should never be instantiated by the application but
    /// only by the diagnostic dialog where it is needed. 
    /// </summary>
    public partial class DiagnosticResult : UserControl
    {
        /// <summary> Default constructor. Initializes the UI components. </summary>
        public DiagnosticResult()
        {
            InitializeComponent();
        }

        /// <summary> Sets the text in the label for the check or message name. </summary>
        /// <param name="name"></param>
        public void SetText(String name)
        {
            TargetNameTextBox.Text = name;
        }

        /// <summary> Sets the image displayed to the left of the status message. </summary>
        /// <param name="resource"></param>
        public void SetPictureBox(String resource)
        {
            // Load the specified image into the status image box.
            this.ResultPictureBox.Image = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(resource));
        }

        /// <summary> Sets the link label text. If a uri is passed, it becomes
        ///           the target opened when the link is clicked. </summary>
        /// <param name="text"></param>
        /// <param name="uri"></param>
        public void SetLink(String text, System.Uri uri)
        {
            this.HomePageLink.Text = text;

            if (uri != null)
            {
                // AbsoluteUri throws for a relative Uri. A null uri keeps the previous target
                // rather than clearing it.
                m_uri = uri.AbsoluteUri;
            }
        }

        private void OpenLink(String url)
        {
            try
            {
                // On .NET Framework this uses the shell, so a URL opens in the default browser.
                System.Diagnostics.Process.Start( url );
            }
            catch (System.ComponentModel.Win32Exception noBrowser)
            {
                // Only a Win32Exception with this exact error code is reported; any other error
                // code leaves the click without a message.
                if (noBrowser.ErrorCode == -2147467259)
                {
                    MessageBox.Show(noBrowser.Message);
                }
            }
            catch (System.Exception other)
            {
                MessageBox.Show(other.Message);
            }
        }

        private void HomePageLink_LinkClicked(
            object sender, 
            System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // m_uri stays null until SetLink gets a non-null uri, and whatever Process.Start then
            // throws is handled in OpenLink.
            OpenLink(m_uri);
        }

        private String m_uri;

    }
}
