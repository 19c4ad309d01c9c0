/*
 * Builds and queries a local object database, then hands the matching objects to callers as a
 * name-sorted list. The database handle, its rebuild flags and its event delegates are static, so
 * every Finder shares one database, while each instance keeps its own filters, result list and
 * task ids. Create opens or builds the database, FindObjectInfosAsync or FindObjectInfos fills the
 * list by querying with the first search filter, and ObjectInfoList returns a copy once no search
 * task is outstanding. RebuildDB builds a second file in the background and copies it over the
 * main one when the rebuild completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;

using Pridaren.Dom;
using Color = System.Drawing.Color;
using Home.Shared;
using Home.ObjectDB;

namespace Home.Object.Search
{
	public partial class Finder
	{
		private const string ms_kObjectDBFilename = "object.db";
		private const string ms_kObjectDBBackupFilename = "object.db.bak";

		/// <summary>
		/// Set only while a missing main database is rebuilt at start-up; while set,
		/// InitialiseDatabase only rebinds events and FindObjectInfosAsync does nothing.
		/// </summary>
		private static bool m_rebuilding = false;
		/// <summary>
		/// Set while RebuildDB is filling the backup file; it blocks a second RebuildDB until
		/// OnDBRebuildComplete clears it.
		/// </summary>
		private static bool m_rebuildingBackup = false;
		private static HomeObjectDB ms_objectDb = null;
		private static HomeObjectDB m_objectDbBackup = null;
		private List<SearchFilter> m_searchFilters;
		private List<ObjectInfo> m_infoList;
		/// <summary>
		/// Ids of search tasks still running; a task whose id is no longer here counts as
		/// cancelled, and ObjectInfoList returns null while any id remains.
		/// </summary>
		private List<int> m_currentTasks;
		private DomRepository m_respository;
		private int m_task;
		private BuildingDBForm m_buildingDialog;
		/// <summary>
		/// The handlers are kept in static fields so the next Finder can detach the previous
		/// instance's handlers before attaching its own.
		/// </summary>
		private static HomeObjectDBManager.UpdateCompleteDelegate ms_updateCompleteDelegate = null;
		private static HomeObjectDB.RebuildProgressDelegate ms_rebuildDelegate = null;
		private static String ms_objectDBPath = "";
		private static String ms_objectDBBackupPath = "";

		private Finder() :
			this(true)
		{}

		private bool m_infoListDirty = true;

		private Finder(bool async)
		{
			m_searchFilters = new List<SearchFilter>();
			m_currentTasks = new List<int>();
			
			// The paths are static, so each new Finder recomputes them from the current object
			// folder for all instances.
			ms_objectDBPath = Path.Combine(ObjectManager.ObjectFolder, ms_kObjectDBFilename );
			ms_objectDBBackupPath = Path.Combine(ObjectManager.ObjectFolder, ms_kObjectDBBackupFilename);
		}

		public static void Close()
		{
			HomeObjectDBManager.Instance.Close();
		}

		/// <summary>
		/// Returns null instead of throwing when the database cannot be opened or built, after
		/// showing the user the path and error, so callers must check the result.
		/// </summary>
		public static Finder Create(bool async)
		{
			Finder finder = new Finder(async);
			Trace.WriteLine("Finder: Create");
			try
			{
				finder.InitialiseDatabase(async);
			}
			catch (Exception e)
			{
				MessageBox.Show(ApplicationLocalisation.Instance.GetPhrase("InitialiseDatabaseFailed") + " : " + ms_objectDBPath + " : " + e.Message);
				return null;
			}

			return finder;
		}

		public static void Reset()
		{
			ms_objectDb = null;
		}

		private void BindEvents()
		{
			// Removing the handlers stored by an earlier Finder leaves only this instance
			// receiving rebuild and update events, since the database and manager are shared.
			if (ms_rebuildDelegate != null)
			{
				ms_objectDb.OnDBRebuildComplete -= ms_rebuildDelegate;
				ms_rebuildDelegate = null;
			}

			if (ms_updateCompleteDelegate != null)
			{
				HomeObjectDBManager.Instance.OnUpdateComplete -= ms_updateCompleteDelegate;
				ms_updateCompleteDelegate = null;
			}

			ms_rebuildDelegate = OnDBRebuildComplete;
			ms_updateCompleteDelegate = Instance_OnUpdateComplete;

			ms_objectDb.OnDBRebuildComplete += ms_rebuildDelegate;
			HomeObjectDBManager.Instance.OnUpdateComplete += ms_updateCompleteDelegate;
		}

		private void InitialiseDatabase(bool async)
		{
			Trace.WriteLine("Finder: InitialiseDatabase");
			// Only the first Finder, or one created after Reset, opens the database; later ones
			// just take over the event handlers.
			if (ms_objectDb == null && !m_rebuilding)
			{
				String directoryPath = Path.GetDirectoryName(ms_objectDBPath);
				if (!Directory.Exists(directoryPath))
				{
					Directory.CreateDirectory(directoryPath);
				}

				// Existence is read before any manager call, so it tells whether the file was
				// there when initialisation began and decides between a full rebuild and an update
				// check.
				bool objectDbExists = File.Exists(ms_objectDBPath);

				// The manager is set up once; a later Finder reuses its active database rather
				// than creating another.
				if (HomeObjectDBManager.Instance.ActiveDatabase == null)
				{
					HomeObjectDBManager.Instance.LocalResourceRoot = ObjectManager.ResourceRoot;
					HomeObjectDBManager.Instance.Initialise();
					HomeObjectDBManager.Instance.EnableRealtimeUpdates();
					HomeObjectDBManager.Instance.ActiveDatabase = HomeObjectDBManager.Instance.CreateDatabase(ms_objectDBPath);
				}

				ms_objectDb = HomeObjectDBManager.Instance.ActiveDatabase;
				HomeObjectDBManager.Instance.UpdateCheckTime = 2000;

				BindEvents();

				if (!objectDbExists)
				{
					ms_objectDb.CreateDB();

					// The modal dialog blocks this call until OnDBRebuildComplete hides it, so
					// Create returns only after the asynchronous rebuild finishes.
					if (async)
					{
						m_rebuilding = true;
						if (FinderBeginRefresh != null)
						{
							FinderBeginRefresh(new FinderRefreshedEventArgs());
						}
						Trace.WriteLine("Finder: Rebuild Database Async");
						ms_objectDb.RebuildAsync();
						m_buildingDialog = new BuildingDBForm();
						m_buildingDialog.ShowDialog();
					}
					else
					{
						Trace.WriteLine("Finder: Rebuild Database Sync");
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

		public void FindObjectInfosAsync()
		{
			// During the start-up rebuild the call returns without starting a task, so no
			// completion event is raised.
			if (m_rebuilding)
			{
				return;
			}

			Trace.WriteLine("Finder: FindObjectInfosAsync");
			AsyncOperation operation = null;
			// Cancelling and creating under one lock means only the newest search keeps a live id;
			// older workers finish but report as cancelled.
			lock (m_currentTasks)
			{	
				CancelAllTasks();
				object task = CreateTask();
				// The operation captures the caller's synchronization context, so progress and
				// completion are posted back to the caller's thread.
				operation = AsyncOperationManager.CreateOperation(task);
			}
						
			FindObjectInfosAsyncDelegate d = FindObjectInfosWorker;
			if (m_infoList != null)
			{
				lock (((ICollection)m_infoList).SyncRoot)
				{
					m_infoList.Clear();
					// Marking the list dirty forces the worker to query the database again rather
					// than reuse the cached rows.
					m_infoListDirty = true;
				}
			}

			d.BeginInvoke(operation, null, null);
		}

		private void FindObjectInfosWorker(object o)
		{
			Exception e = null;

			AsyncOperation operation = o as AsyncOperation;
			try
			{
				DbCacheObjectInfos(operation);
			}
			catch (Exception exception)
			{
				e = exception;
			}

			// Errors from the query are not rethrown here but passed to the completion event,
			// together with whether the task was cancelled meanwhile.
			FindObjectsWorkerCompleted(e, IsTaskCancelled(operation.UserSuppliedState), operation);
		}

		public void FindObjectInfos()
		{
			int count = 0;
			// Polls every half second until the manager has no queued jobs, then queries on the
			// calling thread without progress reports.
			while (HomeObjectDBManager.Instance.WaitingJobs)
			{
				Thread.Sleep(500);
				count++;
			}

			DbCacheObjectInfos(null);
		}

		public void SetDirty()
		{
			m_infoListDirty = true;
		}

		/// <summary>
		/// Builds a fresh database in the backup file while the main one stays in use;
		/// OnDBRebuildComplete later copies it over the main file.
		/// </summary>
		public void RebuildDB()
		{
			if ( !m_rebuildingBackup && !m_rebuilding )
			{
				m_objectDbBackup = HomeObjectDBManager.Instance.CreateDatabase(ms_objectDBBackupPath);
				m_objectDbBackup.CreateDB();
				m_objectDbBackup.OnDBRebuildProgress += OnDBRebuildProgress;
				m_objectDbBackup.OnDBRebuildComplete += OnDBRebuildComplete;
				m_objectDbBackup.RebuildAsync();

				m_rebuildingBackup = true;
				if (FinderBeginRefresh != null)
				{
					FinderBeginRefresh(new FinderRefreshedEventArgs());
				}
			}
		}

		public List<ObjectInfo> ObjectInfoList
		{
			get
			{
				// Returns a copy taken under the list lock, so callers can enumerate it while a
				// worker refills the original.
				if (m_currentTasks.Count == 0)
				{
					List<ObjectInfo> list = new List<ObjectInfo>();
					lock (((ICollection)m_infoList).SyncRoot)
					{
						list.AddRange(m_infoList);
					}

					return list;
				}
				else
				{
					return null;
				}
			}
		}

		public List<SearchFilter> SearchFilters
		{
			get { return m_searchFilters; }
			set { m_searchFilters = value; }
		}

		protected delegate void FindObjectInfosAsyncDelegate(object userState);

		private void FindObjectsWorkerCompleted(Exception e, bool cancelled, AsyncOperation asyncOp)
		{
			FinderCompleteEventArgs args = new FinderCompleteEventArgs(e, cancelled, asyncOp);
			if (!cancelled)
			{
				// Removing its own id empties the task list, which lets ObjectInfoList return
				// results again.
				CancelTask(asyncOp.UserSuppliedState);
			}
			// PostOperationCompleted ends the operation, so no further progress may be posted
			// through it.
			asyncOp.PostOperationCompleted(OnFindObjectInfosComplete, args);
		}

		private void FindObjectsProgress(ObjectInfo[] infos, int percentage, AsyncOperation asyncOp)
		{
			FinderProgressChangedEventArgs args = new FinderProgressChangedEventArgs(infos, percentage, asyncOp);
			asyncOp.Post(OnFindObjectInfosProgress, args);
		}

		private void OnFindObjectInfosComplete(object o)
		{
			if (FinderComplete != null)
			{
				FinderComplete(o as FinderCompleteEventArgs);
			}
		}

		private void OnFindObjectInfosProgress(object o)
		{
			if (ProgressChanged != null)
			{
				ProgressChanged(o as FinderProgressChangedEventArgs);
			}
		}

		private void OnSearchComplete(object o, HomeObjectDBEventArgs e)
		{
		}

		public event FinderCompleteEventHandler FinderComplete;
		public event ProgressChangedEventHandler ProgressChanged;

		public delegate void FinderCompleteEventHandler(FinderCompleteEventArgs e);
		public delegate void ProgressChangedEventHandler(FinderProgressChangedEventArgs e);

		private void OnDBRebuildStarted(object o, HomeObjectDBRebuildEventArgs e)
		{
			if (m_rebuilding)
			{
				m_buildingDialog = new BuildingDBForm();
				m_buildingDialog.ShowDialog();
			}
		}

		private void OnDBRebuildProgress(object o, HomeObjectDBRebuildEventArgs e)
		{
		}

        private void OnDBRebuildComplete(object o, HomeObjectDBRebuildEventArgs e)
        {
			FinderRefreshedEventArgs args = new FinderRefreshedEventArgs();
			// Both flags are cleared below in every branch; if the copy throws, the exception
			// leaves before FinderRefreshed is raised.
			if (m_rebuilding)
			{
				if (m_buildingDialog != null)
				{
					m_buildingDialog.Hide();
					m_buildingDialog = null;
				}
			}
            else if (m_rebuildingBackup)
            {
                // The finished backup file is copied over the main database file, and the original
                // file is overwritten. A failed copy still ends the backup rebuild, so another can start.
                try
                {
                    ReplaceDbWithBackup();
                }
                finally
                {
                    m_rebuildingBackup = false;
                }
            }

            m_rebuilding = false;
			m_rebuildingBackup = false;

			if (FinderRefreshed != null)
			{
				FinderRefreshed(args);
			}
        }

        private void ReplaceDbWithBackup()
        {
            // Running searches are cancelled first so their results, read from the old file, are
            // reported as cancelled.
            CancelAllTasks();
            // A closed connection keeps the file open until its undisposed commands are finalized.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            File.Copy(ms_objectDBBackupPath, ms_objectDBPath, true);
        }

		public delegate void FinderRefreshedEventHandler(FinderRefreshedEventArgs e);
		public event FinderBeginRefreshEventHandler FinderBeginRefresh;
		public delegate void FinderBeginRefreshEventHandler(FinderRefreshedEventArgs e);
		public event FinderRefreshedEventHandler FinderRefreshed;
		public event FinderUpdateCompleteEventHandler UpdateComplete;
		public delegate void FinderUpdateCompleteEventHandler(object sender, HomeObjectDBUpdateEventArgs e);

		private static string[] GetObjectDirectories()
		{
			String objectFolder = ObjectManager.ObjectFolder;
			return Directory.GetDirectories(objectFolder);
		}

		private void DbCacheObjectInfos(AsyncOperation op)
		{
			Trace.WriteLine("Finder: DbCacheObjectInfos");
			if (m_infoList == null)
			{
				m_infoList = new List<ObjectInfo>();
				m_infoListDirty = true;
			}

			if (m_respository == null)
			{
				m_respository = new DomRepository();
			}
	
			// A clean list is kept as it is, so repeated calls with no SetDirty or new async
			// search cost no query.
			if (m_infoListDirty)
			{
				lock (((ICollection)m_infoList).SyncRoot)
				{
					m_infoList.Clear();
				}

				List<HomeOdcData> odcrows = null;
				// Only the first filter is used, and its type chooses the query; a filter of any
				// other type leaves the rows null and the list empty.
				if (SearchFilters.Count > 0)
				{
					if (SearchFilters[0] is MetadataSearchFilter)
					{
						Trace.WriteLine("Finder: FindOdcsByCategory");
						odcrows = ms_objectDb.FindOdcsByCategory(SearchFilters[0].Value);
					}
					else if (SearchFilters[0] is NameFilter)
					{
						Trace.WriteLine("Finder: FindOdcsByName");
						odcrows = ms_objectDb.FindOdcsByName(SearchFilters[0].Value, HomeDBSearchOptions.LikeMatch);
					}
					else if (SearchFilters[0] is ResourceFilter)
					{
						Trace.WriteLine("Finder: FindOdcsByResourcePath");
						odcrows = ms_objectDb.FindOdcsByResourcePath(SearchFilters[0].Value, HomeDBSearchOptions.LikeMatch);
					}
				}
				else
				{
					Trace.WriteLine("Finder: FindOdcsForObjects");
					odcrows = ms_objectDb.FindOdcsForObjects();
				}

				if (odcrows != null)
				{
					int current = 0;
					lock (((ICollection)m_infoList).SyncRoot)
					{
						foreach (HomeOdcData data in odcrows)
						{
							Uuid id = new Uuid(data.UID);
							
							try
							{
								Trace.WriteLine(string.Format("Finder: Add Object to InfoList : {0},{1}",data.UID, data.Name));

								m_infoList.Add(new ObjectInfo(data, null));
								// The list is sorted after every insert, so it stays ordered by
								// name throughout the loop.
								m_infoList.Sort(AlphabeticalComparison);

								current++;
								if (op != null)
								{
									// With three rows the reports are 33, 66 and 100, since the
									// fraction is truncated to an int.
									int percentage = (int)((current * 100.0f) / odcrows.Count);
									FindObjectsProgress(null, percentage, op);
								}
							}
							catch
							{}
						}
					}
				}				
			}

			// The dirty flag stays set if a query throws, so the next call tries again.
			m_infoListDirty = false;
		}

		private object CreateTask()
		{
			m_currentTasks.Add(m_task);
			// Returns the id as a boxed int; callers cast it back with (int) when checking or
			// removing it.
			return m_task++;
		}

		private bool IsTaskCancelled(object task)
		{
			return (!m_currentTasks.Contains((int)task));
		}

		private void CancelTask(object task)
		{
			lock (m_currentTasks)
			{
				Trace.WriteLine(string.Format("Finder: Cancel Task {0}", task));
				m_currentTasks.Remove((int) task);
			}
		}


		public void CancelAllTasks()
		{
			lock (m_currentTasks)
			{
				Trace.WriteLine(string.Format("Finder: Cancel All Tasks"));
				m_currentTasks.Clear();
			}
		}

		private int AlphabeticalComparison(ObjectInfo o1, ObjectInfo o2)
		{
			// Arguments are compared in reverse and the sign then flipped, giving ascending
			// case-insensitive order: "apple" vs "Banana" compares "Banana" to "apple", gets a
			// positive value and returns -1, so "apple" comes first.
			int result = string.Compare(o2.Name, o1.Name, true);
			if (result > 0)
			{
				return -1;
			}
			else if (result < 0)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}

		private void Instance_OnUpdateComplete(object sender, HomeObjectDBUpdateEventArgs args)
		{
			if (UpdateComplete != null)
			{
				UpdateComplete.Invoke(sender, args);
			}
		}

		public static string ObjectDBFilename
		{
			get { return ms_kObjectDBFilename; }
		}
	}

	public class FinderProgressChangedEventArgs : ProgressChangedEventArgs
	{
		/// <summary>
		/// FindObjectsProgress always passes null here, so only the percentage carries information.
		/// </summary>
		private ObjectInfo[] m_infos;

		public FinderProgressChangedEventArgs(ObjectInfo[] infos, int percentageComplete, object userState)
			: base(percentageComplete, userState)
		{
			m_infos = infos;
		}

		public ObjectInfo[] Infos
		{
			get { return m_infos; }
		}
	}

	public class FinderCompleteEventArgs : AsyncCompletedEventArgs
	{
		public FinderCompleteEventArgs(Exception error, bool cancelled, object userState)
			: base(error, cancelled, userState)
		{}
	}

	public class FinderRefreshedEventArgs : EventArgs
	{
		public FinderRefreshedEventArgs()
		{ }
	}

	public abstract class SearchFilter
	{
		public abstract bool Allow(ObjectInfo info);
		public abstract string Value { get;}
	}

	public class MetadataSearchFilter : SearchFilter
	{
		private string m_metadataName;

		public MetadataSearchFilter(String name)
		{
			m_metadataName = name;
		}

		public override bool Allow(ObjectInfo info)
		{
			// Passes any object that has a metadata item with this name, whatever its value.
			return (info.GetMetadataItem(m_metadataName) != null);
		}

		public override string ToString()
		{
			return m_metadataName;
		}

		/// <summary>
		/// The database query treats this name as a category.
		/// </summary>
		public override string Value
		{
			get { return m_metadataName; }
		}
	}

	public class NameFilter : SearchFilter
	{
		private string m_text = "";

		public NameFilter(String text)
		{
			m_text = text;
		}

		public override bool Allow(ObjectInfo info)
		{
			// Case-insensitive substring match: a text of "lamp" passes an object named "Desk
			// Lamp".
			if (info.Name.ToLower().Contains(m_text.ToLower()))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public override string Value
		{
			get { return m_text; }
		}
	}

	public class ResourceFilter : SearchFilter
	{
		private string m_text = "";

		public ResourceFilter(String text)
		{
			m_text = text;
		}

		public override bool Allow(ObjectInfo info)
		{
			// Rejects every object; only Value is used, as the path pattern for the resource
			// query.
			return false;
		}

		public override string Value
		{
			get { return m_text; }
		}
	}
}
