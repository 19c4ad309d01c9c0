/*
 * Starts the viewer: fills Material's static lookup tables, then creates the main form, stores it
 * where other classes reach it, and runs the message loop.
 */
using System;
using System.Windows.Forms;

namespace MdlViewer
{
    static class Program
    {
        public static MdlViewerForm m_mainForm;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Must come first, because Material.Activate looks up its tables as soon as anything
            // is drawn.
            Material.Initialize();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            m_mainForm = new MdlViewerForm();
            Application.Run(m_mainForm);
        }
    }
}
