using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
using Pridaren.Dom;

using Home.ObjectDB;

namespace Home.Object.Search
{
    /// <summary>
    /// Provides functionality to perform searches and manage the results of searches.
    /// </summary>
    public class Finder
    {
        #region Delegates

        public delegate void FinderCompleteEventHandler( FinderCompleteEventArgs e );
        public delegate void ProgressChangedEventHandler( FinderProgressChangedEventArgs e );
        public delegate void FinderBeginRefreshEventHandler( FinderRefreshedEventArgs e );
        public delegate void FinderRefreshedEventHandler( FinderRefreshedEventArgs e );
        public delegate void FinderUpdateCompleteEventHandler( object sender, HomeObjectDBUpdateEventArgs e );

        protected delegate void FindObjectInfosAsyncDelegate( object userState );

        #endregion

        #region Constants

        private const string ms_kObjectDBFilename = "object.db";
        private const string ms_kObjectDBBackupFilename = "object.db.bak";

        #endregion

        #region Private Members

        /// <summary>
        /// Static, so shared by every Finder: while true, InitialiseDatabase skips setup and
        /// FindObjectInfosAsync returns without searching.
        /// </summary>
        private static bool m_rebuilding = false;
        /// <summary>
        /// Static and set only by RebuildDB; blocks a second side rebuild until OnDBRebuildComplete
        /// clears it.
        /// </summary>
        private static bool m_rebuildingBackup = false;
        private List<SearchFilter> m_searchFilters = null;  // Search filters to use when finding objects from the database
        /// <summary>
        /// Shared by every Finder; once set, later Create calls only rebind events instead of
        /// opening the database again. Reset clears it so the next Create runs setup again.
        /// </summary>
        private static HomeObjectDB ms_objectDb = null;     // homeobject.db object for the pipeline.
        private static HomeObjectDB m_objectDbBackup = null;     // Backup object database built to the side
        private List<ObjectInfo> m_infoList = null;           // List of ObjectInfo's & houses all search results
        private List<int> m_currentTasks = null;            // Current background tasks
        private DomRepository m_respository = null;         // References any repository opened in the method FindObjects*
        private int m_task = 0;                             // Used to create new tasks
        private BuildingDBForm m_buildingDialog = null;
        /// <summary>
        /// Starts true so the first DbCacheObjectInfos call always queries the database.
        /// </summary>
        private bool m_infoListDirty = true;
        private readonly object m_cacheLock = new object();     // Serialises the search workers

        // Private events
        private static HomeObjectDBManager.UpdateCompleteDelegate ms_updateCompleteDelegate = null;
        /// <summary>
        /// Static handler slots, so only the most recently bound Finder receives rebuild-complete
        /// and update-complete callbacks; BindEvents removes the previous ones first.
        /// </summary>
        private static HomeObjectDB.RebuildProgressDelegate ms_rebuildDelegate = null;

        // Cached database path
        private static string ms_objectDBPath = "";
        private static string ms_objectDBBackupPath = "";

        /// <summary>
        /// Used to log messages
        /// </summary>
        private static log4net.ILog ms_logger = log4net.LogManager.GetLogger( ObjectManager.LoggerName );

        #endregion

        #region Events

        /// <summary>
        /// Occurs when an asynchronous call of a find objects method has completed.
        /// </summary>
        public event FinderCompleteEventHandler FinderComplete;

        /// <summary>
        /// Occurs when [x% complete] as find objects method is executing.
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Occurs when the object database begins rebuilding.
        /// </summary>
        public event FinderBeginRefreshEventHandler FinderBeginRefresh;

        /// <summary>
        /// Occurs when the object database has finished rebuilding.
        /// </summary>
        public event FinderRefreshedEventHandler FinderRefreshed;

        /// <summary>
        /// Occurs when the object database manager has completed an update.
        /// </summary>
        public event FinderUpdateCompleteEventHandler UpdateComplete;

        #endregion

