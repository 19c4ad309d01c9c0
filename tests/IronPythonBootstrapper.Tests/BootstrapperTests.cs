/*
 * Runs the bootstrapper executable under mono as a child process, feeds text to its standard
 * input, and returns its standard output after checking that it exits with code 0. One test runs a
 * script next to the executable with an extra option whose value comes from a JSON file. The
 * others drive the interactive loop through expressions, help lookups, an error, exit and plain
 * end of input.
 */
using System.Diagnostics;
using System.IO;
using NUnit.Framework;

namespace IronPythonBootstrapper.Tests
{
    [TestFixture]
    public class BootstrapperTests
    {
        private static string Run(string arguments, string input)
        {
            string exe = typeof(ConsolePythonService).Assembly.Location;
            // The executable path is quoted to survive spaces, and the temp folder is used as the
            // working directory.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = Path.GetTempPath()
            };
            using (Process process = Process.Start(info))
            {
                process.StandardInput.Write(input);
                // Closing standard input marks the end of input; reading all output before
                // WaitForExit keeps the child from blocking on a full output pipe.
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.AreEqual(0, process.ExitCode);
                return output;
            }
        }

        [Test]
        public void RunsAScriptBesideTheExeWithACustomOptionAsEnvironmentVariable()
        {
            string pack = Path.GetTempFileName();
            File.WriteAllText(pack, @"{ ""packid"": ""from-option"" }");

            // --pack is not a fixed option; the test expects the script to see its value through
            // an environment variable and print the packid read from the JSON file.
            string output = Run("-s achievementmanager_example.py --pack \"" + pack + "\"", "");
            File.Delete(pack);

            StringAssert.Contains(">>> PackId: from-option", output);
        }

        [Test]
        public void InteractiveLoopRunsCommandsAndHelpUntilExit()
        {
            // A division by zero does not end the loop, but exit does, so the print after it must
            // never run.
            string output = Run("", "v = Vector3(1, 2, 3)\nv.Y\nhelp(Vector3)\nhelp(Missing)\n1/0\nexit\nprint('after exit')\n");

            StringAssert.Contains(">>> 2.0", output);
            StringAssert.Contains(">>> HdkApi.Core.Maths.Vector3 - A position or direction", output);
            StringAssert.Contains(">>> No help for Missing", output);
            StringAssert.DoesNotContain("after exit", output);
        }

        [Test]
        public void InteractiveLoopEndsAtTheEndOfInput()
        {
            // Without an exit command, the loop ends when input runs out and still exits with 0.
            StringAssert.Contains(">>> 2.0", Run("", "Vector3(1, 2, 3).Y\n"));
        }
    }
}
