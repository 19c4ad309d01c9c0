using System;
using System.ComponentModel;
using System.Runtime.Remoting.Messaging;
using System.Threading;

namespace Home.TargetComms
{
    /// <summary>
    /// Class used to asynchronously connect to a PS3.
    /// </summary>
    internal class PS3AsyncConnectWorker
    {
        private readonly int m_targetId;
        private readonly PS3Target.ConnectedDelegate m_completed;
        private readonly AsyncOperation m_async;
        private readonly PS3TargetManager.ConnectCompleteHandler m_userConnectCallback;
        private SNRESULT m_result;

        public PS3AsyncConnectWorker(int targetId, PS3Target.ConnectedDelegate completed, PS3TargetManager.ConnectCompleteHandler userConnectCallback)
        {
            m_targetId = targetId;
            m_completed = completed;
            m_userConnectCallback = userConnectCallback;

            // The operation is created on the constructing thread, so Post later runs the
            // completion on that thread's synchronization context (or the thread pool if it has
            // none).
            m_async = AsyncOperationManager.CreateOperation(null);
        }

        public IAsyncResult PerformAsyncConnect()
        {
            PerformConnectDelegate worker = new PerformConnectDelegate(ConnectAsync);
            // The delegate runs on a thread-pool thread; CallbackMethod runs on that same thread
            // once ConnectAsync returns.
            IAsyncResult result = worker.BeginInvoke(new AsyncCallback(CallbackMethod), this);

            return result;
        }

        public SNRESULT ConnectResult
        {
            get { return m_result; }
        }

        #region Private Helpers

        /// <summary>
        /// Runs off the calling thread; the result is only read after this returns, through
        /// CallbackMethod.
        /// </summary>
        private void ConnectAsync()
        {
            // A throw is reported as a failed connect, not as the default SN_S_OK, and is not left
            // for EndInvoke to rethrow on the worker thread, which would end the process.
            try
            {
                PS3TMAPI.InitTargetComms();
                m_result = PS3TMAPI.Connect(m_targetId, PS3TargetUtils.AppName);
            }
            catch (Exception)
            {
                m_result = SNRESULT.SN_E_NOT_CONNECTED;
            }
        }

        private void CallbackMethod(IAsyncResult ar)
        {
            AsyncResult result = (AsyncResult)ar;
            PerformConnectDelegate del = (PerformConnectDelegate)result.AsyncDelegate;

            // The connect result and user callback are captured here so they reach PS3Target on
            // the creator's context rather than the worker thread.
            SendOrPostCallback connectedCallback = delegate(object sender)
            {
                if (m_completed != null)
                    m_completed(m_result, m_userConnectCallback);
            };

            if (m_async != null)
            {
                m_async.Post(connectedCallback, this);
            }

            // EndInvoke is needed to finish the BeginInvoke call; ConnectAsync catches its own
            // exceptions, so there is none for it to rethrow.
            del.EndInvoke(ar);
        }

        #endregion Private Helpers

        #region Constants and Fields

        internal delegate void PerformConnectDelegate();

        #endregion
    }
}
