using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading;
using PipelineLib; // for the PipelineServices class

namespace HomeExporter
{
    internal class BatchPipelineExecute
    {
        /// <summary>provides a delegate for "logged message" handlers</summary>
        public delegate void LoggedMessageDelegate(EntryType type, string message);
        /// <summary>provides a delegate for "progress" handlers</summary>
        public delegate void ProgressDelegate(int progress, int maxVal);
        public delegate void StartTaskDelegate(string message);


        // progress handlers
        public event ProgressDelegate BatchProgress
        {
            add { m_batchProgress += value; }
            remove { m_batchProgress -= value; }
        }
        private event ProgressDelegate m_batchProgress;

        public event ProgressDelegate PipelineProgress
        {
            add { m_pipelineProgress += value; }
            remove { m_pipelineProgress -= value; }
        }
        private event ProgressDelegate m_pipelineProgress;

        public event LoggedMessageDelegate StatusReport
        {
            add { m_statusReport += value; }
            remove { m_statusReport -= value; }
        }
        private event LoggedMessageDelegate m_statusReport;

        public event StartTaskDelegate StartTask
        {
            add { m_startTask += value; }
            remove { m_startTask -= value; }
        }
        private event StartTaskDelegate m_startTask;

        private LinkedList<Dictionary<String, String>> m_batchAliases;
        private CommandOptions m_options;
        private Pipeline m_pipeline;
        private ProcessOutputParse m_processParse;
        private ManualResetEvent m_cancelRequested;
        private PipelineServices m_pipelineServices;
        private StringResolver m_stringResolver;

        public BatchPipelineExecute(StringResolver resolver, LinkedList<Dictionary<String, String>> batchAliases,
            CommandOptions options, Pipeline pipeline, ProcessOutputParse processParse, ManualResetEvent cancelRequested)
        {
            m_batchAliases = batchAliases;
            m_options = options;
            m_pipeline = pipeline;
            m_processParse = processParse;
            m_cancelRequested = cancelRequested;
            m_stringResolver = resolver;

            m_pipelineServices = Services.GetPipelineServices();
        }

        public void ExecutePipelineBatch()
        {
            // A null alias list starts the counter at -1 against a maximum of 0, so the pipeline
            // runs exactly once with the constructor's pipeline and no substitutions. A non-null
            // but empty list gives 0 against 0, so nothing runs at all.
            int progressCounter = (m_batchAliases != null) ? 0 : -1;
            int maxProgress = (m_batchAliases != null) ? m_batchAliases.Count : 0;

            while (progressCounter < maxProgress)
            {
                // Get the alias for this grid square and expand the remaining aliases.
                if (maxProgress > 0)
                {
                    // The caller's list is consumed: each pass removes its entry, and entries
                    // after a cancel or failure stay in the list.
                    Dictionary<String, String> aliases = m_batchAliases.First.Value;
                    m_batchAliases.RemoveFirst();

                    // retrieving the pipeline name is a special case since the m_pipeline member is cached from the beginning
                    // so we need to update it here to the one specific to this tile
                    String pipelineName;
                    // A per-batch "$PIPELINE_NAME" alias overrides the configured pipeline name
                    // for this batch only.
                    if (!aliases.TryGetValue("$PIPELINE_NAME", out pipelineName))
                        pipelineName = m_options.PipelineName;
                    m_pipeline = m_pipelineServices.GetPipeline(pipelineName);

                    // The aliases must reach the resolver before ExecutePipeline, because every
                    // task is resolved just before it runs.
                    foreach (KeyValuePair<String, String> kvp in aliases)
                        m_stringResolver.Add(kvp.Key, kvp.Value);
                }

                // this bool communicates if the cancel button was clicked
                bool cancel = false;
                bool abort = ExecutePipeline(ref cancel);

                // if canceled stop processing batched commands
                if (cancel)
                {
                    OnStatusReport(EntryType.ETError, "Pipeline execution cancelled");
                    break;
                }
                // If we failed, abort.
                else if (abort)
                    break;

                // Provide an external "progress update" notification.
                progressCounter++;
                // This reports completed batches. With a null alias list the only report is (0,
                // 0).
                if (m_batchProgress != null)
                    m_batchProgress(progressCounter, maxProgress);
            }
        }

