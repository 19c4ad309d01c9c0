/*
 * Runs a pipeline's steps one after another. Each step's strings are resolved into a fresh
 * Process, which is then offered to the listener. An accepted step either runs as an external
 * program or, for a Pipeline step, is handed to the named pipeline's own Execute with the same
 * resolver, listener and cancel event. External programs send their output to the listener, and
 * the run waits until either completion or the cancel event is signalled. Any failure stops the
 * whole run with a PipelineExecutionException, which also unwinds out of nested pipelines.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace PipelineLib
{
    /// <summary>
    /// A named list of processes run in order, with the process lists a DCC runs itself.
    /// </summary>
    public class Pipeline
    {
        public string Name;
        public SingleProcess[] ProcessSet = new SingleProcess[0];
        public Dictionary<string, SingleProcess[]> DccProcessSets = new Dictionary<string, SingleProcess[]>();

        /// <summary>
        /// Runs each process with its strings resolved. The listener may skip a task; a task of
        /// type Pipeline runs the pipeline its command names. A task that can't start or exits
        /// with an error, and a cancel, end the run with a PipelineExecutionException.
        /// </summary>
        public void Execute(StringResolver resolver, PipelineProgressListener listener, ManualResetEvent cancelRequested)
        {
            for (int i = 0; i < ProcessSet.Length; i++)
            {
                // Reported before each step, including skipped ones. For three steps the listener
                // sees (0,3), (1,3) and (2,3), then (3,3) after the loop.
                listener.OnPipelineProgress(i, ProcessSet.Length);
                Process task = Resolve(ProcessSet[i], resolver);
                // A skipped task gets no OnExecutedTask call.
                if (!listener.OnExecuteTask(task, task.Group))
                    continue;

                if (task.ProcessType == ProcessType.PIPELINE)
                {
                    Pipeline nested = Services.GetPipelineServices().GetPipeline(task.Command);
                    if (nested == null)
                        throw new PipelineExecutionException("Unable to find pipeline " + task.Command);
                    // The nested pipeline reports its own progress through the same listener, so
                    // the indices restart at 0 for its steps.
                    nested.Execute(resolver, listener, cancelRequested);
                }
                else
                {
                    Run(task, listener, cancelRequested);
                }
                listener.OnExecutedTask(task, task.Group);
            }
            listener.OnPipelineProgress(ProcessSet.Length, ProcessSet.Length);
        }

        private static void Run(SingleProcess task, PipelineProgressListener listener, ManualResetEvent cancelRequested)
        {
            ManualResetEvent completed = new ManualResetEvent(false);
            System.Diagnostics.Process proc = task.StartProcess(new ListenerOutput(listener), completed);
            if (proc == null)
                throw new PipelineExecutionException("Could not start task '" + task.Description + "'");

            // Index 1 is the cancel event. WaitAny returns the lowest signalled index, so when
            // both events are set, completion wins.
            if (WaitHandle.WaitAny(new WaitHandle[] { completed, cancelRequested }) == 1)
            {
                // Kill throws InvalidOperationException if the process has already exited; that is
                // ignored because the run is ending anyway.
                try { proc.Kill(); }
                catch (InvalidOperationException) { }
                throw new PipelineExecutionException("Pipeline execution cancelled");
            }
            // Waiting for exit after the completion event makes ExitCode readable.
            proc.WaitForExit();
            if (proc.ExitCode != 0)
                throw new PipelineExecutionException("The task '" + task.Description + "' failed.");
        }

        private static Process Resolve(SingleProcess process, StringResolver resolver)
        {
            // ProcessType and Group are copied as they are; only the string fields go through the
            // resolver.
            Process resolved = new Process();
            resolved.ProcessType = process.ProcessType;
            resolved.Group = process.Group;
            resolved.Key = resolver.ResolveString(process.Key);
            resolved.Caption = resolver.ResolveString(process.Caption);
            resolved.Description = resolver.ResolveString(process.Description);
            resolved.Command = resolver.ResolveString(process.Command);
            resolved.Arguments = resolver.ResolveString(process.Arguments);
            resolved.Directory = resolver.ResolveString(process.Directory);
            resolved.InputFile = resolver.ResolveString(process.InputFile);
            return resolved;
        }

        /// <summary>Hands each line a running task prints to the listener.</summary>
        private class ListenerOutput : ProcessOutputParse
        {
            private readonly PipelineProgressListener m_listener;

            public ListenerOutput(PipelineProgressListener listener)
            {
                m_listener = listener;
            }

            public override void ProcessOutputHandler(object sender, DataReceivedEventArgs e)
            {
                m_listener.OnProcessOutput(sender, e);
            }
        }
    }
}
