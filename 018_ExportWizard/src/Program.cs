#region Using Directives

using System;
using System.Threading;
using System.Windows.Forms;
using Home.Core;
using Home.Dcc;
using Home.Editors;
using DccComms;

#endregion

namespace ExportWizard
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            // Need to set our thread culture to be InvariantCulture to prevent localisation
            // problems for players not using a 'western' user-locale (e.g. German, see Ticket
            // #789)
            Config.SetInvariantCulture();

            Home.Core.FileUtils.Primer.Initialise();

            bool createdNew = false;
            // The Local\ prefix limits the single-instance check to the current logon session.
            Mutex mutex = new Mutex(true, "Local\\HomeExportWizard", out createdNew);

            if (createdNew)
            {
                // someone mentioned that the mutex must be referenced and released
                // or it throws an exception (but only if it's created new)
                mutex.ReleaseMutex();
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                Form applicationForm = new ExportWizard(args);
                // the form may already have closed itself during construction
                if (applicationForm.IsDisposed)
                    return;

                Application.Run(applicationForm);
            }
            else // ExportWizard is already running, do not start another one
            {
                // as mentioned above, this must be referenced to avoid an exception thrown
                // when the mutex is garbage collected by the runtime
                mutex.WaitOne();
                mutex.ReleaseMutex();

                // prompt the user that an instance of export wizard is already running
                MessageBox.Show("Another instance of the export wizard is open.", "Export Wizard");
            }

            // This keeps the Mutex reachable until Main ends. If it were collected while the form
            // runs, the name would vanish and a second copy could start.
            GC.KeepAlive(mutex);
        }
    }

    /// <summary>
    /// Closes the given form when the DCC exits. User events are ignored and answered with 0.
    /// </summary>
    class FormCloseEventSink : DccCommsEventSink
    {
        Form _form = null;

        public FormCloseEventSink(Form f)
        {
            this._form = f;
        }

        public override void OnDccExit(object sender, EventArgs e)
        {
            _form.Close();
        }

        public override int OnUserEvent(object sender, String eventName, String[] args)
        {
            return 0;
        }
    }
}
