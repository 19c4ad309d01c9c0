using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DccComms;

namespace TestHosts
{
    /// <summary>The host's side in the tests of the tools that talk to it: records "func a,b" per call.</summary>
    public class RecordingHost : IDccComms
    {
        public readonly List<string> Calls = new List<string>();
        public Func<string, object[], object> Answer;

        public RecordingHost(string id, Func<string, object[], object> answer)
        {
            Answer = answer;
            DccCommsServer.Publish(id, this);
        }

        public object Call(string func, object[] args) { Record(func, args); return Answer(func, args); }
        public void CallAsync(string func, object[] args) { Record(func, args); }

        private void Record(string func, object[] args)
        {
            string line = func + " " + string.Join(",", args.Select(a => a is Array ? string.Join(",", ((Array)a).Cast<object>()) : a));
            lock (Calls) Calls.Add(line);
        }

        /// <summary>Waits up to five seconds for a call made without waiting for the host.</summary>
        public bool Received(string call)
        {
            for (int i = 0; i < 50; i++)
            {
                lock (Calls) if (Calls.Contains(call)) return true;
                Thread.Sleep(100);
            }
            return false;
        }
    }
}
