using System;
using System.Collections.Generic;
using System.IO;

namespace Home.Plugin
{
    /// <summary>
    /// Runs each plug-in of a configuration over the input path; with logging on, writes every
    /// message to the log file ("Severity: message" per line).
    /// </summary>
    public class PluginFramework
    {
        public PluginFramework()
        {
        }

        public PluginFramework(string inputPath, PluginConfiguration configuration)
        {
            InputPath = inputPath;
            Configuration = configuration;
        }

        public string InputPath { get; set; }
        public PluginConfiguration Configuration { get; set; }
        public bool EnableLogging { get; set; }
        public string LogFile { get; set; }

        public PluginResultsSet ProcessPlugins()
        {
            PluginResultsSet set = new PluginResultsSet();
            foreach (PluginConfiguration.Entry entry in Configuration.Entries)
            {
                set.Results.Add(entry.Plugin.Run(InputPath, entry.ResourceRoot, new List<object>(entry.Keys)));
            }
            if (EnableLogging && !string.IsNullOrEmpty(LogFile))
            {
                WriteLog(set);
            }
            return set;
        }

        private void WriteLog(PluginResultsSet set)
        {
            using (StreamWriter writer = new StreamWriter(LogFile))
            {
                writer.WriteLine("Validation of " + InputPath + " at " + DateTime.Now);
                foreach (PluginResult result in set.Results)
                {
                    Write(writer, "Fatal", result.Fatals);
                    Write(writer, "Error", result.Errors);
                    Write(writer, "Warning", result.Warnings);
                    Write(writer, "Message", result.Messages);
                }
            }
        }

        private static void Write(StreamWriter writer, string severity, List<PluginMessage> messages)
        {
            foreach (PluginMessage message in messages)
                writer.WriteLine(severity + ": " + message.Message);
        }
    }
}
