using System.Collections.Generic;
using System.Threading;
using NUnit.Framework;

namespace ProcessUtils.Tests
{
    [TestFixture]
    public class ProcessRunnerTests
    {
        [Test]
        public void RaisesALineEventPerStreamAndReturnsTheExitCode()
        {
            List<string> lines = new List<string>();
            ProcessRunner runner = new ProcessRunner("/bin/sh", "-c \"echo out; echo err >&2; exit 3\"");
            runner.OnStandardOutMsgReceived += delegate(string msg) { lock (lines) lines.Add("out:" + msg); };
            runner.OnStandardErrMsgReceived += delegate(string msg) { lock (lines) lines.Add("err:" + msg); };

            Assert.AreEqual(3, runner.Run());
            // The reader threads may still be handing on the last lines when Run returns.
            Assert.IsTrue(SpinWait.SpinUntil(() => { lock (lines) return lines.Count == 2; }, 5000));
            CollectionAssert.AreEquivalent(new[] { "out:out", "err:err" }, lines);
        }

        [Test, Timeout(30000)]
        public void AMissingProgramFailsRunWithTheStartError()
        {
            ProcessRunner runner = new ProcessRunner("/no/such/tool", "");
            System.Exception e = Assert.Throws<System.InvalidOperationException>(() => runner.Run());
            // The start failure itself is passed on, not lost in the reader or run threads.
            Assert.IsInstanceOf<System.ComponentModel.Win32Exception>(e.InnerException);
        }
    }
}
