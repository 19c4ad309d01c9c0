/*
 * Describes one pipeline step and runs it as an operating-system process. StartProcess dispatches
 * on ProcessType. Run, and any unrecognised type, launches Command with Arguments. CreateFile,
 * AppendFile and DeleteFile first do their file work synchronously, with Command as the path, and
 * then launch a process running "true", so every branch returns a Process the same way. RunProc is
 * the shared tail: it redirects stdout and stderr to the caller's ProcessOutputParse, can wire
 * process exit to a ManualResetEvent through the nested ProcExit, and starts asynchronous line
 * reads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.IO;

namespace PipelineLib
{
    [Serializable]
    public class SingleProcess
    {
        /// <summary>
        /// Holds the exit event for one process. The constructor resets the event so that one left
        /// set by an earlier step does not report this process as finished before it exits.
        /// </summary>
        private class ProcExit
        {
            ManualResetEvent m_event;

            public ProcExit(ManualResetEvent ev)
            {
                m_event = ev;
                m_event.Reset();
            }

            public void ProcessExitHandler(object sender, EventArgs e)
            {
                // Subscribed to Process.Exited; setting the event releases whoever waits on it.
                m_event.Set();
            }
        }


        // Known types so far:
        // Run, CreateFile, AppendFile, DeleteFile
        string m_type = "";
        public string ProcessType
        {
            get { return m_type; }
            set { m_type = value; }
        }

        string m_group;
        /// The group a step belongs to; a step with no group always runs.
        public string Group
        {
            get { return m_group; }
            set { m_group = value; }
        }

        string m_key = "";
        public string Key
        {
            get { return m_key; }
            set { m_key = value; }
        }

        string m_caption = "";
        public string Caption
        {
            get { return m_caption; }
            set { m_caption = value; }
        }

        string m_description = "";
        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        string m_command = "";
        
        /// Command is type-dependent. For Run, it is an executable
        public string Command
        {
            get { return m_command; }
            set { m_command = value; }
        }

        string m_arguments = "";

        public string Arguments
        {
            get { return m_arguments; }
            set { m_arguments = value; }
        }

        string m_directory = "";
        public string Directory
        {
            get { return m_directory; }
            set { m_directory = value; }
        }

        string m_inputFile = "";
        public string InputFile
        {
            get { return m_inputFile; }
            set { m_inputFile = value; }
        }


        /// <summary>
        /// Empty defaults here and for ButtonSet let callers enumerate without null checks when a
        /// step has no dynamic arguments or buttons.
        /// </summary>
        DynamicArgRequest[] m_argumentList = new DynamicArgRequest[0];
        public DynamicArgRequest[] ArgumentList
        {
            get { return m_argumentList; }
            set { m_argumentList = value; }
        }

        Dictionary<string, string> m_buttonSet = new Dictionary<string, string>();
        public Dictionary<string, string> ButtonSet
        {
            get { return m_buttonSet; }
            set { m_buttonSet = value; }
        }
        
        public System.Diagnostics.Process StartProcess(ProcessOutputParse parse)
        {
            return StartProcess(parse, null);
        }

        /// <summary>
        /// When exitEvent is null, no exit notification is wired.
        /// </summary>
        public System.Diagnostics.Process StartProcess(ProcessOutputParse parse, ManualResetEvent exitEvent)
        {
            switch (ProcessType)
            {
                case "Run":
                default:
                    return StartProcessRun(parse, exitEvent);
                case "CreateFile":
                    return StartProcessCreateFile(parse, exitEvent);
                case "AppendFile":
                    return StartProcessAppendFile(parse, exitEvent);
                case "DeleteFile":
                    return StartProcessDeleteFile(parse, exitEvent);
            }
        }

        public System.Diagnostics.Process StartProcessDeleteFile(ProcessOutputParse parse, ManualResetEvent exitEvent)
        {
            // File.Delete does nothing for a missing file but throws for a missing directory, and
            // that exception escapes before any process starts.
            File.Delete(Command);
            return RunProc(GetDummyProcess(), parse, exitEvent);
        }

        public System.Diagnostics.Process StartProcessAppendFile(ProcessOutputParse parse, ManualResetEvent exitEvent)
        {
            // AppendText creates the file when it is absent. Arguments is written as-is, including
            // the loader's trailing separator.
            StreamWriter writer = File.AppendText(Command);
            writer.Write(Arguments);
            writer.Close();
            return RunProc(GetDummyProcess(), parse, exitEvent);
        }

        public System.Diagnostics.Process StartProcessCreateFile(ProcessOutputParse parse, ManualResetEvent exitEvent)
        {
            // This StreamWriter constructor overwrites an existing file.
            StreamWriter writer = new StreamWriter(Command);
            writer.Write(Arguments);
            writer.Close();
            return RunProc(GetDummyProcess(), parse, exitEvent);
        }

        public System.Diagnostics.Process StartProcessRun(ProcessOutputParse parse, ManualResetEvent exitEvent)
        {
            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            proc.StartInfo.FileName = Command;
            // Arguments goes to StartInfo as one string, so quoting is whatever the joined XML
            // text contains.
            proc.StartInfo.Arguments = Arguments;

            return RunProc(proc, parse, exitEvent);
        }

        System.Diagnostics.Process GetDummyProcess()
        {
            // The process is created but not started; RunProc starts it.
            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            proc.StartInfo.FileName = "true";
            return proc;
        }

        System.Diagnostics.Process RunProc(System.Diagnostics.Process proc, ProcessOutputParse parse, ManualResetEvent exitEvent)
        {
            // Redirecting the streams requires UseShellExecute to be false.
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.RedirectStandardError = true;

            // Directory defaults to "", which leaves the working directory as the current one.
            if (Directory != null)
            {
                proc.StartInfo.WorkingDirectory = Directory;
            }

            // parse must not be null, because binding its handler throws before any process
            // starts. Both streams feed the same handler, so stdout and stderr lines arrive
            // interleaved.
            proc.OutputDataReceived += new DataReceivedEventHandler(parse.ProcessOutputHandler);
            proc.ErrorDataReceived += new DataReceivedEventHandler(parse.ProcessOutputHandler);

            if (exitEvent != null)
            {
                // Exited is raised only when EnableRaisingEvents is true.
                proc.EnableRaisingEvents = true;
                ProcExit pe = new ProcExit(exitEvent);
                proc.Exited += new EventHandler(pe.ProcessExitHandler);
            }

            try
            {
                // If the executable cannot be started, Win32Exception is caught and null is
                // returned. Callers must check for null, and in that case exitEvent, already
                // reset, is never set.
                proc.Start();
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return null;
            }

            // The asynchronous reads can only begin after Start, and OutputDataReceived and
            // ErrorDataReceived do not fire until they begin.
            proc.BeginOutputReadLine();
            proc.BeginErrorReadLine();
            return proc;
        }
    }
}
