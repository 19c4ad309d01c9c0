/*
 * Runs the built ExportConfigRunner.exe under mono against a sample export config. Its
 * -homeexporter is a shell script that appends each invocation's arguments to calls.txt as one
 * line, so the test can check how many exporter runs happened and with which options. Uses mono,
 * chmod and sh, so it needs a Unix-like host.
 */
using System.Diagnostics;
using System.IO;
using NUnit.Framework;

namespace ExportConfigRunner.Tests
{
    [TestFixture]
    public class RunnerTests
    {
        [Test]
        public void RunsTheExporterForEachSelectedPipelineWithItsOptions()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string exporter = Path.Combine(dir, "exporter.sh");
            File.WriteAllText(exporter, "#!/bin/sh\necho \"$@\" >> " + dir + "/calls.txt\n");
            // The script must be executable before the runner can start it; WaitForExit ensures
            // chmod has finished first.
            Process.Start("chmod", "+x " + exporter).WaitForExit();
            string config = Path.Combine(TestContext.CurrentContext.TestDirectory, "../../UnitTests/ExportConfig.out.xml");

            ProcessStartInfo start = new ProcessStartInfo("mono", "ExportConfigRunner.exe -exportconfigfile \"" + config + "\" -homeexporter " + exporter + " -basealiases -group");
            start.WorkingDirectory = TestContext.CurrentContext.TestDirectory;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (Process runner = Process.Start(start))
            {
                // Standard output is drained before WaitForExit, because a redirected stream that
                // fills its buffer would block the runner.
                runner.StandardOutput.ReadToEnd();
                runner.WaitForExit();
                Assert.AreEqual(0, runner.ExitCode);
            }

            string[] calls = File.ReadAllLines(Path.Combine(dir, "calls.txt"));
            // Three lines means three pipelines were exported. The first is Pipeline0 carrying
            // -group and the three aliases; the third is Pipeline3.
            Assert.AreEqual(3, calls.Length);
            Assert.AreEqual("-pipelinename Pipeline0 -silent -group -alias $ALIAS_TAG0=alias_tag0 -alias $ALIAS_TAG1=alias_tag1 -alias $ALIAS_TAG2=alias_tag2 -indices 0 ", calls[0]);
            StringAssert.StartsWith("-pipelinename Pipeline3 -silent", calls[2]);
            Directory.Delete(dir, true);
        }
    }
}
