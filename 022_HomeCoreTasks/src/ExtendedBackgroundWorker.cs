using System.ComponentModel;
using System.Threading;

namespace Home.Core.Tasks
{
    /// <summary>
    /// A BackgroundWorker that can also be stopped at once, not only asked to cancel.
    /// </summary>
    public class ExtendedBackgroundWorker : BackgroundWorker
    {
        private Thread m_thread;

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            m_thread = Thread.CurrentThread;
            try
            {
                base.OnDoWork(e);
            }
            catch (ThreadAbortException)
            {
                e.Cancel = true;
                Thread.ResetAbort();
            }
            finally
            {
                m_thread = null;
            }
        }

        /// <summary>
        /// Asks the work to cancel and aborts the thread running it. Throws when the worker does
        /// not support cancellation.
        /// </summary>
        public virtual void StopImmediately()
        {
            CancelAsync();
            Thread thread = m_thread;
            if (thread != null)
                thread.Abort();
        }
    }
}