        #region Constructors

        /// <summary>
        /// Prevents a default instance of the Finder class from being created - private constructor
        /// </summary>
        private Finder()
            : this( true )
        {
        }

        /// <summary>
        /// Initializes a new instance of the Finder class - private constructor
        /// </summary>
        private Finder( bool async )
        {
            m_searchFilters = new List<SearchFilter>();

            m_currentTasks = new List<int>();

            // Static paths are recomputed by every constructor, so they follow the current
            // ObjectManager.ObjectFolder.
            ms_objectDBPath = Path.Combine( ObjectManager.ObjectFolder, ms_kObjectDBFilename );
            ms_objectDBBackupPath = Path.Combine( ObjectManager.ObjectFolder, ms_kObjectDBBackupFilename );
        }

        // Close the object database
        public static void Close()
        {
            HomeObjectDBManager.Instance.Close();
        }

        /// <summary>
        /// Created a new instance of the Finder class
        /// </summary>
        /// <returns></returns>
        public static Finder Create( bool async )
        {
            Finder finder = new Finder( async );

            ms_logger.Debug( "Finder: Create" );

            try
            {
                // A failure here shows a message and makes Create return null, so callers must
                // check the result.
                finder.InitialiseDatabase( async );
            }
            catch( Exception e )
            {
                MessageBox.Show( ApplicationLocalisation.Instance.GetPhrase("InitialiseDatabaseFailed") + " : " + ms_objectDBPath + " : " + e.Message );
                return null;
            }

            return finder;
        }

        public static void Reset()
        {
            // Drops only the cached reference; the manager's ActiveDatabase stays set, so the next
            // initialise reuses it rather than creating a new one.
            ms_objectDb = null;
        }

        /// <summary>
        /// Initialise the object database
        /// </summary>
        /// <param name="async"></param>
        private void InitialiseDatabase( bool async )
        {
            ms_logger.Debug( "Finder: InitialiseDatabase" );

            // Create the Homeobject database
            if( ms_objectDb == null && !m_rebuilding )
            {
                // Create the directories if required
                if( !Directory.Exists( Path.GetDirectoryName( ms_objectDBPath ) ) )
                {
                    Directory.CreateDirectory( Path.GetDirectoryName( ms_objectDBPath ) );
                }

                // If the database is missing then create and rebuild it
                bool rebuild = ( !File.Exists( ms_objectDBPath ) );

                // Get the database manager
                if( HomeObjectDBManager.Instance.ActiveDatabase == null )
                {
                    HomeObjectDBManager.Instance.LocalResourceRoot = ObjectManager.ResourceRoot;
                    HomeObjectDBManager.Instance.Initialise();
                    HomeObjectDBManager.Instance.EnableRealtimeUpdates();
                    HomeObjectDBManager.Instance.ActiveDatabase = HomeObjectDBManager.Instance.CreateDatabase( ms_objectDBPath );
                }

                ms_objectDb = HomeObjectDBManager.Instance.ActiveDatabase;
                // Set on every initialise, even when the active database already existed.
                HomeObjectDBManager.Instance.UpdateCheckTime = 2000;

                // Bound before any rebuild starts, so the completion event cannot be missed.
                BindEvents();

                if( rebuild )
                {
                    // Create the database
                    ms_objectDb.CreateDB();

                    // Rebuild the database either synchronously or asynchronously depending on the calling call
                    if( async )
                    {
                        // Set the rebuild flag
                        m_rebuilding = true;

                        // Send the database rebuilding message
                        if( FinderBeginRefresh != null )
                        {
                            FinderBeginRefresh( new FinderRefreshedEventArgs() );
                        }

                        ms_logger.Debug( "Finder: Rebuild Database Async" );

                        ms_objectDb.RebuildAsync();

                        // Show the building dialog - the rebuild completion will dismiss it
                        m_buildingDialog = new BuildingDBForm();
                        // Modal, so Create does not return until OnDBRebuildComplete hides the
                        // dialog.
                        m_buildingDialog.ShowDialog();
                    }
                    else
                    {
                        ms_logger.Debug( "Finder: Rebuild Database Sync" );

                        ms_objectDb.Rebuild();
                    }
                }
                else
                {
                    HomeObjectDBManager.Instance.CheckForUpdates();
                }
            }
            else
            {
                BindEvents();
            }
        }

