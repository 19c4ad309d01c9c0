/*
 * Keeps the object database in step with files under LocalResourceRoot\build\objects\. Changes
 * arrive from a FileSystemWatcher or from a one-off scan (CheckForUpdates), and both go through
 * FireFileChanged, which turns each path into an object UID and queues a deduplicated job. A
 * background thread, gated by a ManualResetEvent, drains the queue in batches of up to five and
 * raises OnUpdateComplete on the context captured in Initialise. The expected order is: set
 * LocalResourceRoot and ActiveDatabase, call Initialise, call EnableRealtimeUpdates to let the
 * watcher and thread run, and call Close at shutdown. The queue, update status and state are
 * shared between watcher, thread-pool and update threads, and state changes are logged.
 */
using System;
using System.Threading;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using Home;
using Home.ObjEd;
using System.Diagnostics;
using System.Data.SQLite;

namespace Home.ObjectDB
{
    /// <summary>
    /// One queued request: an object UID and what to do with it. Two items are equal only when both
    /// UID and type match, which is how the queue drops duplicates. The hash uses the UID alone, so
    /// equal items always hash alike.
    /// </summary>
    public class DBUpdateJobItem
    {
        string m_objUID;
        DBUpdateJobType m_Type;
        internal DBUpdateJobItem()
        {
            m_objUID = null;
            m_Type = DBUpdateJobType.None;
        }
        internal DBUpdateJobItem(string objUID, DBUpdateJobType type)
        {
            m_objUID = objUID;
            m_Type = type;
        }

