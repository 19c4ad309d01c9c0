using System;
using System.Windows.Forms;

namespace Pridaren.Controls
{
    /// <summary>
    /// Gathers a burst of update requests into one Update event, raised on the control's thread
    /// once no request has come for the interval. It stops when the control is disposed.
    /// </summary>
    public partial class UpdateGuardTimer
    {
        public UpdateGuardTimer(Control control, int interval)
        {
            m_timer = new Timer { Interval = interval };
            m_timer.Tick += timer_Tick;
            control.Disposed += (s, e) => m_timer.Dispose();
        }

        public event EventHandler Update;

        /// <summary>Starts the wait again; Update follows the interval after the last request.</summary>
        public void RequestUpdate()
        {
            m_timer.Stop();
            m_timer.Start();
        }

        /// <summary>Drops a pending update.</summary>
        public void Stop()
        {
            m_timer.Stop();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            m_timer.Stop();
            var handler = Update;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private readonly Timer m_timer;
    }
}
