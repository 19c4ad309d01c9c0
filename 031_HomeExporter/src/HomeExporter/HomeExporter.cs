/*
 * Runs one named export pipeline on a background worker while a progress window stays up, or in
 * silent mode a message loop with no form. Main builds ProgressForm and calls Start, which parses
 * the command line, wires the output parser and launches WorkerDoWork; only then is the message
 * loop entered. During execution PipelineListener receives the pipeline's callbacks, moves
 * progress updates onto the UI thread and skips tasks whose group was not requested. Messages go
 * through StatusReport, which logs them, shows them in the tree and records the first error in
 * ErrorCode. Worker completion exits the application, and Main returns that code.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using PipelineLib;

namespace HomeExporter
{
    /// <summary>
    /// Pipeline main entry point
    /// </summary>
    internal static class Program
    {
        [STAThread]
        static int Main(String[] args)
        {
            // Only this thread's culture is set, so numbers and dates formatted on it do not
            // depend on the user's locale.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            ProgressForm form = new ProgressForm();

            // Start returns false only when no arguments were given; the message loop is then
            // never entered and 1 is returned.
            if ( !form.Start(args) )
            {
                return 1;
            }

            if ( form.Options.Silent )
            {
                // Runs a message loop without showing the form; Application.Exit in
                // WorkerRunWorkerCompleted ends it.
                Application.Run();
            }
            else
            {
                Application.Run(form);
            }
            // This is 0 unless StatusReport received an ERROR entry, in which case it is 1.
            return form.ErrorCode;
        }
    }

    /// <summary>
    /// Main pipeline form
    /// </summary>
    public partial class ProgressForm : Form
    {
        /// <summary>
        /// Bridges pipeline callbacks, which arrive off the UI thread, to the form's bars, tree and
        /// status reports, and decides per task whether it runs.
        /// </summary>
        private class PipelineListener : PipelineProgressListener
        {
            private ProgressForm m_form;
            /// <summary>
            /// Incremented when a PIPELINE task is accepted and decremented when a PIPELINE task
            /// finishes; while it is above zero, group filtering is off.
            /// </summary>
            private int m_pipelineStackDepth;
            public PipelineListener(ProgressForm form)
            {
                m_form = form;
            }
            public override void OnBatchProgress(int index, int count)
            {
                // Posts the same call to the UI thread and returns, because the progress bar may
                // only be changed there; BeginInvoke does not wait, so the caller keeps running.
                if (m_form.InvokeRequired)
                {
                    m_form.BeginInvoke(new MethodInvoker(delegate { OnBatchProgress(index, count); }));
                    return;
                }
                // Maximum is set first so that an index above the old Maximum is accepted; index
                // must lie between 0 and count or the ProgressBar throws.
                m_form.m_batch.Maximum = count;
                m_form.m_batch.Value = index;
            }
            public override void OnPipelineProgress(int index, int count)
            {
                // Same marshalling as OnBatchProgress, here for the main progress bar.
                if (m_form.InvokeRequired)
                {
                    m_form.BeginInvoke(new MethodInvoker(delegate { OnPipelineProgress(index, count); }));
                    return;
                }
                m_form.m_progressBar.Maximum = count;
                m_form.m_progressBar.Value = index;
            }
            public override bool OnExecuteTask(PipelineLib.Process proc, string group)
            {
                // Takes the same lock as DisplayParsedOutputMessage, so a new task node is not
                // added while an entry is being appended to the last node.
                lock (m_form.m_treeControl)
                    m_form.m_treeControl.StartTask(proc.Description);
                // Reported after StartTask so the entry is appended under the task's node.
                m_form.StatusReport(proc.Description);
                
                // With -group A, a task in group "A" runs, one in "B" is skipped and one with no
                // group runs.
                bool shouldExclude = ShouldExcludeTask(proc, group);
                if (m_pipelineStackDepth > 0)
                {
                    // we are within a pipeline, so running a nested task
                    shouldExclude = false;
                }
                // A false result goes with the skip report; true lets the task proceed.
                if( shouldExclude )
                {
                    m_form.StatusReport("Skipping process '" + proc.Description + "' (" + group + ") found in exclude list");
                    return false;
                }
                m_form.StatusReport(proc.Command + " " + proc.ConcatenatedArguments);

                // Counted only after the task is accepted, so a skipped pipeline does not switch
                // filtering off.
                if (proc.ProcessType == ProcessType.PIPELINE)
                {
                    m_pipelineStackDepth++;
                }

                return true;
            }
            public override void OnExecutedTask(PipelineLib.Process proc, string group)
            {
                // Mirrors the increment in OnExecuteTask; the two must stay paired, or filtering
                // stays off after a pipeline ends.
                if (proc.ProcessType == ProcessType.PIPELINE)
                {
                    m_pipelineStackDepth--;
                }
            }
            public override void OnProcessOutput(object sender, System.Diagnostics.DataReceivedEventArgs e)
            {
                // A null Data marks the end of the redirected stream and carries no line.
                if( e.Data != null )
                {
                    // The parser raises ParsedOutput and ProgressOutput, which Start connected to
                    // StatusReport and the status label.
                    m_form.m_outputParser.LogProcessOutput_SingleLine(e.Data);
                }
            }
            private bool ShouldExcludeTask(PipelineLib.Process task, string group)
            {
                // A task with no group is never excluded.
                if( group == null ) return false;

                // Any other group runs only if named by -group, so with no -group arguments every
                // grouped task is skipped.
                if (m_form.m_options.GroupList.Contains(group))
                    return false;
                else
                    return true;
            }
        }

        public int ErrorCode
        {
            get
            {
                return m_errorCode;
            }
        }

        internal CommandOptions Options
        {
            get
            {
                return m_options;
            }
        }

        #region Attributes

        PipelineServices m_pipelineServices;
        PipelineLib.StringResolver m_stringResolver;
        /// <summary>
        /// Passed to Pipeline.Execute and set by Shutdown when closing is attempted while the
        /// worker is busy; nothing here resets it.
        /// </summary>
        System.Threading.ManualResetEvent m_cancelRequested;
        int m_errorCode;
        bool m_exiting;
        private CommandOptions m_options;
        /// <summary>
        /// Set in Start; both the timer display and the final "Total time" report measure from it.
        /// </summary>
        System.DateTime m_startTime;
        PipelineLog m_log;

        private ProcessOutputParse m_outputParser;

        #endregion //Attributes

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="HomeExporter.ProgressForm"/> class.
        /// </summary>
        public ProgressForm( )
        {
            InitializeComponent();
            m_version.Text = "";
            m_log = Services.GetPipelineLog();
            m_cancelRequested = new System.Threading.ManualResetEvent(false);
            m_outputParser = new ProcessOutputParse();
        }
        #endregion //Constructors
        #region Event Handlers
        private void m_processParse_ProgressOutput(string task, int pct)
        {
            // Parser events come from the process-output callback, so this posts the same call,
            // with its arguments, to the UI thread.
            if( this.InvokeRequired )
            {
                BeginInvoke(new ProcessOutputParse.ProgressOutputDelegate(m_processParse_ProgressOutput), new object[] {task,pct});
                return;
            }
            
            // For example, task "Compile" with pct 40 shows "Compile (40%)".
            m_statusLabel.Text = String.Format("{0} ({1}%)", task, pct);
        }
        #endregion

        private delegate void DisplayUIMessageDelegate(EntryType type, String message);

        private void DisplayParsedOutputMessage(EntryType type, String message)
        {
            if (m_treeControl.InvokeRequired)
            {
                m_treeControl.BeginInvoke(new DisplayUIMessageDelegate(DisplayParsedOutputMessage), type, message);
                return;
            }

            // Task output and the pipeline's own reports arrive on different threads; while the
            // form has no window (silent mode) nothing marshals them, so they take turns here.
            lock (m_treeControl)
            {
                m_statusLabel.Text = message;
                m_treeControl.AddLogEntry(message, type);
            }
        }

        #region Pipeline Operations
        /// <summary>
        /// Starts the specified application.
        /// </summary>
        /// <param name="args">The args.</param>
        public bool Start(String[] args)
        {
            // Parser events are wired before the worker starts, so every output line has a
            // handler.
            m_outputParser.ParsedOutput += new ProcessOutputParse.ParsedOutputDelegate(StatusReport);
            m_outputParser.ProgressOutput += new ProcessOutputParse.ProgressOutputDelegate(m_processParse_ProgressOutput);

            // The options class helps process the command line parameters.
            // The StringResolver instance is capable of resolving deferred variables.
            m_options = new CommandOptions();
            m_pipelineServices = Services.GetPipelineServices();
            // A StringResolver built from the services' resolver; it receives the -alias entries
            // during parsing and is later handed to the pipeline.
            m_stringResolver = new PipelineLib.StringResolver(m_pipelineServices.GetStringResolver());

            // Run the process
            m_startTime = System.DateTime.Now;

            /*
             * parse the command line and store the options into
             * the m_options instance.
             */
            m_options.ProcessCommandLine(args, m_stringResolver);

            // Checked after parsing, which does nothing on an empty array. The error is logged,
            // the form is never shown, and Main returns 1.
            if (args.Length == 0) {
                ErrorReport("Error: No parameters supplied");
                return false;
            }

            // DoWork is wired here and RunWorkerCompleted in InitializeComponent; RunWorkerAsync
            // must follow both.
            m_worker.DoWork += new DoWorkEventHandler(WorkerDoWork);
            // Drives the elapsed-time display, which the designer sets to tick every 250 ms.
            m_timer.Start();
            m_worker.RunWorkerAsync();
            return true;
        }

        private void WorkerDoWork(object sender, DoWorkEventArgs args)
        {
            // Runs on the worker thread. A null result is reported as an error, and the worker
            // then ends normally, so RunWorkerCompleted still exits with ErrorCode 1.
            Pipeline pipeline = m_pipelineServices.GetPipeline(m_options.PipelineName);
            if (pipeline == null)
            {
                ErrorReport("Error: Unable to find pipeline " + m_options.PipelineName);
                return;
            }
            PipelineListener listener = new PipelineListener(this);
            try
            {
                // Only PipelineExecutionException is caught here; any other exception reaches
                // RunWorkerCompleted as e.Error.
                pipeline.Execute(m_stringResolver, listener, m_cancelRequested);
            }
            catch (PipelineExecutionException e)
            {
                ErrorReport(e.Message);
            }
        }

        private void ErrorReport(String message)
        {
            StatusReport(EntryType.ERROR, message, null, null);
        }

        private void StatusReport(String message)
        {
            StatusReport(EntryType.INFORMATIONAL, message, null, null);
        }

        private void StatusReport(EntryType type, String message)
        {
            StatusReport(type, message, null, null);
        }

        private void StatusReport(EntryType type, String message, String cause, String detail)
        {
            StatusReport(type, message, cause, detail, null);
        }

        /// <summary>
        /// Every other overload ends here, with null for the fields it lacks.
        /// </summary>
        private void StatusReport(EntryType type, String message, String cause, String detail, String alias)
        {
            // Only the first ERROR changes the code, from 0 to 1; later errors and other entry
            // types leave it as it is.
            if (type == EntryType.ERROR && m_errorCode == 0)
            {
                m_errorCode = 1;
            }

            // Logged before display, so the entry is written to the log even when the display call
            // is only posted to the UI thread.
            m_log.WriteLogEntry(type, message, cause, detail, alias);

            this.DisplayParsedOutputMessage(type, message);
        }

        private void WorkerRunWorkerCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            // Exceptions not caught in WorkerDoWork arrive here and set ErrorCode through
            // ErrorReport.
            if (e.Error != null)
            {
                ErrorReport("Error: Export failed with unhandled exception in HomeExporter.exe: " + e.Error.ToString());
            }
            // The TimeSpan uses its default format, for example "Total time: 00:02:05.1234567".
            StatusReport("Total time: " + (System.DateTime.Now - m_startTime));
            // Ends the message loop in both modes, so Main can return ErrorCode.
            Application.Exit();
        }
        /// <summary>
        /// Shutdowns this instance.
        /// </summary>
        private bool Shutdown()
        {
            // While the pipeline runs, closing is refused: the cancel event is set for the
            // pipeline, and returning false makes OnClosing keep the form open.
            if (m_worker.IsBusy)
            {
                m_progressLabel.Text = "Cancel Pending: Please wait or actively close the current task.";
                m_progressLabel.BackColor = System.Drawing.Color.Red;
                m_cancelRequested.Set();
                System.Threading.Thread.Sleep(100);
                MessageBox.Show("Task is still running!\n\n" +
                                "Please wait or actively close the current task.",
                                "Cancel Pending", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            // Application.Exit closes this form, whose closing comes back here: exit only once.
            if (!m_exiting)
            {
                m_exiting = true;
                Application.Exit();
            }

            return true;
        }

        private void CloseButtonClick(object sender, EventArgs e)
        {
            // The result is not needed here; a refused close simply leaves the form open.
            Shutdown();
        }


        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Form.Closing"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.ComponentModel.CancelEventArgs"/> that contains the event data.</param>
        protected override void OnClosing( CancelEventArgs e )
        {
            base.OnClosing(e);
            // base.OnClosing runs first, so Closing handlers see Cancel before Shutdown decides.
            if( !Shutdown() ) {
                e.Cancel = true;
            }
        }

        private void TimerTickHandler(object sender, EventArgs e)
        {
            System.TimeSpan timespan = System.DateTime.Now - m_startTime;
            // The elapsed ticks become a DateTime counted from year 1 so that its clock fields can
            // be formatted. For example, 1 h 5 min 3 s shows "01:05:03", while 4 min 7 s shows
            // "04:07".
            System.DateTime time = new System.DateTime(timespan.Ticks);
            if (timespan.Hours > 0) {
                m_statusTime.Text = time.ToString("HH:mm:ss");
            } else {
                m_statusTime.Text = time.ToString("mm:ss");
            }
        }

        #endregion
    }
}
