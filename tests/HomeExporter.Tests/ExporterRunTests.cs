/*
 * Runs the built HomeExporter.exe under mono against a Pipeline.xml written into a fresh temp
 * tools tree. The test then checks the output file and the exit code. The only group asked for is
 * Check, whose process runs the nested Check pipeline. That pipeline's shell task exits with the
 * code passed through the $CHECK_EXIT alias, so one run can succeed and a second can fail.
 */
using System.Diagnostics;
using System.IO;
using NUnit.Framework;

namespace HomeExporter.Tests
{
    /// <summary>
    /// Runs the exporter silently in a tools tree whose Pipeline/Pipeline.xml the test writes.
    /// </summary>
    [TestFixture]
    public class ExporterRunTests
    {
        /// <summary>
        /// $OUT is aliased to out.txt, which is relative and so lands in the working directory. The
        /// CreateFile process has no group and writes $NAME to it. The Render process would append
        /// a line, and the Check process runs the pipeline named Check.
        /// </summary>
        const string Pipelines = @"<Pipelines><AliasSet><Alias><key>$OUT</key><value>out.txt</value></Alias></AliasSet><PipelineSet>
  <Pipeline><Name>Export</Name><ProcessSet>
    <Process><Description>Write</Description><ProcessType>CreateFile</ProcessType><Command>$OUT</Command><Arguments><Argument>$NAME</Argument></Arguments></Process>
    <Process><Description>Render</Description><Group>Render</Group><Command>sh</Command><Arguments><Argument>-c</Argument><Argument>""echo rendered >> $OUT""</Argument></Arguments></Process>
    <Process><Description>Check</Description><Group>Check</Group><ProcessType>Pipeline</ProcessType><Command>Check</Command></Process>
  </ProcessSet></Pipeline>
  <Pipeline><Name>Check</Name><ProcessSet>
    <Process><Description>Nested</Description><Group>Other</Group><Command>sh</Command><Arguments><Argument>-c</Argument><Argument>""exit $CHECK_EXIT""</Argument></Arguments></Process>
  </ProcessSet></Pipeline>
</PipelineSet></Pipelines>";

        /// <summary>
        /// Passes pipeline Export, group Check, $NAME=sofa and the given $CHECK_EXIT as aliases,
        /// then returns the exporter's exit code. The working directory is tools/work, which is
        /// where out.txt is written.
        /// </summary>
        static int Run(string tools, string checkExit)
        {
            string exe = Path.Combine(TestContext.CurrentContext.TestDirectory, "HomeExporter.exe");
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" -pipelinename Export -group Check -alias $NAME=sofa -alias $CHECK_EXIT=" + checkExit + " -silent");
            start.WorkingDirectory = Path.Combine(tools, "work");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (Process exporter = Process.Start(start))
            {
                // Standard output is read asynchronously and the result is dropped. Draining the
                // redirected pipe keeps the child from blocking on a full buffer.
                exporter.StandardOutput.ReadToEndAsync();
                // The wait is limited to 60 seconds. A hung exporter is killed and the test fails.
                if (!exporter.WaitForExit(60000))
                {
                    exporter.Kill();
                    Assert.Fail("the exporter did not finish");
                }
                return exporter.ExitCode;
            }
        }

        [Test]
        public void RunsTheNamedPipelineWithItsGroupsAndFailsOnAnError()
        {
            // A random folder name gives each run its own tools tree.
            string tools = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            foreach (string folder in new[] { "ArtTools", "Config", "Pipeline", "work" })
                Directory.CreateDirectory(Path.Combine(tools, folder));
            File.WriteAllText(Path.Combine(tools, "Pipeline", "Pipeline.xml"), Pipelines);

            Assert.AreEqual(0, Run(tools, "0"));
            // The Render group was not asked for; the nested pipeline's task runs inside the accepted Check.
            Assert.AreEqual("sofa\n", File.ReadAllText(Path.Combine(tools, "work", "out.txt")));
            // A nested task exiting with 3 makes the exporter itself exit with 1, not 3.
            Assert.AreEqual(1, Run(tools, "3"));
            Directory.Delete(tools, true);
        }
    }
}
