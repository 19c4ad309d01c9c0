/*
 * Connects the export wizard form to a host application through DccComms and reports back when the
 * wizard closes. GetDccConnection looks up a connection by id, routes host close messages to the
 * form and makes the host window the form's owner; TellDccExportWizardClosed later takes that
 * connection, refocuses the host, hides the form and sends the result flags.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using DccComms;

namespace ExportWizard
{
    class DccCommsHelper
    {
        private const int GWLP_HWNDPARENT = -8;
        private const string HOME_DCCHOSTAPI_EXPORTWIZARD_COMPLETE = "HomeOnExportWizardComplete";

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        public static IntPtr GetDccWindowHandle(DccComms.DccComms dccComms)
        {
            // The host returns its window handle as an integer, which is wrapped as an IntPtr.
            int dccHwnd = (int)dccComms.Call("HomeGetHostWindow");
            IntPtr hwndDcc = new IntPtr(dccHwnd);

            return hwndDcc;
        }

        public static DccComms.DccComms GetDccConnection(string dccId, System.Windows.Forms.Form form)
        {
            if (dccId != "")
            {
                //Get the current communication
                DccComms.DccComms dccComms = DccComms.DccComms.Get(dccId);

                //To handle close message from dcc
                dccComms.AddEventSink(new FormCloseEventSink(form));

                //Get Dcc Window Handle 
                IntPtr hwndDcc = GetDccWindowHandle(dccComms);

                // Index -8 sets the form's owner window, so the wizard stays above the host
                // window.
                SetWindowLong(form.Handle, GWLP_HWNDPARENT, hwndDcc.ToInt32());

                return dccComms;
            }
            else
            {
                // An empty id gives no connection, and TellDccExportWizardClosed then does
                // nothing.
                return null;
            }
        }

        internal static void TellDccExportWizardClosed(DccComms.DccComms _comms, System.Windows.Forms.Form form, bool saveSettings, bool doExport)
        {
            if (_comms != null)
            {
                //Get Dcc Window Handle
                IntPtr hwndDcc = DccCommsHelper.GetDccWindowHandle(_comms);

                //Restore foreground and hide form
                DccCommsHelper.SetForegroundWindow(hwndDcc);
                form.Hide();

                // The flags are sent as integers, so saveSettings true and doExport false send {1,
                // 0}; the call does not wait for the host.
                _comms.CallAsync(HOME_DCCHOSTAPI_EXPORTWIZARD_COMPLETE, new object[] { saveSettings ? 1 : 0, doExport ? 1 : 0 });
            }
        }
    }
}
