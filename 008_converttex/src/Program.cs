/*
 * Converts scene files under the folder given as the first argument by running mayabatch with a
 * configured script, at most two at a time, and keeps Perforce in step. Each scene is checked with
 * fstat, and skipped if it is already opened; otherwise it is opened for edit and converted. After
 * every conversion has finished, any .tga file that fstat does not report as mapped is opened for
 * add.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using P4COM;

namespace convert_tex
{
    class Program
    {
        static P4COM.p4 p4;

        static void Main(string[] args)
        {
            p4 = new P4COM.p4Class();
            p4.ParseForms();
            p4.Connect();

            // Get the files
            DirectoryInfo sd = new DirectoryInfo(args[0]);

            foreach (FileInfo file in sd.GetFiles("*.m?", SearchOption.AllDirectories))
            {
                if (IsFileInUse(file))
                    Console.WriteLine(file.FullName + " is in use");
                else
                    ConvertMaya(file.FullName);
            }

            // wait for the processes to exit
            while (procs.Count > 0)
            {
                // All conversions must finish before the .tga scan, so that the textures they
                // write are picked up by it.
                WaitForProcessExit();
            }

            // see if we have any old tga files
            foreach (FileInfo file in sd.GetFiles("*.tga", SearchOption.AllDirectories))
            {
                if (!IsFileMapped(file))
                {
                    p4.run("add \"" + file.FullName + "\"");
                }
            }

            p4.Disconnect();            
        }

        private static void ConvertMaya(string filename)
        {
            p4.run("edit \"" + filename + "\"");
           
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = "mayabatch.exe";
            // The script path is the ConvertScript app setting, taken relative to the program's
            // own directory rather than the working directory.
            psi.Arguments = "-file \"" + filename + "\" -script \"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, System.Configuration.ConfigurationManager.AppSettings["ConvertScript"]) + "\"";
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.CreateNoWindow = true;

            Process proc = Process.Start(psi);
            // The handler is attached before BeginOutputReadLine, so no output line is read
            // without it.
            proc.OutputDataReceived += new DataReceivedEventHandler(proc_OutputDataReceived);
            proc.BeginOutputReadLine();
            // After adding, this blocks until fewer than two processes remain, so that at most two
            // conversions run at once.
            procs.Add(proc);

            // wait for a process to finish
            while (procs.Count >= 2)
                WaitForProcessExit();
        }

        // keep a list of our processes
        static List<Process> procs = new List<Process>();

        /// <summary>
        /// Removes at most one exited process per call, returning right after Remove so the list is
        /// not changed while it is being enumerated. When none has exited it sleeps 100 ms, so
        /// callers poll in a loop.
        /// </summary>
        static void WaitForProcessExit()
        {
            foreach (Process proc in procs)
            {
                if (proc.HasExited)
                {
                    proc.CancelOutputRead();
                    procs.Remove(proc);
                    return;
                }
            }
            Thread.Sleep(100);
        }

        static void proc_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            Process proc = (Process)sender;
            // The prefix is the process's current position in procs, which shifts as other entries
            // are removed.
            Console.Write("<" + procs.IndexOf(proc) + "> ");
            Console.WriteLine(e.Data);
        }

        private static bool IsFileInUse(FileInfo file)
        {
            String[] result = (String[])p4.run("fstat \"" + file.FullName + "\"");
            foreach (String line in result)
            {
                // An "action" field in fstat output means the file is opened in some changelist.
                if (line.StartsWith("action "))
                    return true;
            }
            return false;
        }


        private static bool IsFileMapped(FileInfo file)
        {
            string[] result = (string[])p4.run("fstat \"" + file.FullName + "\"");
            foreach (string line in result)
            {
                if (line.StartsWith("isMapped"))
                    return true;
            }
            return false;
        }



    }
}