        public string ObjUID { get { return m_objUID; } internal set { m_objUID = value; } }
        public DBUpdateJobType Type { get { return m_Type; } internal set { m_Type = value; } }
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
                return false;
            bool b = false;
            DBUpdateJobItem c = (DBUpdateJobItem)obj;
            if (c.m_objUID == m_objUID && c.m_Type == m_Type)
                b = true;
            return b;
        }
        public override int GetHashCode()
        {
            return (m_objUID.GetHashCode());
        }

    }
    /// <summary>
    /// Update operations
    /// </summary>
    internal enum DBUpdateStatus
    {
        /// <summary>
        /// None keeps the update thread away from the queue; Single drains queued jobs; Rebuild
        /// calls RebuildDatabase instead.
        /// </summary>
        None,
        Single,
        Rebuild
    }

    public class HomeObjectDBManager
    {
        /// <summary>
        /// Set by the constructor as well as by Instance, so the most recently constructed manager,
        /// including any subclass instance, is the one Instance returns.
        /// </summary>
        static HomeObjectDBManager m_Instance = null;
        #region Unmanaged 'members'

        public delegate void RebuildCompleteDelegate(object sender, HomeObjectDBEventArgs args);
        public delegate void UpdateCompleteDelegate(object sender, HomeObjectDBUpdateEventArgs args);

        public enum State
        {
            Initialising,
            Idle,
            CheckingForUpdates,
            ReceivedUpdate,
            ProcessingJobs,
            ProcessingComplete,
            Error
        }

        #endregion
        #region private members
        private string m_LocalResourceRoot = string.Empty;
        private HomeObjectDB m_ActiveDB = null;
        private List<FileSystemWatcher> m_WatchList = null;
        private Thread m_UpdateThread = null;
        private DBUpdateStatus m_UpdateStatus = DBUpdateStatus.None;
        /// <summary>
        /// Milliseconds the update thread sleeps after each pass; the constructor sets 30000.
        /// </summary>
        private int m_UpdateCheckTime;
        /// <summary>
        /// Pending jobs, shared between event threads and the update thread and guarded by locking
        /// the queue itself.
        /// </summary>
        private Queue<DBUpdateJobItem> m_UpdateQueue = null;
        /// <summary>
        /// Captured in Initialise so completion events are posted to the synchronization context of
        /// the thread that called it.
        /// </summary>
        private AsyncOperation m_AsyncOp;
        /// <summary>
        /// Starts unsignalled: the update thread blocks on it until EnableRealtimeUpdates sets it,
        /// and blocks again at its next wait after DisableRealtimeUpdates resets it.
        /// </summary>
        private ManualResetEvent m_ThreadSignalEvent = null;
        private State m_State = State.Idle;
        private string m_logfile = string.Empty;
        private TextWriter m_Logger = null;
        #endregion
        #region Construction

        protected HomeObjectDBManager()
        {
            OnRebuildComplete = null;
            m_WatchList = new List<FileSystemWatcher>();
            m_UpdateCheckTime = 30000;
            m_ActiveDB = null;
            m_UpdateQueue = new Queue<DBUpdateJobItem>();
            m_ThreadSignalEvent = new ManualResetEvent(false);
            m_Instance = this;
            // The field is set directly rather than through CurrentState, because that setter logs
            // and the logger does not exist until CreateLogger runs.
            m_State = State.Idle;
            CreateLogger();
        }

        private void CreateLogger()
        {
            // Log files go in a log folder under the project root, which is created if absent.
            string logDir = Path.Combine(Home.Core.PathUtils.GetProjectRoot(), "log");
            if (!Directory.Exists(logDir))
            {
                Directory.CreateDirectory(logDir);
            }
            string logFile = "dbmgr.log";
            m_logfile = Path.Combine(logDir, logFile);
            m_Logger = null;

            while (m_Logger == null)
            {
                try
                {
                    // CreateText overwrites an existing log. On an IOException the loop retries
                    // with a 1 appended to the current name, so dbmgr.log becomes dbmgr1.log, then
                    // dbmgr11.log.
                    m_Logger = File.CreateText(m_logfile);
                }
                catch (IOException)
                {
                    int iAppend = 1;
                    string ext = Path.GetExtension(m_logfile);
                    string filename = Path.GetFileNameWithoutExtension(m_logfile);
                    m_logfile = Path.Combine(logDir, filename + iAppend.ToString() + ext);
                }
            }
        }
        #endregion

        #region Events
        public event RebuildCompleteDelegate OnRebuildComplete;
        public event UpdateCompleteDelegate OnUpdateComplete;
        #endregion

        #region Singleton Pattern
        /// <summary>
        /// Singleton pattern - Returns the instance of the DB manager.
        /// </summary>
        public static HomeObjectDBManager Instance
        {
            get
            {
                // Lazily creates the manager on first access; later calls return that object
                // unless another instance has been constructed since.
                if ( m_Instance == null)
                {
                     m_Instance = new HomeObjectDBManager();
                }
                return m_Instance;
            }
        }
        #endregion
        #region Public Properties

        /// <summary>
        /// The folder folder where DB and resource files can be found
        /// </summary>
        public string LocalResourceRoot
        {
            get { return m_LocalResourceRoot; }
            set { m_LocalResourceRoot = value; }
        }

        public HomeObjectDB ActiveDatabase
        {
            get { return m_ActiveDB; }
            set { m_ActiveDB = value; }
        }

        /// <summary>
        /// Time in milliseconds between checking for changed database files
        /// </summary>
        public int UpdateCheckTime
        {
            get { return m_UpdateCheckTime; }
            set { m_UpdateCheckTime = value; }
        }

        /// <summary>
        /// Indicates whether there are database update jobs waiting to be processed
        /// </summary>
        public bool WaitingJobs
        {
            get
            {
                // True from the start of a scan until the update thread finishes a batch; Idle,
                // ProcessingComplete, Initialising and Error all read as no waiting jobs.
                if (CurrentState == State.CheckingForUpdates || CurrentState == State.ReceivedUpdate || CurrentState == State.ProcessingJobs)
                    return true;
                else return false;
            }
        }

        public State CurrentState
        {
            get { return m_State; }
            internal set
            {
                // Every transition is logged, which is why state changes go through this setter
                // rather than the field.
                LogMessage("Switching state from {0} to {1}", m_State.ToString(), value.ToString());
                m_State = value;
            }
        }
        #endregion
        /// <summary>
        /// Initialises the file watching process and creates file watchers for the project root directory
        /// </summary>
        public void Initialise()
        {
            CurrentState = State.Initialising;
            FileSystemWatcher watch = new FileSystemWatcher();
            // LocalResourceRoot must be set before this call, since the watched path is fixed
            // here.
            watch.Path = Path.Combine(LocalResourceRoot, @"build\objects\");
            watch.IncludeSubdirectories = true;
            watch.Changed += new FileSystemEventHandler(OnFileChanged);
            watch.Created += new FileSystemEventHandler(OnFileChanged);
            watch.Deleted += new FileSystemEventHandler(OnFileChanged);
            watch.Renamed += new RenamedEventHandler(OnFileRenamed);
            // EnableRaisingEvents is left false here, so no file events arrive until
            // EnableRealtimeUpdates.
            watch.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite;
            m_WatchList.Add(watch);
         

            ThreadStart tsDelegate = new ThreadStart(UpdateActiveDatabaseJob);
            m_UpdateThread = new Thread(tsDelegate);
            m_UpdateThread.Name = "Real time DB Update Thread";
            // Created on the calling thread; TriggerJobsComplete posts completion events through
            // it.
            m_AsyncOp = AsyncOperationManager.CreateOperation(null);
            // The thread starts now but waits on m_ThreadSignalEvent before its first pass.
            m_UpdateThread.Start();
            LogMessage("Starting background update thread");
            CurrentState = State.Idle;
            LogMessage("Initialisation complete");
        }


        /// <summary>
        /// Shut down the database manager
        /// </summary>
        public void Close()
        {
            // Watchers are stopped first so no new jobs are queued while the thread shuts down.
            foreach (FileSystemWatcher watch in m_WatchList)
            {
                watch.EnableRaisingEvents = false;
                watch.Dispose();
            }
            if (m_UpdateThread != null)
            {
                System.Threading.ThreadState state = m_UpdateThread.ThreadState;
                if ( state != System.Threading.ThreadState.Aborted || state != System.Threading.ThreadState.AbortRequested)
                {
                    LogMessage("Aborting update thread");
                    // Abort raises ThreadAbortException in the update loop, which logs and
                    // returns. Join waits for that, so the logger is closed only after the
                    // thread's last write.
                    m_UpdateThread.Abort();
                }
                m_UpdateThread.Join();
            }
            LogMessage("Shutdown complete");
            m_Logger.Close();
        }
        /// <summary>
        /// Kicks off an async job to look through the directories and check for changed files
        /// </summary>
        public void CheckForUpdates()
        {
            // Nothing happens when no database is set or it is empty; the state stays as it was.
            if ( ActiveDatabase != null && !ActiveDatabase.Empty)
            {
                AsyncFileCheckDelegate fileCheckDelegate = new AsyncFileCheckDelegate(CheckForChangedFiles);
                // BeginInvoke runs the scan on a thread-pool thread. The delegate is passed as the
                // state so the callback can call EndInvoke on it.
                fileCheckDelegate.BeginInvoke(
                    new AsyncCallback(OnChangedFileCheckCompleted),
                    fileCheckDelegate);
                CurrentState = State.CheckingForUpdates;
            }

        }

        private delegate ChangedFileFinder AsyncFileCheckDelegate();

        /// <summary>
        /// Looks for files that have been added, deleted, or changed since the last time
        /// the database was updated
        /// </summary>
        /// <returns></returns>
        public ChangedFileFinder CheckForChangedFiles()
        {
            // Files newer than the database's last write time are treated as changes not yet
            // applied.
            DateTime since = new DirectoryInfo(ActiveDatabase.Path).LastWriteTime;
            string watchPath = Path.Combine(LocalResourceRoot, @"build\objects\");
            List<HomeObject> objs = ActiveDatabase.FindAllObjects();
            List<string> objFiles = new List<string>();
            LogMessage("Checking for changed files in {0}", watchPath);
            
            foreach (HomeObject obj in objs)
            {
                // Each known object is expected at watchPath plus its UID, so an object whose
                // folder is gone is reported as deleted by the finder.
                string path = Path.Combine(watchPath, obj.UID);
                objFiles.Add(path);
            }
            ChangedFileFinder fileFinder = new ChangedFileFinder(watchPath, objFiles.ToArray());
            fileFinder.Find(since);
            return fileFinder;
        }

        

        private void OnChangedFileCheckCompleted(IAsyncResult ar)
        {
            AsyncFileCheckDelegate fileCheckDelegate = (AsyncFileCheckDelegate)ar.AsyncState;
            // Runs on the thread-pool thread; EndInvoke returns the finder or rethrows any
            // exception from the scan.
            ChangedFileFinder finder = fileCheckDelegate.EndInvoke(ar);
            // Each result goes through the same FireFileChanged path as watcher events, with the
            // change type chosen by the list it came from.
            foreach ( string changed in finder.ChangedFiles)
            {
                if ( ShouldProcessFile(changed) )
                    FireFileChanged(Path.Combine(LocalResourceRoot, @"build\objects\"), changed, WatcherChangeTypes.Changed);
            }
            foreach (string added in finder.AddedFiles)
            {
                if (ShouldProcessFile(added))
                    FireFileChanged(Path.Combine(LocalResourceRoot, @"build\objects\"), added, WatcherChangeTypes.Created);
            }
            foreach ( string deleted in finder.DeletedFiles)
            {
                if (ShouldProcessFile(deleted))
                    FireFileChanged(Path.Combine(LocalResourceRoot, @"build\objects\"), deleted, WatcherChangeTypes.Deleted);
            }
            // The total is taken before filtering, so files skipped by ShouldProcessFile still
            // count here; only a scan that found nothing returns the state to Idle.
            if (finder.TotalUpdatedFileCount == 0)
            {
                CurrentState = State.Idle;
                LogMessage("No changed files to process");
            }
            else
                LogMessage("{0} changed files to process", finder.TotalUpdatedFileCount);
        }

        public void EnableRealtimeUpdates()
        {
            foreach (FileSystemWatcher watch in m_WatchList)
            {
                watch.EnableRaisingEvents = true;
            }

            // While the event stays set, the update thread runs a pass every UpdateCheckTime
            // milliseconds.
            m_ThreadSignalEvent.Set();
        }

        public void DisableRealtimeUpdates()
        {
            foreach (FileSystemWatcher watch in m_WatchList)
            {
                watch.EnableRaisingEvents = false;
            }
            // The update thread finishes its current pass and then blocks at WaitOne.
            m_ThreadSignalEvent.Reset();
        }

        private void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            FileSystemWatcher watch = (FileSystemWatcher)sender;
            FireFileChanged(watch.Path, e.FullPath, e.ChangeType);
        }

        private void OnFileRenamed(object sender, RenamedEventArgs e)
        {
            FileSystemWatcher watch = (FileSystemWatcher)sender;
            // e.FullPath is the new name, so the Rename job targets the UID parsed from the
            // renamed path.
            FireFileChanged(watch.Path, e.FullPath, e.ChangeType);
        }
        /// <summary>
        /// Adds the changed resource to the update queue
        /// </summary>
        /// <param name="watchPath"></param>
        /// <param name="filePath"></param>
        /// <param name="changeType"></param>
        private void FireFileChanged(string watchPath, string filePath, WatcherChangeTypes changeType)
        {
            // Temporary, database, journal and backup files never produce jobs.
            if (!ShouldProcessFile(filePath))
                return;
            // The queue lock is held for the whole call, so the UID lookup, state change and
            // duplicate check happen as one step relative to the update thread's dequeue.
            lock (m_UpdateQueue)
            {
                LogMessage("FireFileChanged - path is {0}", filePath);
                string objectUID = null;

                objectUID = GetObjectUIDFromPath(filePath, watchPath);

                // Paths that do not map to an object UID are dropped without changing state.
                if (objectUID != null)
                {
                    DBUpdateJobItem job = new DBUpdateJobItem();
                    job.ObjUID = objectUID;
                    lock (this)
                    {
                        CurrentState = State.ReceivedUpdate;
                    }
                    LogMessage("Change type is {0}", changeType.ToString());
                    switch (changeType)
                    {


                        case WatcherChangeTypes.Changed:
                            job.Type = DBUpdateJobType.Update;
                            break;
                        case WatcherChangeTypes.Created | WatcherChangeTypes.Deleted:
                            break;
                        case WatcherChangeTypes.Deleted:
                            job.Type = DBUpdateJobType.Remove;
                            break;
                        case WatcherChangeTypes.Created:
                            job.Type = DBUpdateJobType.Add;
                            break;
                        case WatcherChangeTypes.Renamed:
                            job.Type = DBUpdateJobType.Rename;
                            break;

                    }
                    // Setting Single is what lets the update thread process the queue on its next
                    // pass.
                    m_UpdateStatus = DBUpdateStatus.Single;
                    // Duplicates use DBUpdateJobItem.Equals: two Changed events for the same
                    // object queue one Update, while a Changed followed by a Deleted queue both.
                    if (!m_UpdateQueue.Contains(job))
                    {
                        LogMessage("Queuing up new job item");
                        m_UpdateQueue.Enqueue(job);
                    }
                }
            }
        }



        private string GetObjectUIDFromPath(string filePath, string watchPath)
        {
            try
            {
                // The path is turned into a Uri and the object manager extracts its Uuid. An
                // InvalidOperationException from that lookup yields null, so no job is queued.
                Uuid uid = ObjectManager.GetUuidFromObjectUri(new Uri(filePath));
                return uid.ToString();
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        private bool ShouldProcessFile(string path)
        {
            string ext = Path.GetExtension(path);
            // Exact, case-sensitive match: a.db is skipped but a.DB is processed.
            if (ext == ".tmp" || ext == ".db-journal" || ext == ".db" || ext == ".bak" || ext == ".bak-journal")
            {
                return false;

            }
            return true;
        }
        /// <summary>
        /// Create a thread that periodically checks for updated resource files.
        /// </summary>
        private void UpdateActiveDatabaseJob()
        {
            while (true)
            {
                try
                {
                    // Blocks here while realtime updates are disabled.
                    m_ThreadSignalEvent.WaitOne();

                    //do we have anything to update?
                    LogMessage("Begin Update Thread Loop");
                    bool process = false;
                    // Nothing is processed unless an update status has been set and a non-empty
                    // database is active; otherwise queued jobs wait.
                    if (m_UpdateStatus != DBUpdateStatus.None && ActiveDatabase != null && !ActiveDatabase.Empty)
                    {
                        process = true;
                        LogMessage("\tGo ahead and process");
                    }

                    //process here
                    if (process)
                    {
                        lock(this)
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
                                //process up to five at a time 
                                int jobCountMax = Math.Min(m_UpdateQueue.Count, 5);
                                List<DBUpdateJobItem> completedJobs = new List<DBUpdateJobItem>();
                                // The counter drops on success and on failure alike, so a pass
                                // makes at most min(queued, 5) attempts. With 7 jobs queued, this
                                // pass runs 5 and the next pass 2.
                                while (jobCountMax > 0)
                                {
                                    LogMessage("\tProcessing job");
                                    DBUpdateJobItem updateItem = null;
                                    lock (m_UpdateQueue)
                                    {
                                        // Dequeued under the queue lock because FireFileChanged
                                        // enqueues from other threads.
                                        updateItem = m_UpdateQueue.Dequeue();
                                    }
                                    if (updateItem != null)
                                    {
                                        DBObjectJob updateJob = DBObjectJobFactory.Create(updateItem.Type);
                                        try
                                        {
                                            LogMessage("\tRunning job");
                                            updateJob.Run(ActiveDatabase, updateItem.ObjUID);
                                            --jobCountMax;
                                            // Only jobs that ran without an SQLiteException are
                                            // reported in the completion event.
                                            completedJobs.Add(updateItem);
                                        }
                                        catch (SQLiteException e)
                                        {
                                            // whatever the problem, it is probably caused because the database is in flux, so
                                            // there's nothing to do but wait until the next loop.
                                            if (e.ErrorCode == SQLiteErrorCode.Busy)
                                            {
                                                Console.WriteLine("Database is busy, skipping operation on this loop");
                                            }
                                            LogMessage("\tError running job - {0}", e.Message);

                                            lock (m_UpdateQueue)
                                            {
                                                //drop the job back onto the queue for processing again on the next cycle
                                                LogMessage("\tPutting job back on queue");
                                                m_UpdateQueue.Enqueue(updateItem);
                                            }
                                            // A failed attempt still uses up one batch slot, so a
                                            // busy database cannot keep this loop retrying within
                                            // one pass.
                                            --jobCountMax;
                                            lock (this)
                                            {
                                                // Error stays until a later batch completes and
                                                // TriggerJobsComplete sets ProcessingComplete.
                                                CurrentState = State.Error;
                                            }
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
                                    // Stale-record cleanup runs after every batch, even if every
                                    // job failed. Its errors are logged and do not stop the
                                    // completion event.
                                    ActiveDatabase.DeleteStaleMetadataRecords();
                                    ActiveDatabase.DeleteStaleResourceRecords();
                                }
                                catch (SQLiteException e)
                                {
                                    LogMessage("\tError deleting stale records - {0}", e.Message);
                                }
                                TriggerJobsComplete(completedJobs);
                                // Status is cleared only when the queue is empty, so re-queued
                                // failures keep the thread processing on later passes.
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
                        //nothing to do
                        LogMessage("\tNothing to process");
                        // ProcessingComplete from the last batch becomes Idle on the first pass
                        // with nothing to do.
                        if (CurrentState == State.ProcessingComplete)
                        {
                            lock(this)
                            {
                                CurrentState = State.Idle;
                            }
                        }
                    }
                    // The sleep is inside the try, so an abort during the wait also ends the
                    // thread through the handler below.
                    Thread.Sleep(UpdateCheckTime);
                }
                catch (ThreadAbortException)
                {
                    LogMessage("\tAborting thread");
                    return;
                }
                LogMessage("End Update Thread loop");
            }
        }

        private void TriggerJobsComplete(List<DBUpdateJobItem> jobList)
        {
            SendOrPostCallback sendOrPostCallback = null;
            // The delegate captures jobList and reads OnUpdateComplete only when it runs, so
            // handlers subscribed before the post is processed still receive the event.
            sendOrPostCallback = delegate(object sender)
            {
                if (OnUpdateComplete != null)
                {
                    OnUpdateComplete(this, new HomeObjectDBUpdateEventArgs(jobList));
                }
            };
            // Post queues the callback on the captured context and returns at once, so the state
            // set below may change before the handlers run.
            m_AsyncOp.Post(sendOrPostCallback, this);
            lock (this)
            {
                CurrentState = State.ProcessingComplete;
            }
        }

        /// <summary>
        /// Creates a database for the given project - if the database already exists, then 
        /// it is overwritten.
        /// </summary>
        public HomeObjectDB CreateDatabase(string databaseName)
        {
            // The new database is given LocalResourceRoot, so that must be set first.
            return new HomeObjectDB(databaseName, LocalResourceRoot);
        }

        public void RebuildDatabase()
        {
        }

        public void CopyDatabase(HomeObjectDB sourceDB, HomeObjectDB destDB)
        {
            // The destination file is overwritten if it exists.
            File.Copy(sourceDB.Path, destDB.Path, true);
        }

        /// <summary>
        /// Delete the given database
        /// </summary>
        /// <param name="backupDB"></param>
        private void DeleteBackupDB(HomeObjectDB backupDB)
        {
            File.Delete(backupDB.Path);
        }

        private void LogMessage(string format, params object[] arg)
        {
            // Each line is prefixed with the local time in the current culture's default format.
            string msg = string.Format("{0}: ", DateTime.Now);
            msg += string.Format(format, arg);
            // Writes are locked and flushed line by line because the watcher, thread-pool and
            // update threads all log through this writer.
            lock (m_Logger)
            {
                m_Logger.WriteLine(msg);
                m_Logger.Flush();
            }
        }
    }
}