        private void BindEvents()
        {
            // Removes the previous Finder's handlers so each event has one subscriber and no
            // earlier instance is kept alive by the static events.
            if( ms_rebuildDelegate != null )
            {
                ms_objectDb.OnDBRebuildComplete -= ms_rebuildDelegate;
                ms_rebuildDelegate = null;
            }
            if( ms_updateCompleteDelegate != null )
            {
                HomeObjectDBManager.Instance.OnUpdateComplete -= ms_updateCompleteDelegate;
                ms_updateCompleteDelegate = null;
            }

            ms_rebuildDelegate = new HomeObjectDB.RebuildProgressDelegate( OnDBRebuildComplete );
            ms_updateCompleteDelegate = new HomeObjectDBManager.UpdateCompleteDelegate( Instance_OnUpdateComplete );

            ms_objectDb.OnDBRebuildComplete += ms_rebuildDelegate;
            HomeObjectDBManager.Instance.OnUpdateComplete += ms_updateCompleteDelegate;
        }

        /// <summary>
        /// Launch the FindObjectInfos method in a new asynchronous thread
        /// </summary>
        public void FindObjectInfosAsync()
        {
            // Returns quietly during the first build; no FinderComplete is raised.
            if( m_rebuilding )
            {
                return;
            }

            ms_logger.Debug("Finder: FindObjectInfosAsync");

            AsyncOperation asyncOp = null;

            // Add a new task object to the array.
            lock( m_currentTasks )
            {
                // Clearing the list makes any running search report itself as cancelled when it
                // ends, so only the newest task counts.
                CancelAllTasks();
                object task = CreateTask();
                asyncOp = AsyncOperationManager.CreateOperation( task );
            }

            // Launch a background task to parse for objects and create ObjectInfo data.
            FindObjectInfosAsyncDelegate del = new FindObjectInfosAsyncDelegate(FindObjectInfosWorker);
            // Clears the results now, so ObjectInfoList gives an empty list until the new search
            // fills it.
            if( m_infoList != null )
            {
                lock( ( ( System.Collections.ICollection )m_infoList ).SyncRoot )
                {
                    m_infoList.Clear();
                }
                m_infoListDirty = true;
            }

            del.BeginInvoke( asyncOp, null, null );
        }

        /// <summary>
        /// Find and manage the ObjectInfos in the searchResults array
        /// </summary>
        /// <param name="userState"></param>
        private void FindObjectInfosWorker( object userState )
        {
            // Cast the user state to an asynch operation
            Exception e = null;
            AsyncOperation asyncOp = userState as AsyncOperation;
            try
            {
                // Cache the object info
                lock( m_cacheLock )
                {
                    if( !IsTaskCancelled( asyncOp.UserSuppliedState ) )
                    {
                        DbCacheObjectInfos( asyncOp );
                    }
                    if( IsTaskCancelled( asyncOp.UserSuppliedState ) )
                    {
                        m_infoListDirty = true;
                    }
                }
            }
            catch( Exception ex )
            {
                e = ex;
            }

            // Notify the host that that the background thread has finished executing
            FindObjectsWorkerCompleted( e, IsTaskCancelled( asyncOp.UserSuppliedState ), asyncOp );
        }

        /// <summary>
        /// Find and manage the ObjectInfos in the repository
        /// </summary>
        public void FindObjectInfos()
        {
            int count = 0;
            // Blocks the caller, polling every 500 ms, until the manager has no queued jobs.
            while( HomeObjectDBManager.Instance.WaitingJobs )
            {
                System.Threading.Thread.Sleep( 500 );
                count++;
            }
            lock( m_cacheLock )
            {
                DbCacheObjectInfos( null );
            }
        }