        /// <summary>Executes the tasks in the pbcfg file</summary>
        /// <returns>True if a task failed</returns>
        /// <remarks>
        /// This method resolves task variables, skips the excluded tasks, then executes each
        /// remaining task in order.
        /// </remarks>
        private bool ExecutePipeline(ref bool cancel)
        {
            for (int i = 0; i < m_pipeline.ProcessSet.Length; i++)
            {
                // Provide an external "progress update" notification.
                if (m_pipelineProgress != null)
                    m_pipelineProgress(i, m_pipeline.ProcessSet.Length);

                // Resolution happens per task and per batch, so the skip check and the log use the
                // resolved description.
                SingleProcess currTask = ResolveProcess(m_pipeline.ProcessSet[i]);
                // Skipped tasks still raise StartTask, because the exclusion check comes after
                // this call.
                OnStartTask(currTask.Description);

                // Decide if the current task should be executed or not based on the indices to execute
                // and the list of task names to exclude.
                bool excluded = ShouldExcludeTask(currTask, i);
                if (excluded)
                {
                    OnStatusReport(EntryType.ETDebug, "Skipping process '" + currTask.Description + "' found in exclude list");
                    continue;
                }

                // Log the name of the process and its arguments.
                OnStatusReport(EntryType.ETDebug, currTask.Command + " " + currTask.Arguments);

                // we want to catch any cancel request so we can tell the tasks to terminate
                if (ExecuteTask(currTask, ref cancel))
                    return true;
                if (cancel)
                    return false;
            }

            return false;
        }

        private void OnStatusReport(EntryType type, String message)
        {
            if (m_statusReport != null)
                m_statusReport(type, message);
        }

        private void OnStartTask(String taskDesc)
        {
            if (m_startTask != null)
                m_startTask(taskDesc);
        }

        /// <summary>Determines wether to skip the given task</summary>
        /// <param name="task">the task to analyze</param>
        /// <param name="taskIdx">the 0-based index of the process task in the list of tasks</param>
        /// <returns>True if the task should be skipped</returns>
        private bool ShouldExcludeTask(SingleProcess task, int taskIdx)
        {
            // Decide if the current task should be executed or not based on the indices to execute
            // and the list of task names to exclude.
            bool excluded = false;
            // Indices is an allow-list: an index not in it is skipped whatever its name, and an
            // empty Indices skips every task.
            if (!m_options.Indices.Contains(taskIdx))
                return true;

            foreach (String exc in m_options.ExcludedProcessNames)
            {
                // The match is exact and case-sensitive against the resolved description.
                if (exc == task.Description)
                {
                    excluded = true;
                    break;
                }
            }

            return excluded;
        }

        /// <summary>Execute the task</summary>
        /// <param name="task">The task to execute</param>
        /// <param name="cancel">True if the user presses cancel</param>
        /// <returns>true if execution of the task failed</returns>
        private bool ExecuteTask(SingleProcess task, ref bool cancel)
        {
            ManualResetEvent processCompleted = new ManualResetEvent(false);
            // A null process means the tool could not be started, and it counts as a failed task.
            Process proc = task.StartProcess(m_processParse, processCompleted);
            if (proc == null)
            {
                OnStatusReport(EntryType.ETError, "Could not start task '" + task.Description + "'");
                return true;
            }

            // if we get the cancel request, kill the process and return so we don't bother waiting
            // for the process to quit before exiting the program
            int idx = WaitHandle.WaitAny(new WaitHandle[] { processCompleted, m_cancelRequested });
            // WaitAny returns the lowest signalled index. If the process finishes and cancel is
            // set at the same moment, this counts as completion, not cancel.
            if (idx == 1)
            {
                try
                {
                    // Kill throws InvalidOperationException if the process has already exited
                    // between the wait and this call, and that case is ignored.
                    proc.Kill();
                }
                catch (InvalidOperationException)
                {
                }
                // Cancel is reported through the ref flag, not the return value. The batch loop
                // checks it after the pipeline returns.
                cancel = true;
            }

            // wait for the process to exit before reading its exit code
            proc.WaitForExit();

            int ec = proc.ExitCode;
            // After a cancel the killed process's exit code is not treated as a failure.
            if (!cancel && ec != 0)
            {
                OnStatusReport(EntryType.ETError, "The task '" + task.Description + "' failed.");
                return true;
            }
            return false;
        }

        private SingleProcess ResolveProcess(SingleProcess process)
        {
            // A new instance is built so the pipeline's own entries keep their variables for the
            // next batch.
            SingleProcess resolvedProcess = new SingleProcess();
            resolvedProcess.ProcessType = process.ProcessType;
            resolvedProcess.Key = m_stringResolver.ResolveString(process.Key);
            resolvedProcess.Caption = m_stringResolver.ResolveString(process.Caption);
            resolvedProcess.Description = m_stringResolver.ResolveString(process.Description);
            resolvedProcess.Command = m_stringResolver.ResolveString(process.Command);
            resolvedProcess.Arguments = m_stringResolver.ResolveString(process.Arguments);
            resolvedProcess.Directory = m_stringResolver.ResolveString(process.Directory);
            resolvedProcess.InputFile = m_stringResolver.ResolveString(process.InputFile);

            // we replace ^ with $, so we can escape command-line args like ^A to \$A, that regex would try to replace.
            resolvedProcess.Arguments = resolvedProcess.Arguments.Replace('^', '$');

            return resolvedProcess;
        }
    }
}
