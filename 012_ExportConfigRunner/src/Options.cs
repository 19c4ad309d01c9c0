using System;

namespace ExportConfigRunner
{
    /// <summary>
    /// The runner's command line: "-name value" pairs (names in any case) and the
    /// -justgetdcccommands flag; unknown names are ignored.
    /// </summary>
    class Options
    {
        public string ExportConfigFile { get; set; }
        public string PipelineFile { get; set; }
        public string Dcc { get; set; }
        /// <summary>The exporter program run for each pipeline.</summary>
        public string HomeExporter { get; set; }
        /// <summary>Arguments passed to every run of the exporter (aliases, excludes, log).</summary>
        public string BaseAliases { get; set; }
        public string LogFile { get; set; }
        public string IpcFilename { get; set; }
        public string IpcSize { get; set; }
        public bool JustGetDccCommands { get; set; }

        public void ProcessCommandLine(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                string name = args[i].TrimStart('-').ToLowerInvariant();
                if (name == "justgetdcccommands")
                {
                    JustGetDccCommands = true;
                    continue;
                }
                if (i + 1 >= args.Length)
                    break;
                string value = args[++i];
                switch (name)
                {
                    case "exportconfigfile": ExportConfigFile = value; break;
                    case "pipelinefile": PipelineFile = value; break;
                    case "dcc": Dcc = value; break;
                    case "homeexporter": HomeExporter = value; break;
                    case "basealiases": BaseAliases = value; break;
                    case "logfile": LogFile = value; break;
                    case "ipcname": IpcFilename = value; break;
                    case "ipcsize": IpcSize = value; break;
                    default: --i; break;
                }
            }
        }
    }
}
