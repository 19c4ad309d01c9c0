using System;
using System.Windows.Forms;

namespace XPathViewer
{
    static class Program
    {
        /// <summary>
        /// Opens the viewer, with the XML file named on the command line when one is given.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            MainForm form = new MainForm();
            if (args.Length > 0)
            {
                form.LoadFile(args[0]);
            }
            Application.Run(form);
        }
    }
}
