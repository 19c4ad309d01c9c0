/*
 * Classifies each output line of a task and raises events. A PROGRESS line raises only
 * ProgressOutput. Every other line raises ParsedOutput with its type and the whole line.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace PipelineLib
{
    /// <summary>
    /// Reads what a task prints, line by line: "ERROR: ..." and "WARNING: ..." lines become error
    /// and warning entries, "PROGRESS: 42 task" lines progress, and any other line information.
    /// </summary>
    public class ProcessOutputParse
    {
        public delegate void ParsedOutputDelegate(EntryType type, string message);
        public delegate void ProgressOutputDelegate(string task, int pct);

        public event ParsedOutputDelegate ParsedOutput;
        public event ProgressOutputDelegate ProgressOutput;

        /// <summary>
        /// Group 1 holds the percentage digits and group 2 the rest, so "PROGRESS: 42 Baking" gives
        /// task "Baking" and 42.
        /// </summary>
        private static readonly Regex s_progress = new Regex(@"^PROGRESS:\s*(\d+)\s*(.*)$");

        public virtual void ProcessOutputHandler(object sender, DataReceivedEventArgs e)
        {
            // Null Data marks the end of the output stream and is dropped.
            if (e.Data != null)
                LogProcessOutput_SingleLine(e.Data);
        }

        public void LogProcessOutput_SingleLine(string line)
        {
            Match progress = s_progress.Match(line);
            if (progress.Success)
            {
                if (ProgressOutput != null)
                    ProgressOutput(progress.Groups[2].Value, int.Parse(progress.Groups[1].Value));
                return;
            }

            EntryType type = EntryType.INFORMATIONAL;
            // The prefix checks are case-sensitive, and the line is passed whole, prefix included.
            if (line.StartsWith("ERROR:"))
                type = EntryType.ERROR;
            else if (line.StartsWith("WARNING:"))
                type = EntryType.WARNING;
            if (ParsedOutput != null)
                ParsedOutput(type, line);
        }
    }
}
