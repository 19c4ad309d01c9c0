/*
 * Keeps an object database in step with the object files under the resource root's build/objects
 * folder. Changes arrive in two ways: from a FileSystemWatcher while real-time updates are
 * enabled, and from CheckForUpdates, which scans files against the database folder's last write
 * time on a pool thread. Both feed FireFileChanged, which turns a file path into a UID job and
 * queues it. A background thread waits on a signal event, runs up to five jobs per pass, deletes
 * stale records and posts OnUpdateComplete. Set LocalResourceRoot and ActiveDatabase, call
 * Initialise, then call EnableRealtimeUpdates before any job runs.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using System.ComponentModel;
using Home.Object;

namespace Home.ObjectDB
{
    public class HomeObjectDBManager
    {
        #region Delegates
        public delegate void RebuildCompleteDelegate(object sender, HomeObjectDBEventArgs args);
        public event RebuildCompleteDelegate OnRebuildComplete;

        public delegate void UpdateCompleteDelegate(object sender, HomeObjectDBUpdateEventArgs args);
        public event UpdateCompleteDelegate OnUpdateComplete;
        #endregion

        #region Types
        /// <summary>
        /// Progress reported through CurrentState: FireFileChanged moves to ReceivedUpdate, the
        /// worker moves to ProcessingJobs and then ProcessingComplete, a failed job moves to Error,
        /// and an idle pass after ProcessingComplete moves back to Idle.
        /// </summary>
        public enum State
        {
            Initialising,
            Idle,
            CheckingForUpdates,
            ReceivedUpdate,
            ProcessingJobs,
            ProcessingComplete,
            Error
        };
        #endregion

        #region Start Up Fields

        /// <summary>
        /// Set both by Instance and by the constructor, so a derived class's constructor also makes
        /// that object the one Instance returns.
        /// </summary>
        private static HomeObjectDBManager m_Instance;
        

        private string m_LocalResourceRoot = string.Empty;

        #endregion

        private HomeObjectDB m_ActiveDB;
        private List<FileSystemWatcher> m_WatchList;
        private Thread m_UpdateThread;
        /// <summary>
        /// FireFileChanged sets this to Single and the worker clears it to None once the queue is
        /// empty; the worker skips processing while it is None.
        /// </summary>
        private DBUpdateStatus m_UpdateStatus;
        /// <summary>
        /// Pause in milliseconds between worker passes, passed to Thread.Sleep; the default of
        /// 30000 is 30 seconds.
        /// </summary>
        private int m_UpdateCheckTime;
        /// <summary>
        /// Shared by watcher callbacks, the file-check callback and the worker thread; enqueue and
        /// dequeue happen under a lock on the queue itself.
        /// </summary>
        private Queue<DBUpdateJobItem> m_UpdateQueue;
        private delegate ChangedFileFinder AsyncFileCheckDelegate();
        private AsyncOperation m_AsyncOp;
        /// <summary>
        /// Starts reset, so the worker blocks in WaitOne until EnableRealtimeUpdates sets it;
        /// DisableRealtimeUpdates resets it, and the worker then stops at the top of its next pass.
        /// </summary>
        private ManualResetEvent m_ThreadSignalEvent;
        private State m_State;
        private string m_logfile;
        private TextWriter m_Logger;


        /// <summary>
        /// Default constructor.  Protected so can't be directly instantiated
        /// </summary>
        protected HomeObjectDBManager()
        {
            OnRebuildComplete = null;
            OnUpdateComplete = null;
            m_WatchList = new List<FileSystemWatcher>();
            m_UpdateCheckTime = 30000;
            m_ActiveDB = null;
            m_UpdateQueue = new Queue<DBUpdateJobItem>();
            m_ThreadSignalEvent = new ManualResetEvent(false);
            m_Instance = this;
            // Assigns the field rather than the CurrentState property, because the setter logs and
            // the logger is only created on the next line.
            m_State = State.Idle;

            CreateLogger();
        }

        private void CreateLogger()
        {
            string log_dir = Path.Combine(Home.Core.PathUtils.GetProjectRoot(), "log");
            if (!Directory.Exists(log_dir))
            {
                Directory.CreateDirectory(log_dir);
            }

            string logfile_name = "dbmgr.log";
            m_logfile = Path.Combine(log_dir, logfile_name);
            m_Logger = null;
                
            // File.CreateText truncates an existing file of that name. On an IOException the name
            // gains a 1 before its extension and the loop tries again, building on the last name:
            // dbmgr.log becomes dbmgr1.log, then dbmgr11.log.
            while (m_Logger == null)
            {
                try
                {
                    m_Logger = File.CreateText(m_logfile);
                }
                catch (IOException)
                {
                    int count = 1;
                    string extn = Path.GetExtension(m_logfile);
                    string filename = Path.GetFileNameWithoutExtension(m_logfile);
                    m_logfile = Path.Combine(log_dir, filename + count + extn);
                }
            }
        }


        /// <summary>
        /// Singleton static function to instantiate the database manager
        /// </summary>
        public static HomeObjectDBManager Instance
        {
            get 
            {
                // Creates the manager on first use; later calls return the same object.
                if (m_Instance == null)
                {
                    m_Instance = new HomeObjectDBManager();
                }

                return m_Instance;
            }
        }


        /// <summary>
        /// Initialise the object database manager.  This must be done by the user before anything else is done.  
        /// They must set the root locations of a number of fields that the manager requires
        /// </summary>
        public void Initialise()
        {
            CurrentState = State.Initialising;

            // Set up watch path for changes in object files
            FileSystemWatcher watcher = new FileSystemWatcher();
            // LocalResourceRoot must already be set because the watch path is fixed here; the
            // watcher is only created now and raises nothing until EnableRealtimeUpdates.
            watcher.Path = Path.Combine(LocalResourceRoot, "build/objects/");
            watcher.IncludeSubdirectories = true;
            watcher.Changed += new FileSystemEventHandler(OnFileChanged);
            watcher.Created += new FileSystemEventHandler(OnFileChanged);
            watcher.Deleted += new FileSystemEventHandler(OnFileChanged);
            watcher.Renamed += new RenamedEventHandler(OnFileRenamed);
            watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite;

            m_WatchList.Add(watcher);

            // Create the worker job thread
            ThreadStart threadStart = new ThreadStart(UpdateActiveDatabaseJob);
            // The thread started below blocks at once on the reset signal event. The
            // AsyncOperation created alongside it captures this thread's SynchronizationContext,
            // so OnUpdateComplete later runs on the thread that called Initialise when that thread
            // has one.
            m_UpdateThread = new Thread(threadStart);
            m_UpdateThread.Name = "Real time DB Update Thread";
            // A background thread, so a program that never calls Close can still end.
            m_UpdateThread.IsBackground = true;

            // And the Aync Operation class for firing events
            m_AsyncOp = AsyncOperationManager.CreateOperation(null);

            // Kick off the worker thread job
            m_UpdateThread.Start();
            LogMessage("Starting background update thread");

            CurrentState = State.Idle;
            LogMessage("Initialisation complete");
        }


        /// <summary>
        /// Close dbmanager and shut down all its threads
        /// </summary>
        public void Close()
        {
            if (m_UpdateThread != null)
            {
                // Abort raises ThreadAbortException inside the worker, whose loop catches it and
                // ends; Join then waits for the thread to finish before the log is closed.
                ThreadState state = m_UpdateThread.ThreadState;
                if (state != ThreadState.Aborted || state != ThreadState.AbortRequested)
                {
                    LogMessage("Aborting update thread");
                    m_UpdateThread.Abort();
                }
                m_UpdateThread.Join();
            }

            LogMessage("Shutdown complete");
            // A closed writer throws on write, so nothing may log after Close, and that includes a
            // state change.
            m_Logger.Close();
        }

        /// <summary>
        /// Checks for any changed files in the active directory
        /// </summary>
        public void CheckForUpdates()
        {
            // Does nothing without an active, non-empty database; otherwise BeginInvoke runs the
            // scan on the thread pool, this call returns at once, and OnChangedFileCheckCompleted
            // handles the result.
            if (ActiveDatabase != null && !ActiveDatabase.Empty)
            {
                AsyncFileCheckDelegate del = new AsyncFileCheckDelegate(CheckForChangedFiles);
                del.BeginInvoke(new AsyncCallback(OnChangedFileCheckCompleted), del);

                CurrentState = State.CheckingForUpdates;
            }
        }

        /// <summary>
        /// Checks for any changed files in the active directory
        /// </summary>
        public ChangedFileFinder CheckForChangedFiles()
        {
            // Get db time check
            DateTime lastDbWriteTime = new DirectoryInfo(ActiveDatabase.Path).LastWriteTime;
                     
            // The database folder's last write time, read above, is the reference time handed to
            // ChangedFileFinder.Find.
            string objectSourceDir = Path.Combine(LocalResourceRoot, "build\\objects\\");

            List<HomeObject> homeObjList = ActiveDatabase.FindAllObjects();
           
            List<string> objDirs = new List<string>();
            LogMessage("Checking for changed files in {0}", objectSourceDir);

            // There is one folder per object already in the database, named by its UID under the
            // objects folder, so a database with N objects gives N folders to compare.
            foreach (HomeObject obj in homeObjList)
            {
                string dir = Path.Combine(objectSourceDir, obj.UID);
                objDirs.Add(dir);
            }

            ChangedFileFinder fileFinder = new ChangedFileFinder(objectSourceDir, objDirs.ToArray());
            fileFinder.Find(lastDbWriteTime);

            return fileFinder;
        }

        void OnChangedFileCheckCompleted(IAsyncResult ar)
        {
            // BeginInvoke passed the delegate as its state object, so it is recovered here to call
            // EndInvoke, which returns the finder or rethrows an exception from the scan.
            AsyncFileCheckDelegate fileFinderAsync = (AsyncFileCheckDelegate)ar.AsyncState;

            ChangedFileFinder fileFinder = fileFinderAsync.EndInvoke(ar);

            // Submit all changed, added and deleted files to the job queue to be processed
            foreach (string filePath in fileFinder.ChangedFiles)
            {
                if (ShouldProcessFile(filePath))
                {
                    // Each list maps to the watcher change type FireFileChanged expects: changed
                    // files become Update jobs, added files become Add jobs and deleted files
                    // become Remove jobs.
                    FireFileChanged(Path.Combine(LocalResourceRoot, "build\\objects\\"), filePath, WatcherChangeTypes.Changed);
                }
            }

            foreach (string filePath in fileFinder.AddedFiles)
            {
                if (ShouldProcessFile(filePath))
                {
                    FireFileChanged(Path.Combine(LocalResourceRoot, "build\\objects\\"), filePath, WatcherChangeTypes.Created);
                }
            }

            foreach (string filePath in fileFinder.DeletedFiles)
            {
                if (ShouldProcessFile(filePath))
                {
                    FireFileChanged(Path.Combine(LocalResourceRoot, "build\\objects\\"), filePath, WatcherChangeTypes.Deleted);
                }
            }

            // With nothing found the state drops back to Idle; otherwise it stays as
            // FireFileChanged left it.
            if (fileFinder.TotalUpdatedFileCount == 0)
            {
                CurrentState = State.Idle;
                LogMessage("No changed files to process");
            }
            else
            {
                LogMessage("{0} changed files to process", fileFinder.TotalUpdatedFileCount);
            }
        }

        public void EnableRealtimeUpdates()
        {
            foreach (FileSystemWatcher watcher in m_WatchList)
            {
                watcher.EnableRaisingEvents = true;
            }
            // Setting the event lets the worker pass WaitOne and start its timed passes.
            m_ThreadSignalEvent.Set();
        }

        public void DisableRealtimeUpdates()
        {
            foreach (FileSystemWatcher watcher in m_WatchList)
            {
                watcher.EnableRaisingEvents = false;
            }

            // Resetting blocks the worker at its next WaitOne; a pass already under way finishes
            // first.
            m_ThreadSignalEvent.Reset();
        }


        #region File Events

        private void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            FileSystemWatcher watcher = (FileSystemWatcher)sender;
            FireFileChanged(watcher.Path, e.FullPath, e.ChangeType);
        }

        private void OnFileRenamed(object sender, RenamedEventArgs e)
        {
            FileSystemWatcher watcher = (FileSystemWatcher)sender;

            // A rename is queued under its new path, e.FullPath, as a Rename job.
            FireFileChanged(watcher.Path, e.FullPath, e.ChangeType);
        }

        private void FireFileChanged(string watchPath, string filePath, WatcherChangeTypes changeType)
        {
            if (!ShouldProcessFile(filePath))
            {
                return;
            }

            // Watcher callbacks can arrive on several threads at once, so the job is built and
            // queued under the queue lock, the same lock the worker takes to dequeue.
            Queue<DBUpdateJobItem> sync = m_UpdateQueue;
            lock (sync)
            {
                LogMessage("FireFileChanged - path is {0}", filePath);

                string objUid = null;
                // When no UUID can be parsed from the path this returns null, and the change is
                // dropped without a job.
                objUid = GetObjectUIDFromPath(filePath, watchPath);

                if (objUid != null)
                {
                    DBUpdateJobItem jobItem = new DBUpdateJobItem();
                    jobItem.ObjUID = objUid;

                    lock (this)
                    {
                        CurrentState = State.ReceivedUpdate;
                    }

                    LogMessage("Change type is {0}", changeType.ToString());

                    switch (changeType)
                    {
                        case WatcherChangeTypes.Changed:
                            jobItem.Type = DBUpdateJobType.Update;
                            break;
                        case WatcherChangeTypes.Deleted:
                            jobItem.Type = DBUpdateJobType.Remove;
                            break;
                        case WatcherChangeTypes.Created:
                            jobItem.Type = DBUpdateJobType.Add;
                            break;
                        case WatcherChangeTypes.Renamed:
                            jobItem.Type = DBUpdateJobType.Rename;
                            break;
                        // A combined change type matches no job type and leaves the item at its
                        // default, DBUpdateJobType.None.
                        case WatcherChangeTypes.Created | WatcherChangeTypes.Deleted:
                            break;
                    }

                    m_UpdateStatus = DBUpdateStatus.Single;

                    // Contains uses DBUpdateJobItem.Equals, so a second job with the same UID and
                    // type is not queued, while the same UID with a different type is.
                    if (!m_UpdateQueue.Contains(jobItem))
                    {
                        LogMessage("Queuing up new job item");
                        m_UpdateQueue.Enqueue(jobItem);
                    }
                }
            }
        }

        private string GetObjectUIDFromPath(string filePath, string watchPath)
        {
            Uuid uuid = ObjectManager.GetUuidFromObjectUri(new Uri(filePath));
            if (uuid == null)
            {
                return null;
            }

            return uuid.ToString();
        }

        /// <summary>
        /// Compares the extension exactly: data.db-journal returns false, while data.DB, any other
        /// extension or none returns true.
        /// </summary>
        private bool ShouldProcessFile(string path)
        {
            string fileExtn = Path.GetExtension(path);

            if (fileExtn == ".tmp" || fileExtn == ".db-journal" || fileExtn == ".db" || fileExtn == ".bak" || fileExtn == ".bak-journal")
            {
                return false;
            }

            return true;
        }

        #endregion

        private void UpdateActiveDatabaseJob()
        {
            while (true)
            {
                try
                {
                    // Blocks here while real-time updates are disabled; once the event is set,
                    // each pass ends with a sleep of UpdateCheckTime milliseconds.
                    m_ThreadSignalEvent.WaitOne();

                    LogMessage("Begin Update Thread Loop");

                    bool go = false;
                    if (m_UpdateStatus != DBUpdateStatus.None && ActiveDatabase != null && !ActiveDatabase.Empty)
                    {
                        go = true;
                        LogMessage("\tGo ahead and process");
                    }

                    if (go == true)
                    {
                        lock (this)
                        {
                            CurrentState = State.ProcessingJobs;
                        }

                        if (m_UpdateStatus == DBUpdateStatus.Rebuild)
                        {
                            LogMessage("\tDoing full db rebuild");

                            RebuildDatabase();
                        }
                        else if (m_UpdateStatus == DBUpdateStatus.Single)
                        {
                            LogMessage("\tCurrent job queue count is {0}", m_UpdateQueue.Count);

                            if (m_UpdateQueue.Count > 0)
                            {
                                // Runs at most five jobs per pass: with 8 queued, 5 run now and 3
                                // wait for the next pass, for which m_UpdateStatus is still
                                // Single.
                                int processCount = Math.Min(m_UpdateQueue.Count, 5);

                                List<DBUpdateJobItem> jobList = new List<DBUpdateJobItem>();
                                // processCount drops for every job tried; a failed job goes back
                                // on the queue for a later pass.
                                while (processCount > 0)
                                {
                                    LogMessage("\tProcessing job");

                                    DBUpdateJobItem jobItem = null;
                                    lock (m_UpdateQueue)
                                    {
                                        jobItem = m_UpdateQueue.Dequeue();
                                    }

                                    if (jobItem != null)
                                    {
                                        DBObjectJob job = DBObjectJobFactory.Create(jobItem.Type);

                                        bool ok = true;
                                        try
                                        {
                                            LogMessage("\tRunning job");
                                            job.Run(ActiveDatabase, jobItem.ObjUID);
                                        }
                                        catch (System.Data.SQLite.SQLiteException ex)
                                        {

                                            if (ex.ResultCode == System.Data.SQLite.SQLiteErrorCode.Busy)
                                            {
                                                Console.WriteLine("Database is busy, skipping operation on this loop");
                                            }

                                            LogMessage("\tError running job - {0}", ex.Message);

                                            // The failed job goes to the back of the queue while
                                            // processCount still drops, so one failing job cannot
                                            // keep the pass going.
                                            lock (m_UpdateQueue)
                                            {
                                                LogMessage("\tPutting job back on queue");
                                                m_UpdateQueue.Enqueue(jobItem);
                                            }

                                            lock (this)
                                            {
                                                CurrentState = State.Error;
                                            }
                                            
                                            ok = false;


                                        }

                                        processCount--;
                                        if (ok == true)
                                        {
                                            // Only jobs that ran without a SQLite error are
                                            // reported to OnUpdateComplete.
                                            jobList.Add(jobItem);
                                        }
                                        
                                    }
                                    else
                                    {
                                        LogMessage("\tDequeing job returned null");
                                    }
                                }

                                LogMessage("\tDeleting stale records");

                                try
                                {
                                    // Runs after every pass that had jobs, even if all of them
                                    // failed; SQLite errors here are only logged.
                                    ActiveDatabase.DeleteStaleMetadataRecords();
                                    ActiveDatabase.DeleteStaleResourceRecords();
                                }
                                catch (System.Data.SQLite.SQLiteException ex)
                                {
                                    LogMessage(ex.Message);
                                }

                                TriggerJobsComplete(jobList);

                                // Status returns to None only once the queue is empty, so leftover
                                // or requeued jobs keep the worker processing on later passes.
                                if (m_UpdateQueue.Count == 0)
                                {
                                    lock (this)
                                    {
                                        m_UpdateStatus = DBUpdateStatus.None;
                                    }
                                }

                            }
                        }
                    }
                    else
                    {
                        LogMessage("\tNothing to process");

                        // ProcessingComplete lasts for one idle pass, and the next pass with
                        // nothing to do turns it into Idle; Error is not reset here.
                        if (CurrentState == State.ProcessingComplete)
                        {
                            lock (this)
                            {
                                CurrentState = State.Idle;
                            }
                        }
                    }

                    Thread.Sleep(UpdateCheckTime);
                }
                catch (ThreadAbortException)
                {
                    // Close aborts the thread, and leaving the loop lets the thread end.
                    LogMessage("\tAborting thread");
                    break;
                }

                LogMessage("End Update Thread loop");
            }
        }

        private void TriggerJobsComplete(List<DBUpdateJobItem> jobList)
        {
            // The callback captures jobList and hands it to handlers on the AsyncOperation's
            // context; Post returns without waiting for them.
            SendOrPostCallback operation = delegate(object sender)
            {
                if (OnUpdateComplete != null)
                {
                    OnUpdateComplete(this, new HomeObjectDBUpdateEventArgs(jobList));
                }
            };

            m_AsyncOp.Post(operation, this);

            lock (this)
            {
                // The state becomes ProcessingComplete right after posting, possibly before any
                // handler has run.
                CurrentState = State.ProcessingComplete;
            }
        }

        public HomeObjectDB CreateDatabase(string databaseName)
        {
            // Builds a database object from the name and LocalResourceRoot; it does not make it
            // the active database.
            return new HomeObjectDB(databaseName, LocalResourceRoot);
        }

        public void RebuildDatabase()
        {
        }

        public void CopyDatabase(HomeObjectDB sourceDB, HomeObjectDB destDB)
        {
            // Overwrites the destination file if one exists.
            File.Copy(sourceDB.Path, destDB.Path, true);
        }

        private void DeleteBackupDB(HomeObjectDB backupDB)
        {
            File.Delete(backupDB.Path);
        }

#region Log File
        internal void LogMessage(string format, params object[] arg)
        {
            // Each line starts with the local time of the call, followed by the formatted message.
            string line = string.Format("{0}: ", DateTime.Now);
            line += string.Format(format, arg);
            // Locked because the worker, the watcher callbacks and the file-check callback all log
            // from their own threads.
            lock (m_Logger)
            {
                m_Logger.WriteLine(line);
                // sort of hack to make sure it gets written so we can tail it !
                m_Logger.Flush();
            }
        }
        
#endregion
        /// <summary>
        /// Must be set before Initialise and before any update check, since the watch path and
        /// object folders are built from it.
        /// </summary>
        public string LocalResourceRoot
        {
            get { return m_LocalResourceRoot; }
            set { m_LocalResourceRoot = value; }
        }


        /// <summary>
        /// Updates run only while this is non-null and not Empty.
        /// </summary>
        public HomeObjectDB ActiveDatabase
        {
            get { return m_ActiveDB; }
            set { m_ActiveDB = value; }
        }

        public int UpdateCheckTime
        {
            get { return m_UpdateCheckTime; }
            set { m_UpdateCheckTime = value; }

        }

        /// <summary>
        /// True in CheckingForUpdates, ReceivedUpdate and ProcessingJobs; Idle, Initialising,
        /// ProcessingComplete and Error all count as no waiting jobs.
        /// </summary>
        public bool WaitingJobs
        {
            get
            {
                return (CurrentState == State.CheckingForUpdates || CurrentState == State.ReceivedUpdate
                        || CurrentState == State.ProcessingJobs);
            }
        }


        public State CurrentState
        {
            get { return m_State;  }
            internal set
            {
                // Every change is logged with its old and new state, so setting the state needs
                // the logger to exist and still be open.
                LogMessage("Switching state from {0} to {1}", m_State.ToString(), value.ToString());
                m_State = value;
            }
        }

    };
}
