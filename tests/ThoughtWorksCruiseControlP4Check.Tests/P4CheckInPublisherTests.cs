/*
 * Tests that the CruiseControl Perforce check-in publisher copies a build output into a workspace,
 * resolves it against a newer depot revision, submits it and labels it. A TestDepot and a second
 * client named other set up a stale workspace. The publisher is then run once for a failed build
 * and once for a successful one. Build supplies the build server's IIntegrationResult with only
 * the fields the publisher is given here.
 */
using System;
using System.Collections;
using System.IO;
using NUnit.Framework;
using P4COM;
using ThoughtWorks.CruiseControl.Core;
using ThoughtWorks.CruiseControl.P4CheckInPublisher;
using ThoughtWorks.CruiseControl.Remote;

namespace Games.Tests
{
    public class P4CheckInPublisherTests
    {
        /// <summary>The build server's part: the result of one build.</summary>
        private class Build : IIntegrationResult
        {
            public IntegrationStatus Status { get; set; }
            public BuildCondition BuildCondition { get; set; }
            public bool Fixed { get; set; }
            public string Label { get; set; }
        }

        [Test]
        public void SuccessfulBuildResolvesSubmitsAndLabelsTheOutput()
        {
            // Revision 1 of //bin/tool.dll, with the text first, is submitted from the test
            // workspace.
            TestDepot depot = new TestDepot();
            depot.Write("bin/tool.dll", "first");
            depot.P4.run("add //bin/tool.dll");
            depot.P4.run("submit -r -d first");
            // Another workspace submits a newer revision, so the publisher must resolve before it submits.
            p4 other = new p4Class();
            other.Port = depot.P4.Port;
            other.Client = "other";
            // ParseForms comes before the client -o and client -i runs, so the client spec can be
            // read into form variables, have its Root changed, and be written back.
            other.ParseForms();
            other.Connect();
            other.run("client -o");
            other.set_Var("Root", Path.Combine(depot.Root, "other"));
            other.run("client -i");
            Directory.CreateDirectory(Path.Combine(depot.Root, "other/bin"));
            File.WriteAllText(Path.Combine(depot.Root, "other/bin/tool.dll"), "other");
            other.run("edit //bin/tool.dll");
            // This submit makes revision 2 from the other client, so the test workspace's copy is
            // now out of date.
            other.run("submit -d other");
            string output = Path.Combine(depot.Root, "tool.dll");
            File.WriteAllText(output, "built");
            // The publisher is given no port, so P4PORT makes it connect to this test depot.
            Environment.SetEnvironmentVariable("P4PORT", depot.P4.Port);

            P4CheckInPublisher publisher = new P4CheckInPublisher();
            publisher.Client = "test";
            publisher.P4CheckInJobs = new ArrayList { new P4CheckInJob { From = output, To = Path.Combine(depot.Workspace, "bin"), DepotPath = "//bin/tool.dll" } };
            publisher.Triggers = new ArrayList { new TriggerConditionClass { Condition = TriggerCondition.IfModificationExists } };
            publisher.p4Labeller = new p4Labeller { Prefix = "nightly", DepotView = "//bin/..." };
            // For the failed build, the workspace copy must stay at first, because nothing was
            // published.
            publisher.Run(new Build { Status = IntegrationStatus.Failure, BuildCondition = BuildCondition.IfModificationExists, Label = "11" });
            Assert.AreEqual("first", File.ReadAllText(Path.Combine(depot.Workspace, "bin/tool.dll")));
            publisher.Run(new Build { Status = IntegrationStatus.Success, BuildCondition = BuildCondition.IfModificationExists, Label = "12" });

            Assert.AreEqual("built", File.ReadAllText(Path.Combine(depot.Workspace, "bin/tool.dll")));
            string fstat = string.Join(" ", depot.P4.run("fstat //bin/tool.dll"));
            // Revision 3 is the publisher's own submit, made on top of the other client's revision
            // 2.
            StringAssert.Contains("headRev 3 headChange 3 action edit", fstat);
            // The label name is the prefix, an underscore and the build label, so nightly_12 comes
            // from the successful run.
            depot.P4.run("label -o nightly_12");
            Assert.AreEqual("//bin/...", depot.P4.get_Var("View"));
        }
    }
}
