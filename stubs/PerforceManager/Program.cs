// Stand-in for the source-control helper program that 004 AutoObjectEditor starts
// (-perforceManagerPath) to check an object's files out: `-a <action> -f "<folder>/*"` (the files
// of a folder) or `-a <action> -x <response file>` (one file a line). It does not talk to a
// server: it makes each existing file writable, as a checkout leaves it, and reports the action
// and the files on the console and in perforcemanager.log in its folder.
using System;
using System.Collections.Generic;
using System.IO;

namespace PerforceManager
{
    static class Program
    {
        static int Main(string[] args)
        {
            string action = "";
            List<string> files = new List<string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "-a")
                    action = args[i + 1];
                else if (args[i] == "-f")
                {
                    string folder = Path.GetDirectoryName(args[i + 1]);
                    if (Directory.Exists(folder))
                        files.AddRange(Directory.GetFiles(folder, Path.GetFileName(args[i + 1])));
                }
                else if (args[i] == "-x" && File.Exists(args[i + 1]))
                    files.AddRange(File.ReadAllLines(args[i + 1]));
            }

            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "perforcemanager.log");
            foreach (string file in files)
            {
                if (File.Exists(file))
                    File.SetAttributes(file, File.GetAttributes(file) & ~FileAttributes.ReadOnly);
                string line = "perforce manager stand-in: action " + action + " " + file;
                Console.WriteLine(line);
                File.AppendAllText(log, line + Environment.NewLine);
            }
            return 0;
        }
    }
}
