using System;
using System.Windows.Forms;

namespace Pridaren.Controls
{
    public partial class UpdateGuardTimer : IDisposable
    {
        /// <summary>Constructor for callers that pass the framework timer's third argument; it makes no difference here</summary>
        public UpdateGuardTimer(Control control, int interval, bool deferred)
            : this(control, interval)
        {
        }

        /// <summary>Gets whether an update is pending</summary>
        public bool Enabled
        {
            get { return m_timer.Enabled; }
        }

        /// <summary>Requests an update without putting off one that is already pending</summary>
        public void RequestUpdateDeferred()
        {
            if (!m_timer.Enabled)
                m_timer.Start();
        }

        public void Dispose()
        {
            m_timer.Dispose();
        }
    }
}
