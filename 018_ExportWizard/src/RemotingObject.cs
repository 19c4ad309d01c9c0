/*
 * Lets another process, through .NET Remoting, call Activate on Program._instance.
 */
using System;
using System.Runtime.Remoting;
using System.Windows.Forms;


namespace ExportWizard
{
    class RemotingObject : MarshalByRefObject
    {
        /// <summary>
        /// Runs in the hosting process because MarshalByRefObject callers hold a proxy.
        /// </summary>
        public void WakeUp() { Program._instance.Activate(); }
    }
}
