using System.Collections.Generic;

namespace Home.Plugin
{
    /// <summary>
    /// Runs the configured plug-ins on one input and collects their results; with logging on,
    /// the results are also written to the log file.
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
                // each run gets its own copy: a plug-in may drop keys from it
                set.Results.Add(entry.Plugin.Run(InputPath, entry.ResourceRoot, new List<object>(entry.Keys)));
            }
            if (EnableLogging)
            {
                set.Write(LogFile, InputPath);
            }
            return set;
        }
    }
}
