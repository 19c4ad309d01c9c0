using System;
using System.Collections.Generic;

namespace PipelineLib
{
    /// <summary>
    /// The kind of a log entry; the values are the log tree's image indices (0 is a task node).
    /// </summary>
    public enum EntryType
    {
        ERROR = 1,
        WARNING = 2,
        INFORMATIONAL = 3
    }

    public class PipelineLogEntry
    {
        public EntryType Type;
        public string Message;
        public string Cause;
        public string Detail;
        public string Alias;
    }

    /// <summary>
    /// Keeps every entry of a run and writes each to the console as it comes.
    /// </summary>
    public class PipelineLog
    {
        public readonly List<PipelineLogEntry> Entries = new List<PipelineLogEntry>();

        public void WriteLogEntry(EntryType type, string message, string cause, string detail, string alias)
        {
            PipelineLogEntry entry = new PipelineLogEntry();
            entry.Type = type;
            entry.Message = message;
            entry.Cause = cause;
            entry.Detail = detail;
            entry.Alias = alias;
            lock (Entries)
                Entries.Add(entry);
            Console.WriteLine(type + ": " + message);
        }
    }
}