        /// <summary>
        /// Informs Finder to rebuild the ObjectInfo data next time its required.
        /// </summary>
        public void SetDirty()
        {
            m_infoListDirty = true;
        }

        /// <summary>
        /// Rebuild the database in the background - must already exist in memory
        /// </summary>
        public void RebuildDB()
        {
            // Ignored while either kind of rebuild is running.
            if( !m_rebuildingBackup && !m_rebuilding )
            {
                // Create a temporary database that we can build up to the side
                m_objectDbBackup = HomeObjectDBManager.Instance.CreateDatabase( ms_objectDBBackupPath );
                m_objectDbBackup.CreateDB();

                // Bind events on the database
                m_objectDbBackup.OnDBRebuildProgress += new HomeObjectDB.RebuildProgressDelegate( OnDBRebuildProgress );
                m_objectDbBackup.OnDBRebuildComplete += new HomeObjectDB.RebuildProgressDelegate( OnDBRebuildComplete );

                // Start rebuilding the database
                m_objectDbBackup.RebuildAsync();

                // Rebuilding the database temporarily
                m_rebuildingBackup = true;

                // Send the database rebuilding message
                if( FinderBeginRefresh != null )
                {
                    FinderBeginRefresh( new FinderRefreshedEventArgs() );
                }
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the list of ObjectInfos produced by the last search.
        /// </summary>
        public List<ObjectInfo> ObjectInfoList
        {
            get
            {
                // Null while any search task is pending, so callers can tell that the results are
                // not final.
                if( m_currentTasks.Count == 0 && m_infoList != null )
                {
                    // Returns a snapshot copy taken under the list lock, so the caller can iterate
                    // it while a worker refills the original.
                    List<ObjectInfo> infoCopy = new List<ObjectInfo>();

                    lock( ( ( System.Collections.ICollection )m_infoList ).SyncRoot )
                    {
                        infoCopy.AddRange( m_infoList );
                    }

                    return infoCopy;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets and sets the current search filters to use when searching for files.
        /// </summary>
        public List<SearchFilter> SearchFilters
        {
            get
            {
                return m_searchFilters;
            }
            set
            {
                m_searchFilters = value;
            }
        }

        /// <summary>
        /// Object Database Filename
        /// </summary>
        public static string ObjectDBFilename
        {
            get
            {
                return ms_kObjectDBFilename;
            }
        }

        #endregion

        #region Private Utility Methods

        // Raises the FinderComplete event.
        private void FindObjectsWorkerCompleted( Exception e, bool cancelled, AsyncOperation asyncOp )
        {
            FinderCompleteEventArgs args = new FinderCompleteEventArgs( e, cancelled, asyncOp );

            if( !cancelled )
            {
                // Only an uncancelled task removes itself; a cancelled one is already gone from
                // the list.
                CancelTask( asyncOp.UserSuppliedState );
            }

            asyncOp.PostOperationCompleted( OnFindObjectInfosComplete, args );
        }

        // Raises the ProgressChanged event during execution on thread pool thread.
        private void FindObjectsProgress(ObjectInfo[] infos, int percentage, AsyncOperation asyncOp)
        {
            FinderProgressChangedEventArgs args = new FinderProgressChangedEventArgs( infos, percentage, asyncOp );
            asyncOp.Post( OnFindObjectInfosProgress, args );
        }

        // Raises the FinderComplete event.
        private void OnFindObjectInfosComplete(object o)
        {
            if (FinderComplete != null)
                FinderComplete( o as FinderCompleteEventArgs );
        }

        // Raises the ProgressChanged event.
        private void OnFindObjectInfosProgress(object o)
        {
            if (ProgressChanged != null)
                ProgressChanged( o as FinderProgressChangedEventArgs );
        }

        private void OnSearchComplete( object o, HomeObjectDBEventArgs e )
        {
        }

        /// <summary>
        /// Not subscribed in this file.
        /// </summary>
        private void OnDBRebuildStarted( object o, HomeObjectDBRebuildEventArgs e )
        {
            if( m_rebuilding )
            {
                m_buildingDialog = new BuildingDBForm();
                m_buildingDialog.ShowDialog();
            }
        }

        private void OnDBRebuildProgress( object o, HomeObjectDBRebuildEventArgs e )
        {
        }

        /// <summary>
        /// Bound both to the live database through BindEvents and to the backup in RebuildDB.
        /// </summary>
        private void OnDBRebuildComplete( object o, HomeObjectDBRebuildEventArgs e )
        {
            // Create event argument to find in Manager & Library
            FinderRefreshedEventArgs args = new FinderRefreshedEventArgs();

            // Close building dialog if rebuilding database dialog
            if( m_rebuilding )
            {
                if( m_buildingDialog != null )
                {
                    m_buildingDialog.Hide();
                    m_buildingDialog = null;
                }
            }
            else if( m_rebuildingBackup )
            {
                // Replace database with backup!
                ReplaceDbWithBackup();
            }

            // Reset the rebuilding flags
            m_rebuilding = false;
            m_rebuildingBackup = false;

            // Send the refresh message
            if( FinderRefreshed != null )
            {
                FinderRefreshed( args );
            }
        }

        /// <summary>
        /// Replace the database with a rebuilt version
        /// </summary>
        private void ReplaceDbWithBackup()
        {
            // Cancel all search tasks
            CancelAllTasks();

            // Copy the file
            File.Copy( ms_objectDBBackupPath, ms_objectDBPath, true );
        }

        private static string[] GetObjectDirectories()
        {
            string objectFolder = ObjectManager.ObjectFolder;

            return Directory.GetDirectories( objectFolder );
        }

        /// <summary>
        /// DB search for ObjectInfo
        /// </summary>
        /// <param name="op">The asynchronous operation</param>
        private void DbCacheObjectInfos(AsyncOperation op)
        {
            ms_logger.Debug( "Finder: DbCacheObjectInfos" );

            // Created on first use and marked dirty, so the first call always fills it.
            if( m_infoList == null )
            {
                m_infoList = new List<ObjectInfo>();
                m_infoListDirty = true;
            }

            if( m_respository == null )
            {
                m_respository = new DomRepository();
            }

            // When the list is not dirty, the previous results are kept and no query is made.
            if( m_infoListDirty )
            {
                // Clear the Info List
                lock( ( ( System.Collections.ICollection )m_infoList ).SyncRoot )
                {
                    m_infoList.Clear();
                }

                // Create the pipeline search options
                List<HomeOdcData> odcs = new List<HomeOdcData>();

                // Step through the search filters
                if( SearchFilters.Count > 0 )
                {
                    // Results from each filter are appended, so an object matching two filters
                    // appears twice.
                    foreach( SearchFilter filter in SearchFilters )
                    {
                        if( filter is MetadataSearchFilter )
                        {
                            ms_logger.Debug( "Finder: FindOdcsByCategory" );
                            odcs.AddRange( ms_objectDb.FindOdcsByCategory( filter.Value ) );
                        }
                        else if( filter is NameFilter )
                        {
                            ms_logger.Debug( "Finder: FindOdcsByName" );
                            odcs.AddRange( ms_objectDb.FindOdcsByName( filter.Value, HomeDBSearchOptions.LikeMatch ) );
                        }
                        else if( filter is ResourceFilter )
                        {
                            ms_logger.Debug( "Finder: FindOdcsByResourcePath" );
                            odcs.AddRange( ms_objectDb.FindOdcsByResourcePath( filter.Value, HomeDBSearchOptions.LikeMatch ) );
                        }
                    }
                }
                else
                {
                    // No filter.  Search for all odcs
                    ms_logger.Debug( "Finder: FindOdcsForObjects" );
                    // With no filters, every object is listed.
                    odcs = ms_objectDb.FindOdcsForObjects();
                }

                // Build up the object infos
                if( odcs != null )
                {
                    int numOdcsProcessed = 0;
                    // The lock is held for the whole fill and sort, so ObjectInfoList waits until
                    // this finishes.
                    lock( ( ( System.Collections.ICollection )m_infoList ).SyncRoot )
                    {
                        // Step through all the odcs
                        foreach( HomeOdcData odc in odcs )
                        {
                            // Constructed but not used further in this loop.
                            Uuid uuid = new Uuid( odc.UID );

                            try
                            {
                                m_infoList.Add( new ObjectInfo( odc, null ) );
                                
                                // Count number of ODCs processed and update progress
                                numOdcsProcessed++;

                                if( op != null )
                                {
                                    // Percentage of objects processed so far, e.g. 3 of 12 gives
                                    // 25; progress is posted once per object.
                                    int progress = ( int )( numOdcsProcessed * 100.0f / odcs.Count );
                                    FindObjectsProgress( null, progress, op );
                                }
                            }
                            catch( Exception e )
                            {
                                // Fail to add an object
                                ms_logger.Debug( String.Format( "Finder: Add Object {0} ** Exception {1}", odc.Name, e.Message ) );
                            }
                        }

                        // Sort the list into alphabetical order
                        m_infoList.Sort( new Comparison< ObjectInfo >( AlphabeticalComparison ) );
                    }
                }
            }

            // Cleared even when nothing was queried, so a new filter takes effect only after
            // SetDirty.
            m_infoListDirty = false;
        }

        /// <summary>
        /// Create a new int to be used as a cancellation as well as creating an async operation object.
        /// </summary>
        /// <returns>A task obj</returns>
        private object CreateTask()
        {
            m_currentTasks.Add( m_task );
            // Returns the boxed id, then increments the counter, so ids are unique within this
            // instance.
            return m_task++;
        }

        /// <summary>
        /// Used to check dead tasks.
        /// </summary>
        /// <param name="task">Task</param>
        /// <returns>Cancelled or not</returns>
        private bool IsTaskCancelled( object task )
        {
            if( m_currentTasks.Contains( ( System.Int32 )task ) )
                return false;
            else
                return true;
        }

        /// <summary>
        /// Removes a task from the current task list.
        /// </summary>
        /// <param name="task">task to remove</param>
        private void CancelTask( object task )
        {
            lock( m_currentTasks )
            {
                ms_logger.Debug( String.Format( "Finder: Cancel Task {0}", task ) );
                m_currentTasks.Remove( ( System.Int32 )task );
            }
        }

        /// <summary>
        /// Remove all tasks from the current task list - flush
        /// </summary>
        public void CancelAllTasks()
        {
            lock( m_currentTasks )
            {
                ms_logger.Debug( String.Format( "Finder: Cancel All Tasks" ) );
                m_currentTasks.Clear();
            }
        }

        /// <summary>
        /// For sorting names alphabetically
        /// </summary>
        /// <param name="o1">ObjectInfo 1 </param>
        /// <param name="o2">ObjectInfo 2</param>
        /// <returns>comparison value</returns>
        private int AlphabeticalComparison( ObjectInfo o1, ObjectInfo o2 )
        {
            // Compares the arguments in reverse order, then inverts the sign, which gives a
            // case-insensitive ascending order by Name.
            int compareVal = String.Compare( o2.Name, o1.Name, true );

            if( compareVal > 0 )
                return -1;
            else if( compareVal < 0 )
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// Informs classes of completed update operations
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="args">event arguments</param>
        private void Instance_OnUpdateComplete( object sender, HomeObjectDBUpdateEventArgs args )
        {
            if( UpdateComplete != null )
            {
                UpdateComplete( sender, args );
            }
        }

        #endregion
    }
}
