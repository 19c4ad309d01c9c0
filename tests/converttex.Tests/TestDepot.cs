/*
 * Sets up a local Perforce depot and a client workspace named test under a new temporary folder,
 * and runs a test's program against them. The constructor creates the folders, connects P4 with
 * the depot folder as its port, and points the client's root at the workspace. Write then puts
 * files in the workspace, and RunProgram starts an executable under mono with the same port and
 * client in its environment. Nothing deletes the folder afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using NUnit.Framework;
using P4COM;

namespace Games.Tests
{
    /// <summary>A depot folder and a workspace under a temporary folder, and a program run against them.</summary>
    public class TestDepot
    {
        /// <summary>
        /// A random file name under the temp path, so every instance gets its own depot and
        /// workspace.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        public string Workspace { get { return Path.Combine(Root, "ws"); } }
        public readonly p4 P4 = new p4Class();

        public TestDepot()
        {
            Directory.CreateDirectory(Path.Combine(Root, "depot"));
            Directory.CreateDirectory(Workspace);
            P4.Port = Path.Combine(Root, "depot");
            P4.Client = "test";
            P4.ParseForms();
            P4.Connect();
            // client -o fetches the client spec, its Root is set to the workspace, and client -i
            // saves it, so depot paths map into ws.
            P4.run("client -o");
            P4.set_Var("Root", Workspace);
            P4.run("client -i");
        }

        /// <summary>
        /// Creates any missing parent folders; file is relative to the workspace, and the full path
        /// is returned.
        /// </summary>
        public string Write(string file, string text)
        {
            string path = Path.Combine(Workspace, file);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>Runs a program of the test's folder under mono with this depot's settings; gives its output.</summary>
        public string RunProgram(string exe, string args, string home = null)
        {
            // The executable is taken from the test assembly's folder, not from the working
            // directory.
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(TestContext.CurrentContext.TestDirectory, exe) + "\" " + args);
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.WorkingDirectory = Root;
            psi.EnvironmentVariables["P4PORT"] = P4.Port;
            psi.EnvironmentVariables["P4CLIENT"] = P4.Client;
            // The test folder goes first on PATH, so any programs the tool starts are found there
            // before anywhere else.
            psi.EnvironmentVariables["PATH"] = TestContext.CurrentContext.TestDirectory + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
            if (home != null)
                psi.EnvironmentVariables["HOME"] = home;
            using (Process process = Process.Start(psi))
            {
                // Standard output is read to the end before WaitForExit, so the child cannot block
                // on a full pipe while the test waits for it to exit.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // A non-zero exit fails the test, with the program's output as the message.
                Assert.AreEqual(0, process.ExitCode, output);
                return output;
            }
        }
    }
}
