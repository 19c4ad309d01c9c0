/*
 * Sets the invariant culture on the UI thread, so number parsing for sorting and colours uses '.'
 * decimals whatever the machine settings, then runs the table form with the command-line
 * arguments.
 */
using System;
using System.Windows.Forms;

namespace HomeTable
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>

        [STAThread]
        static void Main(string[] aArgs)
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new HomeTable(aArgs));
        }
    }
}
