/*
 * Runs PipelineLib pipelines of SingleProcess steps with a listener that records which steps ran
 * and what lines their processes printed. The listener refuses every step in the Skip group, and
 * step text is resolved through a StringResolver before running. The tests check that resolved
 * steps run in order while refused ones do not, that a failing step ends the run with an
 * exception, and how ProcessOutputParse sorts lines by their prefix.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NUnit.Framework;
using PipelineLib;

namespace PipelineLib.Tests
{
    [TestFixture]
    public class PipelineRunTests
    {
        class Listener : PipelineProgressListener
        {
            public readonly List<string> Ran = new List<string>();
            public readonly List<string> Output = new List<string>();

            /// <summary>
            /// Returning false for the Skip group makes the pipeline skip that step; every other
            /// step is recorded under its resolved description.
            /// </summary>
            public override bool OnExecuteTask(Process proc, string group)
            {
                if (group == "Skip")
                    return false;
                Ran.Add(proc.Description);
                return true;
            }

            public override void OnProcessOutput(object sender, System.Diagnostics.DataReceivedEventArgs e)
            {
                if (e.Data != null)
                    lock (Output) Output.Add(e.Data);
            }
        }

        static SingleProcess Step(string description, string type, string command, string arguments, string group = null)
        {
            return new SingleProcess { Description = description, ProcessType = type, Command = command, Arguments = arguments, Group = group };
        }

        [Test]
        public void RunsResolvedStepsAndSkipsWhatTheListenerRefuses()
        {
            string file = Path.GetTempFileName();
            Pipeline pipeline = new Pipeline { Name = "p" };
            pipeline.ProcessSet = new[] {
                Step("write $WHAT", "CreateFile", file, "$WHAT"),
                Step("skipped", "Run", "false", "", "Skip"),
                Step("echo", "Run", "sh", "-c \"echo made $WHAT\"") };
            StringResolver resolver = new StringResolver();
            resolver.Add("$WHAT", "chair");
            Listener listener = new Listener();

            pipeline.Execute(resolver, listener, new ManualResetEvent(false));

            CollectionAssert.AreEqual(new[] { "write chair", "echo" }, listener.Ran);
            Assert.AreEqual("chair", File.ReadAllText(file));
            // The echo output arrives asynchronously, so the test waits before checking it.
            Thread.Sleep(200);
            CollectionAssert.Contains(listener.Output, "made chair");
            File.Delete(file);
        }

        [Test]
        public void FailedStepEndsTheRun()
        {
            Pipeline pipeline = new Pipeline { Name = "p" };
            pipeline.ProcessSet = new[] { Step("fails", "Run", "false", ""), Step("after", "Run", "true", "") };
            Listener listener = new Listener();
            // false exits non-zero, so Execute throws and the after step never reaches the
            // listener.
            PipelineExecutionException e = Assert.Throws<PipelineExecutionException>(() =>
                pipeline.Execute(new StringResolver(), listener, new ManualResetEvent(false)));
            Assert.AreEqual("The task 'fails' failed.", e.Message);
            CollectionAssert.AreEqual(new[] { "fails" }, listener.Ran);
        }

        [Test]
        public void OutputLinesAreSortedByKind()
        {
            ProcessOutputParse parse = new ProcessOutputParse();
            List<string> seen = new List<string>();
            parse.ParsedOutput += (type, message) => seen.Add(type + " " + message);
            parse.ProgressOutput += (task, pct) => seen.Add(task + " " + pct);
            foreach (string line in new[] { "ERROR: bad", "WARNING: odd", "PROGRESS: 40 export", "plain" })
                parse.LogProcessOutput_SingleLine(line);
            // ERROR and WARNING lines keep their prefix in the message, the PROGRESS line becomes
            // a task and a percent, and an unprefixed line is INFORMATIONAL.
            CollectionAssert.AreEqual(new[] { "ERROR ERROR: bad", "WARNING WARNING: odd", "export 40", "INFORMATIONAL plain" }, seen);
        }
    }
}
