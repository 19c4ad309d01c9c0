/*
 * Starts a program from the test output folder under mono in a chosen working directory and
 * returns its standard output as a string.
 */
using System.Diagnostics;
using System.IO;
using NUnit.Framework;

namespace AnimCompressionPreset.Tests
{
    /// <summary>
    /// Runs a program of the test's output folder under mono and returns what it printed.
    /// </summary>
    static class Run
    {
        public static string Mono(string exe, string workDir, params string[] args)
        {
            // Each argument is wrapped in quotes so paths and values that contain spaces stay one
            // argument.
            string arguments = "\"" + Path.Combine(TestContext.CurrentContext.TestDirectory, exe) + "\"";
            foreach (string arg in args)
                arguments += " \"" + arg + "\"";
            ProcessStartInfo info = new ProcessStartInfo("mono", arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.WorkingDirectory = workDir;
            using (Process process = Process.Start(info))
            {
                // Standard output is read to the end before WaitForExit, since waiting first could
                // stall once the output pipe's buffer fills.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
