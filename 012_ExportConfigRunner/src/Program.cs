/*
 * Reads the options, loads the export config, then runs the exporter once for each selected
 * pipeline in turn. Each run is logged and awaited before the next one starts.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace ExportConfigRunner
{
    /// <summary>
    /// Runs the exporter once for each pipeline the export config selects, with the base
    /// arguments and that pipeline's aliases and task indices; stops at the first failed run.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            Options options = new Options();
            options.ProcessCommandLine(args);
            // Without the config file or the exporter path there is nothing to run, so usage is
            // printed and 1 returned.
            if (options.ExportConfigFile == null || options.HomeExporter == null)
            {
                Console.WriteLine("usage: ExportConfigRunner -exportconfigfile <file> -homeexporter <exe> [-basealiases \"<args>\"] [-pipelineFile <file>] [-dcc <name>] [-logFile <file>] [-ipcName <name>] [-ipcSize <bytes>]");
                return 1;
            }

            ExportConfig.Get.InitDoc(options.ExportConfigFile);
            foreach (string pipeline in ExportConfig.Get.GetPipelinesToRun())
            {
                // Concatenating a null BaseAliases adds nothing, so the base aliases may be left
                // out.
                string arguments = "-pipelinename " + pipeline + " -silent " + options.BaseAliases + " " + ExportConfig.Get.GetCommandLineOptions(pipeline);
                Log(options, options.HomeExporter + " " + arguments);
                using (Process exporter = Process.Start(new ProcessStartInfo(options.HomeExporter, arguments) { UseShellExecute = false }))
                {
                    exporter.WaitForExit();
                    Log(options, pipeline + " exited with " + exporter.ExitCode);
                    // A nonzero exit code becomes this program's own exit code, and the remaining
                    // pipelines are not run.
                    if (exporter.ExitCode != 0)
                        return exporter.ExitCode;
                }
            }
            return 0;
        }

        static void Log(Options options, string line)
        {
            Console.WriteLine(line);
            // The console always gets the line; the log file gets it only when one was given, and
            // lines are appended across runs.
            if (!string.IsNullOrEmpty(options.LogFile))
                File.AppendAllText(options.LogFile, line + Environment.NewLine);
        }
    }
}
