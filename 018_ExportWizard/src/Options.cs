using System;
using System.Reflection;

namespace ExportWizard
{
    /// <summary>
    /// The wizard's command line, as the DCC starts it: "-name value" pairs, each setting the
    /// property of that name (case ignored), e.g. -projectRoot d:/hub -dccCommsId HomeIpc
    /// -hostWnd 0. Unknown names are ignored.
    /// </summary>
    public class Options
    {
        private static Options _options = new Options();
        public static Options Get { get { return _options; } }

        public string ProjectRoot { get; set; } = "";
        public string SourceRel { get; set; } = "";
        public string SourceFile { get; set; } = "";
        public string SourceExt { get; set; } = "";
        public string LocalisationFilePath { get; set; } = "";
        public string LocalisedRegion { get; set; } = "English";
        public string PipelineFile { get; set; } = "";
        public string ExportWizardConfigFilePath { get; set; } = "";
        public string PresetDir { get; set; } = "";
        public string ProfilePresetFileIn { get; set; } = "";
        public string ProfilePresetFileOut { get; set; } = "";
        public string DefaultProfile { get; set; } = "";
        /// <summary>The user's profile, "internal" or "external".</summary>
        public string Profile { get; set; } = "internal";
        public string Dcc { get; set; } = "";
        public string DccCommsId { get; set; } = "";
        public IntPtr HostWnd { get; set; }

        public void ProcessCommandLine(string[] args)
        {
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (!args[i].StartsWith("-"))
                    continue;
                PropertyInfo property = GetType().GetProperty(args[i].Substring(1),
                    BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property == null)
                    continue;
                string value = args[++i];
                property.SetValue(this, property.PropertyType == typeof(IntPtr) ? (object)new IntPtr(long.Parse(value)) : value, null);
            }
        }
    }
}
