/*
 * Keeps a SQLite index of the objects found under the local resource root: their IDs, header
 * fields, resources, metadata, ODC data and whether each is in the default inventory or the
 * catalogue. Callers query it through many Find and Get methods, each of which opens its own
 * connection, runs parameterised or formatted SQL through the RunQuery overloads, and turns the
 * rows into HomeObject, HomeOdcData and related values. Writes come from four paths: a full
 * Rebuild from disk (optionally on a pool thread through RebuildAsync), per-object insert, update
 * and delete, and the inventory and catalogue toggles. Resource and metadata rows are shared
 * between objects through link tables, so per-object updates prune only link rows, and the
 * DeleteStale methods remove rows left with no links. Progress, completion and per-query events
 * are raised to subscribers along the way.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using System.Data.Common;
using System.Data.SQLite; 
using System.IO;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using System.Threading;
using Home.Core;
using Home.SCM;
using Home.Object;
using Home.Inventory;
using Home.BAR;

namespace Home.ObjectDB
{
    /// <summary>
    /// Wraps one SQLite database file. The constructor checks the file's schema and throws if it
    /// does not match. No connection is held between calls; the only state kept across calls is the
    /// paths, the connection string and the async operation of the latest RebuildAsync.
    /// </summary>
    public class HomeObjectDB
    {
        /// <summary>
        /// Per-row callback for the RunQuery overloads, invoked before the row is added to the
        /// result list; every call in this class passes null.
        /// </summary>
        private delegate void IterateQueryResultDelegate(DbDataRecord record);
        /// <summary>
        /// Parameterless signature that RebuildAsync uses to run Rebuild through BeginInvoke and to
        /// recover the delegate for EndInvoke.
        /// </summary>
        private delegate void MethodInvokeDelegate();
        public delegate void SearchCompleteDelegate(object sender, HomeObjectDBEventArgs e);
        /// <summary>
        /// Shared by both the progress event and the completion event; the event args carry only a
        /// message string.
        /// </summary>
        public delegate void RebuildProgressDelegate(object sender, HomeObjectDBRebuildEventArgs e);

        /// <summary>
        /// Raised by every RunQuery overload after its rows are read, with the row count. Internal
        /// queries also raise it, such as FindMetadataForObject during an update or the inventory
        /// join during a rebuild, so subscribers see those counts too. It fires on the thread that
        /// ran the query.
        /// </summary>
        public event SearchCompleteDelegate OnSearchComplete;
        /// <summary>
        /// Raised synchronously by FireProgressMessage on the thread running Rebuild; under
        /// RebuildAsync that is a pool thread, so UI handlers must marshal the call themselves.
        /// </summary>
        public event RebuildProgressDelegate OnDBRebuildProgress;
        /// <summary>
        /// Raised only on the RebuildAsync path, posted through m_AsyncOp to the caller's context.
        /// Calling Rebuild directly never raises it.
        /// </summary>
        public event RebuildProgressDelegate OnDBRebuildComplete;

        /// <summary>
        /// Database file path as given to the constructor; read by Empty and Path and quoted in the
        /// constructor's error message.
        /// </summary>
        string m_DBPath;
        string m_ConnectionString;
        /// <summary>
        /// Root folder whose build/objects subfolder holds one directory per object UID; it is also
        /// handed to the inventory and catalogue loaders during a rebuild.
        /// </summary>
        string m_LocalResourceRoot;
        /// <summary>
        /// Holds the operation created by the most recent RebuildAsync call, which captures that
        /// caller's synchronization context. It is null until RebuildAsync runs, and
        /// DBRebuildComplete posts through it.
        /// </summary>
        AsyncOperation m_AsyncOp = null;

        /// <summary>
        /// Returns a new, unopened connection. Each caller opens it, then calls CloseConnection and
        /// Dispose in a finally block, so no connection outlives a single public call.
        /// </summary>
        SQLiteConnection CreateConnection()
        {
            HomeObjectDBManager.Instance.LogMessage(string.Format("Open Connection"));
            return new SQLiteConnection(m_ConnectionString);
        }

        /// <summary>
        /// Logs and closes the connection; disposing it is still left to the caller.
        /// </summary>
        void CloseConnection(SQLiteConnection conn)
        {
            HomeObjectDBManager.Instance.LogMessage(string.Format("Close Connection"));
            conn.Close();
        }

        /// <summary>
        /// Records the paths, creates the ObjectManager singleton if none exists yet, and validates
        /// the schema, throwing when validation fails. All later methods rely on this validation
        /// having passed.
        /// </summary>
        internal HomeObjectDB(string DBPath, string LocalResourceRoot)
        {
            m_DBPath = DBPath;
            // The data source is the raw path. useutf16encoding asks SQLite for UTF-16 text
            // storage, which only takes effect when the file is first created, since SQLite fixes
            // a database's encoding at creation.
            m_ConnectionString = string.Format("data source={0};useutf16encoding=True", DBPath);
            m_LocalResourceRoot = LocalResourceRoot;
            // The manager is created only when there is no instance yet. An instance that already
            // exists keeps whatever roots it was given, so these paths apply only to whoever
            // creates it first.
            if (ObjectManager.Instance == null)
            {
                string objectRoot = System.IO.Path.Combine(LocalResourceRoot, "build/objects");
                // The schema folder here comes from PathUtils.GetToolsRoot.
                // InsertAndUpdateObjectRecords, when it has to create the manager, uses
                // m_LocalResourceRoot/tools/schema instead.
                string schemaRoot = System.IO.Path.Combine(PathUtils.GetToolsRoot(), "Schema");                
                ObjectManager.Create(objectRoot, LocalResourceRoot, schemaRoot);
            }

            // A database with no tables at all passes validation, because only the tables that
            // exist are compared. A new path therefore constructs without error, and CreateDB can
            // then add the tables.
            bool valid = ValidateDatabaseFormat();
            if (!valid)
            {
                // Thrown as SystemException so the caller sees which file to remove; the instance
                // is never returned in this case.
                throw new SystemException("Invalid database file: delete " + m_DBPath + " and try again");
            }
        }

        /// <summary>
        /// True when the file is missing or has zero bytes. Only the byte length is checked, so a
        /// file that has tables but no rows is not empty by this test.
        /// </summary>
        public bool Empty
        {
            get
            {
                bool empty = false;
                if (!File.Exists(m_DBPath))
                {
                    empty = true;
                }
                else
                {
                    FileInfo info = new FileInfo(m_DBPath);
                    if (info.Length == 0)
                    {
                        empty = true;
                    }
                }
                return empty;
            }
        }

        public string Path
        {
            get { return m_DBPath; }
        }

        #region Rebuild

        /// <summary>
        /// Starts Rebuild on a pool thread and returns at once. Progress arrives through
        /// OnDBRebuildProgress, and the end through OnDBRebuildComplete.
        /// </summary>
        public void RebuildAsync()
        {
            // Capturing the operation here, on the caller's thread, records that thread's
            // synchronization context. DBRebuildComplete later posts the completion back to it,
            // for example to a Windows Forms UI thread.
            m_AsyncOp = AsyncOperationManager.CreateOperation(null);
            MethodInvokeDelegate caller = new MethodInvokeDelegate(Rebuild);
            // The delegate itself is passed as the async state so that DBRebuildComplete can
            // retrieve it and call EndInvoke on the same instance.
            caller.BeginInvoke(DBRebuildComplete, caller);
        }

        /// <summary>
        /// Wipes every table and fills them again from the objects on disk and from the local
        /// default inventory and catalogue. The work runs in three steps: a delete, then a
        /// transaction inserting objects, headers, resources, metadata, inventory and catalogue
        /// rows, then a transaction inserting ODC rows and setting the inventory and catalogue
        /// flags.
        /// </summary>
        public void Rebuild()
        {
            try
            {
                FireProgressMessage("Fetching all local objects");
                // The objects are read before any connection opens. An exception here, for example
                // from a missing build/objects folder, skips the database work entirely and leaves
                // through the outer catch to the caller.
                List<IObjectDef> objectDefs = GetAllObjectsOnDisk();

                SQLiteConnection conn = CreateConnection();
                conn.Open();
                try
                {
                    FireProgressMessage("Deleting all current records");
                    // DeleteAllRecords commits its own transaction before the inserts start. If a
                    // later insert group fails and rolls back, the tables stay empty; the old rows
                    // are not restored.
                    DeleteAllRecords(conn);
                    SQLiteTransaction trans = conn.BeginTransaction();
                    try
                    {
                        FireProgressMessage("Inserting all object records");
                        // Object rows must be inserted first, because the resource and metadata
                        // inserts look up each object's ID through GetObjectID on this same
                        // connection. An object whose row is missing gets resource rows but no
                        // link rows.
                        InsertAllObjectRecords(objectDefs, conn);
                        FireProgressMessage("Inserting all resource records");
                        // Overwrite mode numbers new resource and metadata rows from 0, which is
                        // correct here only because DeleteAllRecords has just emptied those
                        // tables.
                        InsertAllResourceRecords(objectDefs, conn, InsertMode.Overwrite);
                        FireProgressMessage("Inserting all metadata records");
                        InsertAllMetadataRecords(objectDefs, conn, InsertMode.Overwrite);
                        FireProgressMessage("Inserting all inventory records");
                        // The inventory and catalogue loaders also number their rows from 0, which
                        // relies on the same emptied tables.
                        InsertAllDefaultInventoryRecords(conn);
                        FireProgressMessage("Inserting all catalogue records");
                        InsertAllCatalogueRecords(conn);
                        // This commit has to happen before the second group.
                        // UpdateObjectRecordsWithInventory and UpdateObjectRecordsWithCatalogue
                        // read through RunQuery on a separate connection, which only sees
                        // committed rows.
                        trans.Commit();
                    }
                    catch (Exception ex)
                    {
                        HomeObjectDBManager.Instance.LogMessage("Error rebuilding database: {0}", ex.Message);
                        // On failure this group rolls back and is logged, and the rebuild still
                        // goes on into the second transaction.
                        trans.Rollback();
                    }

                    trans = conn.BeginTransaction();
                    try
                    {
                        FireProgressMessage("Inserting ODC records");
                        // ODC IDs start at MAX(ID)+1 of the emptied ODC table, so they begin at 0.
                        // Objects without usable ODC data get no row.
                        InsertAllODCRecords(objectDefs, conn);
                        FireProgressMessage("Updating inventory items");
                        // Sets InInventory to 1 for every object whose UID has a DefaultInventory
                        // row. Every other object keeps the 0 written by InsertAllObjectRecords.
                        UpdateObjectRecordsWithInventory(conn);
                        FireProgressMessage("Updating catalogue items");
                        UpdateObjectRecordsWithCatalogue(conn);
                        trans.Commit();
                    }
                    catch (Exception ex)
                    {
                        HomeObjectDBManager.Instance.LogMessage("Error rebuilding database: {0}", ex.Message);
                        trans.Rollback();
                    }
                    finally
                    {
                        trans.Dispose();
                    }
                    
                }
                catch (Exception ex)
                {
                    // Catches errors that the two insert groups did not handle, such as a failing
                    // BeginTransaction. They are logged, and Rebuild then returns normally.
                    HomeObjectDBManager.Instance.LogMessage("Error rebuilding database: {0}", ex.Message);
                }
                finally
                {
                    CloseConnection(conn);
                    conn.Dispose();
                }
                
            }
            catch (Exception ex)
            {
                // Only exceptions from before the connection work reach this point, such as
                // reading objects from disk or opening the connection. They propagate to the
                // caller, or to EndInvoke under RebuildAsync.
                throw ex;
            }
        }

        /// <summary>
        /// Creates any tables that are missing, using CREATE TABLE IF NOT EXISTS. Calling it again
        /// leaves existing tables and their rows unchanged. Errors are logged and not thrown.
        /// </summary>
        public void CreateDB()
        {
            SQLiteConnection conn = CreateConnection();
            conn.Open();
            try
            {
                CreateObjectDBTables(conn);
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error creating database: {0}", ex.Message);
            }
            finally
            {
                CloseConnection(conn);
                conn.Dispose();
            }
        }

        /// <summary>
        /// Reads one HeaderComponent row for the object. Each NULL column is replaced with a
        /// placeholder such as "None" or "No Author". Any exception, whether from the query or from
        /// reading the columns, leaves the result null.
        /// </summary>
        public HomeObjectHeader GetHeaderForObject(int ObjectID)
        {
            HomeObjectHeader header = null;
            SQLiteConnection conn = CreateConnection();
            conn.Open();

            try
            {
                SQLiteCommand cmd = new SQLiteCommand(conn);
                // ObjectID is an int, so formatting it into the SQL yields plain digits, for
                // example "... WHERE ObjectID = 12".
                cmd.CommandText = string.Format("SELECT DISTINCT * FROM HeaderComponent WHERE ObjectID = {0}", ObjectID);
                SQLiteDataReader reader = cmd.ExecuteReader();
                try
                {
                   
                    string name = "None";
                    // The check is made on the column's runtime type, so a NULL column stays at
                    // its placeholder instead of failing the string cast.
                    if(reader["Name"].GetType() != typeof(DBNull))
                    {
                        name = (string)reader["Name"];
                    }

                    string description = "No description";
                    if(reader["Description"].GetType() != typeof(DBNull))
                    {
                        description = (string)reader["Description"];
                    }

                    string author = "No Author";
                    if(reader["Author"].GetType() != typeof(DBNull))
                    {
                        author = (string)reader["Author"];
                    }
                
                    string version = "No Version";
                    if(reader["Object_Version"].GetType() != typeof(DBNull))
                    {
                        version = (string)reader["Object_Version"];
                    }

                    // The header is built only after all four columns have been read. Any failure
                    // before this line means the method returns null.
                    header = new HomeObjectHeader(name, description, author, version);
                }
                catch (Exception ex)
                {
                    HomeObjectDBManager.Instance.LogMessage("Error in GetHeaderForObject: {0}", ex.Message);
                }
                finally
                {
                    reader.Close();
                    reader.Dispose();
                }
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in GetHeaderForObject: {0}", ex.Message);
            }
            finally
            {
                CloseConnection(conn);
                conn.Dispose();
            }
            return header;
        }

        /// <summary>
        /// Returns null when the object has no row or when the lookup throws; GetObjectUID does the
        /// work on this call's own connection.
        /// </summary>
        public string GetUIDForObject(int ObjectID)
        {
            SQLiteConnection conn = CreateConnection();
            conn.Open();
            string objectUID = null;
            try
            {
                objectUID = GetObjectUID(ObjectID, conn);
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in GetUIDForObject: {0}", ex.Message);
            }
            finally
            {
                CloseConnection(conn);
                conn.Dispose();
            }
            return objectUID;
        }

        /// <summary>
        /// Returns -1 when no Object row has this UID. Any exception, including one raised while
        /// constructing the Uuid from the string, is logged and also leaves -1.
        /// </summary>
        public int GetIDForObject(string ObjectUID)
        {
            SQLiteConnection conn = CreateConnection();
            HomeObjectDBManager.Instance.LogMessage(string.Format("GetIDForObject: Open Connection"));
            conn.Open();
            int objectID = -1;
            try
            {
                objectID = GetObjectID(new Uuid(ObjectUID), conn);
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in GetIDForObject: {0}", ex.Message);
            }
            finally
            {
                HomeObjectDBManager.Instance.LogMessage(string.Format("GetIDForObject: Close Connection"));
                CloseConnection(conn);
                conn.Dispose();
            }
            return objectID;
        }

        /// <summary>
        /// Finds a resource row by its name, path and type together, returning -1 when nothing
        /// matches or the read fails. This is stricter than the insert path, which matches on name
        /// and path only.
        /// </summary>
        public int GetResourceID(HomeObjectResource resource)
        {
            int ret = -1;
            SQLiteConnection conn = CreateConnection();
            conn.Open();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(conn);
                cmd.CommandText = "SELECT DISTINCT Resource.ID FROM Resource WHERE Resource.Name = ? AND Resource.Path = ? AND Resource.Type = ?";
                // The three positional '?' placeholders are bound by index, in the order Name,
                // Path, Type.
                for (int i = 0; i < 3; i++)
                {
                    cmd.Parameters.Add(new SQLiteParameter());
                }
                cmd.Parameters[0].Value = resource.Name;
                cmd.Parameters[1].Value = resource.Path;
                cmd.Parameters[2].Value = resource.Type;
                SQLiteDataReader reader = cmd.ExecuteReader();
                try
                {
                    if (reader.HasRows)
                    {
                        ret = Convert.ToInt32(reader["ID"]);
                    }
                }
                catch (Exception ex)
                {
                    HomeObjectDBManager.Instance.LogMessage("Error in GetIDForObject: {0}", ex.Message);
                }
                finally
                {
                    reader.Close();
                    reader.Dispose();
                }
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in GetResourceID: {0}", ex.Message);
            }
            finally
            {
                CloseConnection(conn);
                conn.Dispose();
            }
            return ret;
        }

        /// <summary>
        /// Joins ODC to Object by UID and uses only the first row returned. Unlike
        /// CreateOdcFromRecord, it also fills Description. It returns null when there is no row or
        /// the query fails.
        /// </summary>
        public HomeOdcData GetOdcDataForObject(int ObjectID)
        {
            HomeOdcData data = null;
            List<DbDataRecord> recordSet = new List<DbDataRecord>();
            SQLiteConnection conn = CreateConnection();
            conn.Open();   
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(conn);
                cmd.CommandText = "SELECT ODC.* FROM ODC INNER JOIN Object ON Object.UID = ODC.UID WHERE Object.ID = ?";
                cmd.Parameters.Add(new SQLiteParameter());
                cmd.Parameters[0].Value = ObjectID;
                // The records are collected while the connection is open. The HomeOdcData is built
                // from them after the finally block has closed the connection.
                recordSet = this.RunQuery(conn, cmd, null);                        
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in GetOdcDataForObject: {0}", ex.Message);
            }
            finally
            {
                CloseConnection(conn);
                conn.Dispose();
            }

            if (recordSet.Count > 0)
            {
                DbDataRecord record = recordSet[0];
                // The ID is unboxed straight to int, so the column must hold an integer value for
                // this cast to succeed.
                data = new HomeOdcData((int)record["ID"]);
                data.UID = record["UID"].ToString();
                data.Name = record["Name"].ToString();
                data.Language = record["Language"].ToString();
                data.Maker = record["Maker"].ToString();
                data.MakerImagePath = record["MakerImage"].ToString();
                data.SmallImagePath = record["SmallImage"].ToString();
                data.LargeImagePath = record["LargeImage"].ToString();
                data.Description = record["Description"].ToString();
             }
            return data;
        }

        #endregion

        #region Search

        /// <summary>
        /// Returns the distinct objects linked to at least one resource whose path matches.
        /// DISTINCT collapses an object that links several matching resources into one result.
        /// </summary>
        public List<HomeObject> FindObjectsByResourcePath(string searchString, HomeDBSearchOptions Options)
        {
            List<DbDataRecord> recordSet = new List<DbDataRecord>();
            StringBuilder queryText = new StringBuilder();
            queryText.Append("SELECT DISTINCT Object.* FROM  Object INNER JOIN Resource_2_Object ON Object.ID = Resource_2_Object.ObjectID ");
            queryText.Append("INNER JOIN Resource ON Resource.ID = Resource_2_Object.ResourceID ");

            SQLiteConnection conn = CreateConnection();
            conn.Open();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(conn);
                cmd.Parameters.Add(new SQLiteParameter());

                // Exact mode compares with '='. The other mode wraps the text for LIKE: for
                // example "chair" becomes "%chair%", which matches any path containing it,
                // case-insensitively for ASCII letters in SQLite's default LIKE.
                if (Options == HomeDBSearchOptions.HomeDBSearch_ExactMatch)
                {
                    queryText.Append("WHERE (Resource.Path = ?)");
                    cmd.Parameters[0].Value = searchString;
                }
                else
                {
                    queryText.Append("WHERE (Resource.Path LIKE ?)");
                    cmd.Parameters[0].Value = "%" + searchString + "%";
                }

                cmd.CommandText = queryText.ToString();
                recordSet = this.RunQuery(conn, cmd, null);
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in FindObjectsByResourcePath: {0}", ex.Message);
            }
            finally
            {
                CloseConnection(conn);
                conn.Dispose();
            }
            // On any error the record list is still empty, so callers get an empty list rather
            // than an exception.
            return this.CreateObjectListFromRecords(recordSet);
        }

        /// <summary>
        /// Matches the Name column of the Object table, which InsertAllObjectRecords and
        /// UpdateObject copy from the header's "name" data. Exact mode is case-sensitive, while
        /// LIKE mode matches any part of the name.
        /// </summary>
        public List<HomeObject> FindObjectsByName(string searchString, HomeDBSearchOptions Options)
        {
            List<DbDataRecord> recordSet = new List<DbDataRecord>();
            SQLiteConnection conn = CreateConnection();
            conn.Open();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(conn);
                cmd.Parameters.Add(new SQLiteParameter());

                if (Options == HomeDBSearchOptions.HomeDBSearch_ExactMatch)
                {
                    cmd.CommandText = "SELECT * FROM Object WHERE Name = ?";
                    cmd.Parameters[0].Value = searchString;
                }
                else
                {
                    cmd.CommandText = "SELECT * FROM Object WHERE Name LIKE ?";
                    cmd.Parameters[0].Value = "%" + searchString + "%";
                }
                recordSet = RunQuery(conn, cmd, null);
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in FindObjectsByName: {0}", ex.Message);
            }
            finally
            {
                CloseConnection(conn);
                conn.Dispose();
            }
            return CreateObjectListFromRecords(recordSet);
        }

        /// <summary>
        /// Filters on Metadata.Type, which holds the metadata item's name, as written by
        /// InsertAllMetadataRecords. The inner joins mean that objects without any metadata link
        /// never appear, even for "All types".
        /// </summary>
        public List<HomeObject> FindObjectsByCategory(string searchString)
        {
            List<DbDataRecord> recordSet = new List<DbDataRecord>();
            SQLiteConnection conn = CreateConnection();
            conn.Open();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(conn);
                cmd.Parameters.Add(new SQLiteParameter());

                StringBuilder builder = new StringBuilder();              
                builder.Append("SELECT DISTINCT Object.* FROM Object INNER JOIN Metadata_2_Object ON Object.ID = Metadata_2_Object.ObjectID ");
                builder.Append("INNER JOIN Metadata ON Metadata.ID = Metadata_2_Object.MetadataID ");

                // "All types" is a sentinel meaning no filter. The parameter added above is then
                // left unbound and is not referenced by the SQL.
                if(searchString != "All types")
                {                   
                    builder.AppendFormat("WHERE Metadata.Type = ?");
                    cmd.Parameters[0].Value = searchString;
                }
                
                cmd.CommandText = builder.ToString();
                recordSet = RunQuery(conn, cmd, null);
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in FindObjectsByCategory: {0}", ex.Message);

            }
            finally
            {
                CloseConnection(conn);
                conn.Dispose();
            }
            return CreateObjectListFromRecords(recordSet);
        }

        /// <summary>
        /// Filters on Metadata.Name, which holds the metadata item's value, and always uses a
        /// substring LIKE match; "All types" again drops the filter.
        /// </summary>
        public List<HomeObject> FindObjectsByCategoryValue(string searchString)
        {
            List<DbDataRecord> recordSet = new List<DbDataRecord>();
            SQLiteConnection conn = CreateConnection();
            conn.Open();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(conn);
                cmd.Parameters.Add(new SQLiteParameter());

                StringBuilder builder = new StringBuilder();              
                builder.Append("SELECT DISTINCT Object.* FROM Object INNER JOIN Metadata_2_Object ON Object.ID = Metadata_2_Object.ObjectID ");
                builder.Append("INNER JOIN Metadata ON Metadata.ID = Metadata_2_Object.MetadataID ");

                if(searchString != "All types")
                {                                       
                    builder.AppendFormat("WHERE Metadata.Name LIKE ?");
                    cmd.Parameters[0].Value = "%" + searchString + "%";
                }
                
                cmd.CommandText = builder.ToString();
                recordSet = RunQuery(conn, cmd, null);
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in FindObjectsByCategoryValue: {0}", ex.Message);

            }
            finally
            {
                CloseConnection(conn);
                conn.Dispose();
            }
            return CreateObjectListFromRecords(recordSet);
        }

        /// <summary>
        /// Reads the InInventory flag column, not the DefaultInventory table. true maps to 1
        /// through Convert.ToInt32 and returns the objects that are in the inventory; false maps to
        /// 0 and returns the ones that are not.
        /// </summary>
        public List<HomeObject> FindObjectsInInventory(bool Inclusive)
        {
            List<DbDataRecord> recordSet = new List<DbDataRecord>();
            int incl = Convert.ToInt32(Inclusive);
            recordSet = RunQuery(string.Format("SELECT Object.* FROM Object WHERE InInventory = {0}", incl), null);
            return CreateObjectListFromRecords(recordSet);
        }

        /// <summary>
        /// Same as FindObjectsInInventory, but for the InCatalogue flag. SetObjectInCatalogue and
        /// Rebuild keep that flag in step with the ObjectCatalogue table.
        /// </summary>
        public List<HomeObject> FindObjectsInCatalogue(bool Inclusive)
        {
            List<DbDataRecord> recordSet = new List<DbDataRecord>();
            int incl = Convert.ToInt32(Inclusive);
            recordSet = RunQuery(string.Format("SELECT Object.* FROM Object WHERE InCatalogue = {0}", incl), null);
            return CreateObjectListFromRecords(recordSet);
        }

        /// <summary>
        /// Returns each distinct metadata Type, that is each metadata item name in use, in whatever
        /// order SQLite returns them.
        /// </summary>
        public List<string> FindMetadataTypeList()
        {
            List<string> retList = new List<string>();
            List<DbDataRecord> recordSet = new List<DbDataRecord>();
            recordSet = RunQuery("SELECT DISTINCT Type FROM Metadata", null);
            foreach (DbDataRecord record in recordSet)
            {
                retList.Add((string)record["Type"]);
            }
            return retList;
        }

        /// <summary>
        /// Loads every Object row, opening a connection of its own through RunQuery; an error
        /// yields an empty list.
        /// </summary>
        public List<HomeObject> FindAllObjects()
        {
            List<HomeObject> retList = new List<HomeObject>();
            List<DbDataRecord> recordSet = new List<DbDataRecord>();
            recordSet = RunQuery("SELECT * FROM Object", null);

            foreach (DbDataRecord record in recordSet)
            {
                retList.Add(CreateObjectFromRecord(record));
            }
            return retList;
        }

        /// <summary>
        /// Returns the raw UUID strings from DefaultInventory, including any whose object has no
        /// Object row.
        /// </summary>
        public List<string> FindAllDefaultInventoryUIDS()
        {
            List<string> uids = new List<string>();
            string queryString = "SELECT * FROM DefaultInventory";

            List<DbDataRecord> records = RunQuery(queryString, null);
            foreach (DbDataRecord record in records)
            {
                uids.Add((string)record["UUID"]);
            }

            return uids;
        }

        /// <summary>
        /// Returns the raw UUID strings from ObjectCatalogue, including any whose object has no
        /// Object row.
        /// </summary>
        public List<string> FindAllObjectCatalogueUIDS()
        {
            List<string> uids = new List<string>();
            string queryString = "SELECT * FROM ObjectCatalogue";

            List<DbDataRecord> records = RunQuery(queryString, null);
            foreach (DbDataRecord record in records)
            {
                uids.Add((string)record["UUID"]);
            }
            return uids;
        }

        /// <summary>
        /// Takes the caller's connection so it can run inside the transaction that
        /// InsertAllMetadataRecords is part of. RunQuery leaves a passed-in connection open.
        /// </summary>
        public List<HomeMetadata> FindMetadataForObject(int ObjectID, SQLiteConnection conn)
        {
            List<HomeMetadata> retList = new List<HomeMetadata>();
            List<DbDataRecord> recordSet = new List<DbDataRecord>();

            StringBuilder builder = new StringBuilder();
            builder.Append("SELECT DISTINCT Metadata.* FROM Metadata INNER JOIN Metadata_2_Object ON Metadata.ID = Metadata_2_Object.MetadataID ");
            builder.AppendFormat("WHERE Metadata_2_Object.ObjectID = {0}", ObjectID);
            
            recordSet = RunQuery(builder.ToString(), null, conn);
            foreach (DbDataRecord record in recordSet)
            {
                // Name, Type and ID are cast directly, so these columns must be non-NULL for every
                // linked row.
                retList.Add(new HomeMetadata((int)record["ID"], (string)record["Name"], (string)record["Type"]));
            }
            return retList;
        }

        /// <summary>
        /// Uses the caller's connection for the same reason as FindMetadataForObject;
        /// InsertAllResourceRecords calls it mid-transaction to find link rows that need pruning.
        /// </summary>
        public List<HomeObjectResource> FindResourcesForObject(int ObjectID, SQLiteConnection conn)
        {
            List<HomeObjectResource> retList = new List<HomeObjectResource>();
            List<DbDataRecord> recordSet = new List<DbDataRecord>();

            StringBuilder builder = new StringBuilder();
            builder.Append("SELECT DISTINCT Resource.* FROM Resource INNER JOIN Resource_2_Object ON Resource.ID = Resource_2_Object.ResourceID ");
            builder.AppendFormat("WHERE Resource_2_Object.ObjectID = {0}", ObjectID);
            
            recordSet = RunQuery(builder.ToString(), null, conn);
            foreach (DbDataRecord record in recordSet)
            {
                retList.Add(new HomeObjectResource((int)record["ID"], (string)record["Name"], (string)record["Path"], (string)record["Type"]));
            }
            return retList;
        }

        /// <summary>
        /// Reads every ODC row. SQLite matches table names case-insensitively, so "Odc" reads the
        /// ODC table.
        /// </summary>
        public List<HomeOdcData> FindOdcsForObjects()
        {
            List<HomeOdcData> retList = new List<HomeOdcData>();

            StringBuilder commandBuilder = new StringBuilder();
            commandBuilder.AppendFormat("SELECT * FROM Odc;");           

            List<DbDataRecord> recordSet = RunQuery(commandBuilder.ToString(), null);
            string name;
            foreach (DbDataRecord record in recordSet)
            {
                // A Name that is not a string, such as a NULL read back as DBNull, is given a
                // visible placeholder instead of failing the cast.
                if (record["Name"] is string)
                {
                    name = (string)record["Name"];
                }
                else
                {
                    name = "*Odc Name Missing*";
                }

                int id = (int)record["ID"];
                // DBNull.ToString() returns an empty string, so a NULL UID or Language turns into
                // "" and fails the check below.
                string uid = record["UID"].ToString();
                string language = record["Language"].ToString();
                // A row is kept only when its UID, name and language are all non-empty. An
                // empty-string name is skipped, although a NULL name has already been replaced by
                // the placeholder.
                if (uid != "" && name != "" && language != "")
                {
                    HomeOdcData data = new HomeOdcData(id, uid, name, language);
                    data.SmallImagePath = record["SmallImage"].ToString();
                    data.LargeImagePath = record["LargeImage"].ToString();
                    data.MakerImagePath = record["MakerImage"].ToString();
                    data.Maker = record["Maker"].ToString();
                    retList.Add(data);
                }
            }
            return retList;
        }

        /// <summary>
        /// Matches ODC.Name, the localized name chosen when the row was written, either exactly or
        /// as a substring.
        /// </summary>
        public List<HomeOdcData> FindOdcsByName(string sz, HomeDBSearchOptions options)
        {
            List<DbDataRecord> recordSet = new List<DbDataRecord>();
            SQLiteConnection conn = CreateConnection();
            conn.Open();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(conn);
                cmd.Parameters.Add(new SQLiteParameter());

                if (options == HomeDBSearchOptions.HomeDBSearch_ExactMatch)
                {
                    cmd.CommandText = "SELECT * FROM odc WHERE Name = ?";
                    cmd.Parameters[0].Value = sz;
                }
                else
                {
                    cmd.CommandText = "SELECT * FROM odc WHERE Name LIKE ?";
                    cmd.Parameters[0].Value = "%" + sz + "%";
                }
                recordSet = RunQuery(conn, cmd, null);
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in GetIDForObject: {0}", ex.Message);
            }
            finally
            {
                CloseConnection(conn);
                conn.Dispose();
            }
            return CreateOdcListFromRecords(recordSet);
        }

        /// <summary>
        /// Returns the ODC rows of objects whose metadata Type equals the category. A null category
        /// drops the filter. Errors are logged and give an empty list.
        /// </summary>
        public List<HomeOdcData> FindOdcsByCategory(string category)
        {
            List<DbDataRecord> recordSet = new List<DbDataRecord>();
            SQLiteConnection conn = CreateConnection();
            conn.Open();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(conn);
                cmd.Parameters.Add(new SQLiteParameter());

                StringBuilder builder = new StringBuilder();
                builder.Append("SELECT DISTINCT Odc.* FROM Odc INNER JOIN Metadata_2_Object ON Object.ID = Metadata_2_Object.ObjectID ");
                builder.Append("INNER JOIN Object ON Object.UID = Odc.UID ");
                builder.Append("INNER JOIN Metadata ON Metadata.ID = Metadata_2_Object.MetadataID ");
                
                if(category != null)
                {
                    builder.AppendFormat("WHERE Metadata.Type = ?");                   
                    cmd.Parameters[0].Value = category;
                }

                cmd.CommandText = builder.ToString();
                recordSet = RunQuery(conn, cmd, null);
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in FindOdcsByCategory: {0}", ex.Message);
            }
            finally
            {
                CloseConnection(conn);
                conn.Dispose();
            }
            return CreateOdcListFromRecords(recordSet);
        }

        /// <summary>
        /// Returns the ODC rows of objects linked to resources whose path matches, exactly or as a
        /// substring, with the same logging behaviour as the object search.
        /// </summary>
        public List<HomeOdcData> FindOdcsByResourcePath(string sz, HomeDBSearchOptions Options)
        {
            List<DbDataRecord> recordSet = new List<DbDataRecord>();
            StringBuilder queryText = new StringBuilder();
            queryText.Append("SELECT DISTINCT Odc.* FROM  Odc INNER JOIN Resource_2_Object ON Object.ID = Resource_2_Object.ObjectID ");
            queryText.Append("INNER JOIN Object ON Object.UID = Odc.UID ");
            queryText.Append("INNER JOIN Resource ON Resource.ID = Resource_2_Object.ResourceID ");

            SQLiteConnection conn = CreateConnection();
            conn.Open();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(conn);
                cmd.Parameters.Add(new SQLiteParameter());

                if (Options == HomeDBSearchOptions.HomeDBSearch_ExactMatch)
                {
                    queryText.Append("WHERE (Resource.Path = ?)");
                    cmd.Parameters[0].Value = sz;
                }
                else
                {
                    queryText.Append("WHERE (Resource.Path LIKE ?)");
                    cmd.Parameters[0].Value = "%" + sz + "%";
                }

                cmd.CommandText = queryText.ToString();
                recordSet = this.RunQuery(conn, cmd, null);
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in FindOdcsByResourcePath: {0}", ex.Message);
            }
            finally
            {
                CloseConnection(conn);
                conn.Dispose();
            }
            return CreateOdcListFromRecords(recordSet);
        }

        /// <summary>
        /// Returns the objects linked to one resource ID, on a connection of its own. Unlike the
        /// path search, the query has no DISTINCT.
        /// </summary>
        public List<HomeObject> FindObjectsByResource(int ResourceID)
        {
            List<HomeObject> retList = new List<HomeObject>();
            List<DbDataRecord> recordSet = new List<DbDataRecord>();

            StringBuilder builder = new StringBuilder();
            builder.Append("SELECT Object.* FROM Object INNER JOIN Resource_2_Object ON Object.ID = Resource_2_Object.ObjectID ");
            builder.AppendFormat("WHERE Resource_2_Object.ResourceiD = {0}", ResourceID);
            
            recordSet = RunQuery(builder.ToString(), null);
            foreach (DbDataRecord record in recordSet)
            {
                retList.Add(CreateObjectFromRecord(record));
            }
            return retList;
        }

        /// <summary>
        /// Matches HeaderComponent.Author exactly. The rows are turned into objects after the
        /// connection has closed.
        /// </summary>
        public List<HomeObject> FindObjectsByAuthor(string Author)
        {
            List<HomeObject> retList = new List<HomeObject>();
            List<DbDataRecord> recordSet = new List<DbDataRecord>();
            
            SQLiteConnection conn = CreateConnection();
            conn.Open();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(conn);
                cmd.Parameters.Add(new SQLiteParameter());
                
                StringBuilder builder = new StringBuilder();
                builder.Append("SELECT Object.* FROM Object INNER JOIN HeaderComponent ON Object.ID = HeaderComponent.ObjectID ");
                builder.Append("WHERE HeaderComponent.Author = ?");
                
                cmd.CommandText = builder.ToString();
                cmd.Parameters[0].Value = Author;
                recordSet = this.RunQuery(conn, cmd, null);
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in FindObjectsByAuthor: ", ex.Message);
            }
            finally
            {
                CloseConnection(conn);
                conn.Dispose();
            }

            foreach (DbDataRecord record in recordSet)
            {
                retList.Add(CreateObjectFromRecord(record));
            }
            
            return retList;
        }

        /// <summary>
        /// Makes two lookups on two separate connections: UID to ID, then ID to header. An unknown
        /// UID gives ID -1, and no header row matches that ID.
        /// </summary>
        public HomeObjectHeader GetObjectHeaderByUuid(Uuid uuid)
        {
            int id = GetIDForObject(uuid.ToString());
            return GetHeaderForObject(id);
        }

        /// <summary>
        /// Returns one entry per Uuid, in input order. An entry is null wherever GetHeaderForObject
        /// could not read a header.
        /// </summary>
        public List<HomeObjectHeader> FindHeadersById(List<Uuid> ids)
        {
            List<HomeObjectHeader> list = new List<HomeObjectHeader>();
            foreach (Uuid uuid in ids)
            {
                list.Add(GetObjectHeaderByUuid(uuid));
            }
            return list;
        }

        #endregion

        #region Inventory & Catalogue Management

        /// <summary>
        /// Checks the DefaultInventory table itself, not the InInventory flag on the Object row.
        /// </summary>
        public bool ObjectInDefaultInventory(string objUUID)
        {
            bool Inventory = false;
            SQLiteConnection conn = CreateConnection();
            conn.Open();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(conn);              
                cmd.CommandText = "SELECT ID FROM DefaultInventory WHERE UUID = ?";
                cmd.Parameters.Add(new SQLiteParameter());
                cmd.Parameters[0].Value = objUUID;
                SQLiteDataReader reader = cmd.ExecuteReader();
                try
                {
                    if (reader.HasRows)
                    {
                        Inventory = true;
                    }
                }
                catch (Exception ex)
                {
                    HomeObjectDBManager.Instance.LogMessage("Error in ObjectInDefaultInventory: ", ex.Message);
                }
                finally
                {
                    reader.Close();
                    reader.Dispose();
                }
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in ObjectInDefaultInventory: ", ex.Message);
            }
            finally
            {
                CloseConnection(conn);
                conn.Dispose();
            }
            return Inventory;
        }

        /// <summary>
        /// Sets the InInventory flag on the Object row, then adds or removes the matching
        /// DefaultInventory row. The two statements run without a transaction, so if the second one
        /// fails, the flag change stays.
        /// </summary>
        public void SetObjectInDefaultInventory(string objUUID, bool In)
        {
            SQLiteConnection conn = CreateConnection();
            conn.Open();
            try
            {
                //Update object row with inInventory bit
                SQLiteCommand cmd = new SQLiteCommand(conn);
                // The 0 or 1 flag is formatted into the SQL. The UUID is bound as parameter 0 and
                // reused by every statement this command runs.
                int val = Convert.ToInt32(In);
                cmd.Parameters.Add(new SQLiteParameter());
                cmd.Parameters[0].Value = objUUID;

                cmd.CommandText = string.Format("UPDATE Object SET InInventory = {0} WHERE UID = ?", val);
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                // The new row's ID is MAX(ID)+1: for example, existing IDs 0 to 4 give 5. MAX over
                // an empty table returns NULL, so the first row gets 0.
                if (In)
                {
                    cmd.CommandText = "SELECT MAX(ID) FROM DefaultInventory";
                    object ret = cmd.ExecuteScalar();
                    int maxInvID = 0;
                    if (ret != System.DBNull.Value)
                    {
                        maxInvID = System.Convert.ToInt32(ret) + 1;
                    }
                    // The VALUES clause holds the formatted ID and the '?' placeholder, which
                    // still binds the UUID set as parameter 0.
                    cmd.CommandText = string.Format("INSERT INTO DefaultInventory VALUES({0},?)", maxInvID);
                }
                else
                {
                    // Removes every DefaultInventory row with this UUID, however many there are.
                    cmd.CommandText = "DELETE FROM DefaultInventory WHERE UUID = ?";
                }

                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    cmd.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Failures from either statement are logged here and not rethrown, so callers get
                // no signal that anything failed.
                HomeObjectDBManager.Instance.LogMessage("Error in SetObjectInDefaultInventory: ", ex.Message);
            }
            finally
            {
                CloseConnection(conn);
                conn.Dispose();
            }
        }

        /// <summary>
        /// Checks the ObjectCatalogue table itself, not the InCatalogue flag on the Object row.
        /// </summary>
        public bool ObjectInCatalogue(string objUUID)
        {
            bool Catalogue = false;
            SQLiteConnection conn = CreateConnection();
            conn.Open();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(conn);               
                cmd.CommandText = "SELECT ID FROM ObjectCatalogue WHERE UUID = ?";
                cmd.Parameters.Add(new SQLiteParameter());
                cmd.Parameters[0].Value = objUUID;
                SQLiteDataReader reader = cmd.ExecuteReader();
                try
                {
                    if (reader.HasRows)
                    {
                        Catalogue = true;
                    }
                }
                catch (Exception ex)
                {
                    HomeObjectDBManager.Instance.LogMessage("Error in ObjectInCatalogue: ", ex.Message);
                }
                finally
                {
                    reader.Close();
                    reader.Dispose();
                    cmd.Dispose();
                }
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in ObjectInCatalogue: ", ex.Message);
            }
            finally
            {
                CloseConnection(conn);
                conn.Dispose();
            }
            return Catalogue;
        }

        /// <summary>
        /// Mirrors SetObjectInDefaultInventory for the catalogue: it sets the InCatalogue flag,
        /// then inserts a catalogue row with ID MAX+1 (0 when the table is empty) or deletes the
        /// UUID's rows.
        /// </summary>
        public void SetObjectInCatalogue(string objUUID, bool In)
        {
            SQLiteConnection conn = CreateConnection();
            conn.Open();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(conn);
                int val = Convert.ToInt32(In);
                cmd.Parameters.Add(new SQLiteParameter());
                cmd.Parameters[0].Value = objUUID;

                //Update object row with inCatalogue bit
                cmd.CommandText = string.Format("UPDATE Object SET InCatalogue = {0} WHERE UID = ?", val);
                // A failure of this UPDATE is caught only by the outer catch, which logs it and
                // skips the catalogue insert or delete.
                cmd.ExecuteNonQuery();

                if (In)
                {
                    cmd.CommandText = "SELECT MAX(ID) FROM ObjectCatalogue";
                    object ret = cmd.ExecuteScalar();
                    int maxInvID = 0;
                    if (ret != System.DBNull.Value)
                    {
                        maxInvID = System.Convert.ToInt32(ret) + 1;
                    }
                    cmd.CommandText = string.Format("INSERT INTO ObjectCatalogue VALUES({0},?)", maxInvID);
                }
                else
                {
                    cmd.CommandText = "DELETE FROM ObjectCatalogue WHERE UUID = ?";
                }

                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    cmd.Dispose();
                }
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in SetObjectInCatalogue: ", ex.Message);
            }
            finally
            {
                CloseConnection(conn);
                conn.Dispose();
            }
        }

        #endregion

        #region Helpers
        /// <summary>
        /// Returns false unless the CREATE text of every table in the file equals one of the known
        /// statements. The check does not require every known table to be present, so a file with
        /// no tables, or with only some of them, passes.
        /// </summary>
        bool ValidateDatabaseFormat()
        {
            SQLiteConnection conn = CreateConnection();
            conn.Open();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(conn);
                // sqlite_master holds one row per table, and its sql column keeps the table's
                // CREATE statement text.
                cmd.CommandText = "select sql from sqlite_master where type='table';";
                cmd.CommandType = System.Data.CommandType.Text;
                SQLiteDataReader reader = cmd.ExecuteReader();
               
                // SQLite stores CREATE text with the IF NOT EXISTS clause removed, so the tables
                // made by CreateObjectDBTables compare equal to these strings. Spacing must match
                // exactly, including the double space in the Resource statement.
                string[] statements = new string[]
                {
                    "CREATE TABLE Object(ID int CONSTRAINT pkey PRIMARY KEY, UID text, Name text, InInventory int, InCatalogue int)",
                    "CREATE TABLE Resource(ID int  CONSTRAINT pkey PRIMARY KEY,Name text, Path text, Type text)",
                    "CREATE TABLE Resource_2_Object(ObjectID int,ResourceID int)",
                    "CREATE TABLE Metadata(ID int CONSTRAINT pkey PRIMARY KEY,Name text,Type text)",
                    "CREATE TABLE Metadata_2_Object(ObjectID int, MetadataID int)",
                    "CREATE TABLE HeaderComponent(ID int CONSTRAINT pkey PRIMARY KEY, Name text, Description text, Author text, Object_Version text, ObjectID int)",
                    "CREATE TABLE DefaultInventory(ID int CONSTRAINT pkey PRIMARY KEY, UUID text)",
                    "CREATE TABLE ObjectCatalogue(ID int CONSTRAINT pkey PRIMARY KEY, UUID text)",
                    "CREATE TABLE ODC(ID int CONSTRAINT pkey PRIMARY KEY,UID text,Name text,Description text,Maker text,MakerImage text,SmallImage text,LargeImage text,Language text)"
                };
               
                try
                {
                    foreach(DbDataRecord record in reader)
                    {
                        bool found = false;
                        foreach(string statement in statements)
                        {
                             // The comparison is an exact, case-sensitive string match. Any
                             // difference in spacing or column order counts as an unknown table.
                             if(record["sql"].ToString() == statement)
                             {
                                found = true;
                             }
                        }
                        if(!found)
                        {
                            HomeObjectDBManager.Instance.LogMessage("Error Validating Database Format: Missing statement {0}", record["sql"]);
                            // Returns on the first unknown table. The finally blocks still close
                            // the reader and the connection.
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    HomeObjectDBManager.Instance.LogMessage("Error Validating Database Format: {0}", ex.Message);
                    return false;
                }
                finally
                {
                    reader.Close();
                    reader.Dispose();
                    cmd.Dispose();
                }
            }
            catch (SystemException ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error Validating Database Format: {0}", ex.Message);
                return false;
            }
            finally
            {
                CloseConnection(conn);
                conn.Dispose();
            }
            // Reached only when every table row matched a known statement, or when there were no
            // tables at all.
            return true;
        }
        #endregion
        #region Query

        /// <summary>
        /// Shorthand for RunQuery with its own connection, which it opens and closes around the
        /// query.
        /// </summary>
        List<DbDataRecord> RunQuery(string SQLQueryText, IterateQueryResultDelegate OnIterateResult)
        {
            return RunQuery(SQLQueryText, OnIterateResult, null);
        }

        /// <summary>
        /// Runs raw SQL text. When connection is null it opens and closes its own connection;
        /// otherwise it uses the caller's connection and leaves it open. Errors are logged, not
        /// thrown, and whatever rows were collected are returned.
        /// </summary>
        List<DbDataRecord> RunQuery(string SQLQueryText, IterateQueryResultDelegate OnIterateResult, SQLiteConnection connection)
        {
            List<DbDataRecord> retList = new List<DbDataRecord>();
            SQLiteConnection conn = connection;
            if(conn == null)
            {
                conn = CreateConnection();
                conn.Open();
            }
            HomeObjectDBManager.Instance.LogMessage(string.Format("Run Query: Open Connection"));
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(conn);
                cmd.CommandText = SQLQueryText;
                SQLiteDataReader reader = cmd.ExecuteReader();
                int recordCount = 0;
                HomeObjectDBManager.Instance.LogMessage(string.Format("Run Query: Execute Reader"));
                try
                {
                    // Enumerating the reader yields one DbDataRecord per row. Each is added to the
                    // list after the optional callback has run.
                    foreach (DbDataRecord record in reader)
                    {
                        if (OnIterateResult != null)
                        {
                            OnIterateResult(record);
                        }
                        recordCount++;
                        retList.Add(record);
                    }
                }
                catch (Exception ex)
                {
                    // An error partway through the rows is logged, and the rows collected before
                    // it are still returned.
                    HomeObjectDBManager.Instance.LogMessage("Error in RunQuery: {0}", ex.Message);
                }
                finally
                {
                    HomeObjectDBManager.Instance.LogMessage(string.Format("Run Query: Close Reader"));
                    reader.Close();
                    reader.Dispose();
                    cmd.Dispose();
                }

                // The event fires after the reader is closed but before a connection owned by this
                // call is closed.
                if(OnSearchComplete != null)
                {
                    HomeObjectDBManager.Instance.LogMessage(string.Format("Run Query: OnSearchComplete "));
                    HomeObjectDBEventArgs ev = new HomeObjectDBEventArgs();
                    ev.RecordCount = recordCount;
                    OnSearchComplete(this, ev);
                }
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in RunQuery: {0}", ex.Message);
            }
            finally
            {
                // Only a connection this call opened is closed. A caller's connection, and any
                // transaction on it, stays usable.
                if(connection == null)
                {
                    HomeObjectDBManager.Instance.LogMessage(string.Format("Run Query: Close Connection"));
                    CloseConnection(conn);
                    conn.Dispose();
                }
            }
            return retList;
        }

        /// <summary>
        /// Runs a command the caller has already prepared on the caller's connection. ExecuteReader
        /// sits outside the try block, so its exceptions reach the caller's catch. Disposing the
        /// command and the connection is left to the caller.
        /// </summary>
        List<DbDataRecord> RunQuery(SQLiteConnection conn, SQLiteCommand cmd, IterateQueryResultDelegate OnIterateResult)
        {
            List<DbDataRecord> retList = new List<DbDataRecord>();
            SQLiteDataReader reader = cmd.ExecuteReader();
            int recordCount = 0;
            try
            {
                foreach (DbDataRecord record in reader)
                {
                    if (OnIterateResult != null)
                    {
                        OnIterateResult(record);
                    }
                    recordCount++;
                    retList.Add(record);
                }
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in RunQuery: {0}", ex.Message);
            }
            finally
            {
                reader.Close();
                reader.Dispose();
            }

            // Raised even when iteration failed partway, with the count of rows read before the
            // failure.
            if (OnSearchComplete != null)
            {
                HomeObjectDBEventArgs ev = new HomeObjectDBEventArgs();
                ev.RecordCount = recordCount;
                OnSearchComplete(this, ev);
            }
            return retList;
        }

        #endregion

        #region Creation

        /// <summary>
        /// Treats each subdirectory of build/objects as an object UID and asks ObjectManager for
        /// its definition.
        /// </summary>
        List<IObjectDef> GetAllObjectsOnDisk()
        {
            List<IObjectDef> objectDefs = new List<IObjectDef>();
            string objectRoot = System.IO.Path.Combine(m_LocalResourceRoot, "build/objects");
            string[] objectDirs = Directory.GetDirectories(objectRoot);
            foreach (string objDir in objectDirs)
            {
                // Strips the root and the separator that follows it: a root of length 20 and a
                // directory named root + "\" + "abc" leave "abc".
                string uid = objDir.Substring(objectRoot.Length + 1); //remove path
                try
                {
                    // Names that fail, for example when building the Uuid throws, are skipped
                    // silently by the empty catch. A null definition is skipped as well.
                    IObjectDef objectDef = Home.Object.ObjectManager.Instance.GetObject(new Uuid(uid));
                    if (objectDef != null)
                    {
                        objectDefs.Add(objectDef);
                    }
                }
                catch
                {
                }
            }
            return objectDefs;
        }

        /// <summary>
        /// Looks up an object's integer ID by UID on the caller's connection and returns -1 when
        /// there is no row or the read throws.
        /// </summary>
        int GetObjectID(Uuid objUID, SQLiteConnection conn)
        {
            int ID = -1;
            SQLiteCommand cmd = new SQLiteCommand(conn);
            // The UID is quoted as a text literal. It must match the text that
            // InsertAllObjectRecords stored, which also comes from Uuid.ToString().
            cmd.CommandText = string.Format("SELECT DISTINCT * FROM Object WHERE UID = '{0}'", objUID.ToString());
            SQLiteDataReader reader = cmd.ExecuteReader();
            HomeObjectDBManager.Instance.LogMessage("GetObjectID: " + cmd.CommandText);
            try
            {
                if (reader.HasRows)
                {
                    ID = (int)reader["ID"];
                }
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in GetObjectID: ", ex.Message);
            }
            finally
            {
                HomeObjectDBManager.Instance.LogMessage("GetObjectID: Close Reader");
                reader.Close();
                reader.Dispose();
            }
            return ID;
        }

        /// <summary>
        /// Looks up an object's UID by integer ID on the caller's connection and returns null when
        /// there is no row or the read fails.
        /// </summary>
        string GetObjectUID(int ObjectID, SQLiteConnection conn)
        {
            string uid = null;
            SQLiteCommand cmd = new SQLiteCommand(conn);           
            // The ID is quoted as text, but the ID column's integer affinity makes SQLite compare
            // '5' as the number 5.
            cmd.CommandText = string.Format("SELECT DISTINCT * FROM Object WHERE ID = '{0}'", ObjectID);
            SQLiteDataReader reader = cmd.ExecuteReader();
            try
            {
                if (reader.HasRows)
                {
                    uid = (string)reader["UID"];
                }
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in GetObjectUID: ", ex.Message);
            }
            finally
            {
                reader.Close();
                reader.Dispose();
            }
            return uid;
        }

        #endregion

        #region Updates
        /// <summary>
        /// Refreshes the rows of one object that is already indexed, using its current definition,
        /// all in one transaction. A UID the ObjectManager does not know changes nothing.
        /// </summary>
        internal void UpdateObjectRecords(Uuid objUID)
        {
            SQLiteConnection conn = CreateConnection();
            HomeObjectDBManager.Instance.LogMessage(string.Format("UpdateObjectRecords: Open Connection"));
            conn.Open();
            
            try
            {
                IObjectDef objDef = ObjectManager.Instance.GetObject(objUID);
                if (objDef != null)
                {
                    SQLiteTransaction trans = conn.BeginTransaction();
                    try
                    {
                        // The Object and header rows are rewritten in place, resources and
                        // metadata are appended and their stale links pruned, and the existing ODC
                        // row is updated. Any failure rolls all of it back.
                        UpdateObject(objDef, conn);
                        UpdateObjectHeader(objDef, conn);
                        UpdateObjectResources(objDef, conn);
                        UpdateObjectMetadata(objDef, conn);
                        UpdateObjectODC(objDef, conn);
                        HomeObjectDBManager.Instance.LogMessage(string.Format("UpdateObjectRecords: Commit"));
                        trans.Commit();
                    }
                    catch (Exception ex)
                    {
                        trans.Rollback();
                        HomeObjectDBManager.Instance.LogMessage("Error in UpdateObjectRecords: ", ex.Message);
                    }
                    finally
                    {
                        trans.Dispose();
                    }

                }
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in UpdateObjectRecords: ", ex.Message);
            }
            finally
            {
                HomeObjectDBManager.Instance.LogMessage(string.Format("UpdateObjectRecords: Close Connection"));
                CloseConnection(conn);
                conn.Dispose();
            }
        }

        /// <summary>
        /// Copies the header's "name" onto the Object row. A definition without a header component
        /// throws here, which rolls back the whole of UpdateObjectRecords.
        /// </summary>
        void UpdateObject(IObjectDef objDef, SQLiteConnection conn)
        {
            SQLiteCommand cmd = new SQLiteCommand(conn);
            ObjectComponent component = objDef.GetComponent("header");
            cmd.CommandText = string.Format("UPDATE Object SET name = ? WHERE UID= ?");
            cmd.Parameters.Add(new SQLiteParameter());
            cmd.Parameters.Add(new SQLiteParameter());
            cmd.Parameters[0].Value = component.GetData("name");
            cmd.Parameters[1].Value = objDef.Uuid;
            cmd.ExecuteNonQuery();
            cmd.Dispose();
        }

        /// <summary>
        /// Rewrites the header fields of the object's HeaderComponent row. If the object has no
        /// row, objectID is -1 and the UPDATE changes nothing.
        /// </summary>
        void UpdateObjectHeader(IObjectDef objDef, SQLiteConnection conn)
        {
            int objectID = GetObjectID(objDef.Uuid, conn);
            ObjectComponent component = objDef.GetComponent("header");
           
            SQLiteCommand cmd = new SQLiteCommand(conn);
            StringBuilder builder = new StringBuilder();
            builder.Append("UPDATE HeaderComponent SET Name = ?,Description = ?, Author = ?, Object_Version = ?");
            builder.AppendFormat(" WHERE ObjectID = {0}", objectID);

            for (int i = 0; i < 4; i++ )
            {
                cmd.Parameters.Add(new SQLiteParameter());
            }
            cmd.Parameters[0].Value = component.GetData("name");
            cmd.Parameters[1].Value = component.GetData("description");       
            cmd.Parameters[2].Value = component.GetData("author");            
            cmd.Parameters[3].Value = component.GetData("object_version");
            cmd.CommandText = builder.ToString();
            cmd.ExecuteNonQuery();
            cmd.Dispose();
        }

        /// <summary>
        /// Wraps the single definition in a list and reuses the bulk insert in Append mode, so any
        /// new resource rows get IDs after the current MAX.
        /// </summary>
        void UpdateObjectResources(IObjectDef objDef, SQLiteConnection conn)
        {
            List<IObjectDef> objects = new List<IObjectDef>();
            objects.Add(objDef);
            InsertAllResourceRecords(objects, conn, InsertMode.Append);
        }

        /// <summary>
        /// Wraps the single definition in a list and reuses the bulk insert in Append mode, so any
        /// new metadata rows get IDs after the current MAX.
        /// </summary>
        void UpdateObjectMetadata(IObjectDef objDef, SQLiteConnection conn)
        {
            List<IObjectDef> objects = new List<IObjectDef>();
            objects.Add(objDef);
            InsertAllMetadataRecords(objects, conn, InsertMode.Append);
        }

        /// <summary>
        /// Rewrites the object's existing ODC row with localized data. The UPDATE changes no rows
        /// when the object has none; it never inserts one.
        /// </summary>
        void UpdateObjectODC(IObjectDef objDef, SQLiteConnection conn)
        {
            // The current culture name, for example "en-US", is tried first when choosing which
            // language's ODC data to write.
            string culture = Config.Instance.CurrentCulture.Name;

            SQLiteCommand cmd = new SQLiteCommand(conn);
            StringBuilder builder = new StringBuilder();
            builder.Append("UPDATE ODC SET Name = ?,Description = ?,Maker = ?, MakerImage = ?, SmallImage = ?,LargeImage = ?, Language = ?");
            builder.AppendFormat(" WHERE UID = '{0}'", objDef.Uuid.ToString());

            for (int i = 0; i < 8; i++)
            {
                cmd.Parameters.Add(new SQLiteParameter());
            }
            
            Odc odc = ObjectManager.GetOdc(objDef.Uuid);
            if (odc != null)
            {
                // Falls back from the current culture, to the ODC's default language, to its first
                // data entry.
                OdcData data = odc.GetLanguageData(culture);
                
                if(data == null)
                {
                    data = odc.GetLanguageData(odc.DefaultLanguage);
                }
                
                if(data == null && odc.OdcData.Count > 0)
                {
                    data = odc.OdcData[0];
                }
                
                // When no language data is found at all, the row is left as it was.
                if(data != null)
                {
                    cmd.Parameters[0].Value = data.Name;
                    cmd.Parameters[1].Value = data.Description;
                    cmd.Parameters[2].Value = data.Maker;
                    cmd.Parameters[3].Value = data.MakerImage;
                    cmd.Parameters[4].Value = data.SmallImage;
                    cmd.Parameters[5].Value = data.LargeImage;
                    cmd.Parameters[6].Value = data.Language;
                    cmd.CommandText = builder.ToString();
                    cmd.ExecuteNonQuery();
                }
            }
            cmd.Dispose();
        }

        #endregion

        #region Delete
        /// <summary>
        /// Deletes every row tied to one UID across the ODC, link, header, inventory, catalogue and
        /// Object tables, in one transaction. Shared Resource and Metadata rows are left for the
        /// DeleteStale methods.
        /// </summary>
        internal void DeleteObjectRecords(string objUID)
        {
            SQLiteConnection conn = CreateConnection();
            conn.Open();

            try
            {
                SQLiteTransaction trans = conn.BeginTransaction();
                try
                {
                    //Get the object record ID using the UID (table key)
                    int objID = GetObjectID(new Uuid(objUID), conn);

                    //Delete the row in the ODC Table with this uid
                    SQLiteCommand cmd = new SQLiteCommand(conn);
                    // Parameter 0 holds the UID and is reused by the ODC, inventory, catalogue and
                    // Object deletes below.
                    cmd.Parameters.Add(new SQLiteParameter());
                    cmd.Parameters[0].Value = objUID;
                    cmd.CommandText = "DELETE FROM ODC WHERE UID = ?";
                    cmd.ExecuteNonQuery();

                    //Delete the rows in the Metadata_2_Object Table where ObjectID exists in the object table
                    cmd.CommandText = string.Format("DELETE FROM Metadata_2_Object WHERE ObjectID = '{0}'", objID);
                    // When the object has no row, objID is -1. The three ObjectID-keyed deletes
                    // then match nothing, while the UID-keyed deletes still run.
                    cmd.ExecuteNonQuery();

                    //Delete the rows in the Resource_2_Object Table where ObjectID exists in the object table
                    cmd.CommandText = string.Format("DELETE FROM Resource_2_Object WHERE ObjectID = '{0}'", objID);
                    cmd.ExecuteNonQuery();

                    //Delete the rows in the HeaderComponent Table where ObjectID exists in the object table
                    cmd.CommandText = string.Format("DELETE FROM HeaderComponent WHERE ObjectID = '{0}'", objID);
                    cmd.ExecuteNonQuery();

                    //Delete the rows in the DefaultInventory Table where UUID = objUID
                    cmd.CommandText = "DELETE FROM DefaultInventory WHERE UUID = ?";
                    cmd.ExecuteNonQuery();

                    //..and from the catalogue
                    cmd.CommandText = "DELETE FROM ObjectCatalogue WHERE UUID = ?";
                    cmd.ExecuteNonQuery();

                    //Delete the row in the Object Table with this uid
                    cmd.CommandText = "DELETE FROM OBJECT WHERE UID = ?";
                    cmd.ExecuteNonQuery();
                    // Any failure before this commit rolls back all seven deletes together.
                    trans.Commit();
                    cmd.Dispose();
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    HomeObjectDBManager.Instance.LogMessage("Error in DeleteObjectRecords: ", ex.Message);
                }
                finally
                {
                    trans.Dispose();
                }
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in DeleteObjectRecords: ", ex.Message);
            }
            finally
            {
                CloseConnection(conn);
                conn.Dispose();
            }
        }

        /// <summary>
        /// Public entry point for DeleteObjectRecords, with the same logging-only error handling.
        /// </summary>
        public void DeleteObject(string objUID)
        {
            DeleteObjectRecords(objUID);
        }

        #endregion

        #region Insert

        /// <summary>
        /// Public entry point that indexes a newly added object by its UID string.
        /// </summary>
        public void AddNewObject(string objUID)
        {
            InsertAndUpdateObjectRecords(objUID);
        }

        /// <summary>
        /// Inserts the Object, header, resource and metadata rows for one UID and commits them,
        /// then inserts its ODC row in a second transaction.
        /// </summary>
        internal void InsertAndUpdateObjectRecords(string objUID)
        {
            SQLiteConnection conn = CreateConnection();
            HomeObjectDBManager.Instance.LogMessage(string.Format("InsertAndUpdateObjectRecords: Open Connection"));
            conn.Open();
            
            try
            {
                SQLiteTransaction trans = conn.BeginTransaction();
                try
                {
                    if(ObjectManager.Instance == null)
                    {
                        // The manager is created here only if no instance exists. This path takes
                        // the schema folder from m_LocalResourceRoot/tools/schema, not from
                        // PathUtils as the constructor does.
                        ObjectManager.Create(System.IO.Path.Combine(m_LocalResourceRoot, "build/objects"), m_LocalResourceRoot, System.IO.Path.Combine(m_LocalResourceRoot, "tools/schema"));
                    }
                    IObjectDef objDef = ObjectManager.Instance.GetObject(new Uuid(objUID));
                    if (objDef != null)
                    {
                        List<IObjectDef> objects = new List<IObjectDef>();
                        objects.Add(objDef);
                        // The Object row goes in first, so that GetObjectID can find it when the
                        // resource and metadata rows are linked.
                        InsertAllObjectRecords(objects, conn);
                        InsertAllResourceRecords(objects, conn, InsertMode.Append);
                        InsertAllMetadataRecords(objects, conn, InsertMode.Append);
                        // This commit keeps the object, resource and metadata rows even if the ODC
                        // insert in the next transaction fails.
                        trans.Commit();
                        trans.Dispose();

                        trans = conn.BeginTransaction();

                        InsertAllODCRecords(objects, conn);
                    }
                    // Commits the ODC transaction, or, when the definition was null, the original
                    // transaction with nothing in it.
                    trans.Commit();
                    
                }
                catch (Exception ex)
                {
                    // Only the current transaction rolls back, so a failed ODC insert leaves the
                    // rows committed earlier in place.
                    trans.Rollback();
                    HomeObjectDBManager.Instance.LogMessage("Error in InsertAndUpdateObjectRecords: ", ex.Message);
                }
                finally
                {
                    trans.Dispose();
                }
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in InsertAndUpdateObjectRecords: ", ex.Message);
            }
            finally
            {
                HomeObjectDBManager.Instance.LogMessage(string.Format("InsertAndUpdateObjectRecords: Close Connection"));
                CloseConnection(conn);
                conn.Dispose();
            }
        }

        /// <summary>
        /// Finds resources that have no link rows and deletes those Resource rows. The whole scan
        /// runs in one transaction.
        /// </summary>
        internal void DeleteStaleResourceRecords()
        {
            SQLiteConnection conn = CreateConnection();
            conn.Open();
            try
            {
                SQLiteTransaction trans = conn.BeginTransaction();
                try
                {
                    // The LEFT JOIN keeps every Resource row, and IS NULL selects those with no
                    // Resource_2_Object row, for example a resource whose only link was pruned or
                    // deleted.
                    string query = "SELECT DISTINCT Resource.ID FROM Resource LEFT JOIN Resource_2_Object ON " +
                        "Resource_2_Object.ResourceID = Resource.ID WHERE Resource_2_Object.ResourceID IS NULL";
                    
                    SQLiteCommand cmd = new SQLiteCommand(conn);
                    cmd.CommandText = query;
                    SQLiteDataReader reader = cmd.ExecuteReader();
                    try
                    {
                        // Each stale ID is deleted by a separate command while the reader is still
                        // open on the same connection.
                        if (reader.HasRows)
                        {
                            foreach (DbDataRecord record in reader)
                            {
                                SQLiteCommand deleteCmd = new SQLiteCommand(conn);
                                deleteCmd.CommandText = string.Format("DELETE FROM Resource WHERE ID = {0}", (int)record["ID"]);
                                deleteCmd.ExecuteNonQuery();
                                deleteCmd.Dispose();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        HomeObjectDBManager.Instance.LogMessage("Error in DeleteStaleResourceRecords: ", ex.Message);
                    }
                    finally
                    {
                        reader.Close();
                        reader.Dispose();
                        cmd.Dispose();
                    }
                    // The commit runs even when the scan logged an error, so deletes made before
                    // that error are kept.
                    trans.Commit();
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    HomeObjectDBManager.Instance.LogMessage("Error in DeleteStaleResourceRecords: ", ex.Message);
                }
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in DeleteStaleResourceRecords: ", ex.Message);
            }
            finally
            {
                CloseConnection(conn);
                conn.Dispose();
            }
        }

        /// <summary>
        /// Does the same for metadata, deleting the Metadata rows that have no link rows, inside
        /// one transaction.
        /// </summary>
        internal void DeleteStaleMetadataRecords()
        {
            SQLiteConnection conn = CreateConnection();
            conn.Open();
            try
            {
                SQLiteTransaction trans = conn.BeginTransaction();
                try
                {
                    // The same LEFT JOIN test selects Metadata rows that no Metadata_2_Object row
                    // references.
                    string query = "SELECT DISTINCT Metadata.ID FROM Metadata LEFT JOIN Metadata_2_Object ON " +
                        "Metadata_2_Object.MetadataID = Metadata.ID WHERE Metadata_2_Object.MetadataID IS NULL";

                    SQLiteCommand cmd = new SQLiteCommand(conn);
                    cmd.CommandText = query;
                    SQLiteDataReader reader = cmd.ExecuteReader();
                    try
                    {
                        if (reader.HasRows)
                        {
                            foreach (DbDataRecord record in reader)
                            {
                                SQLiteCommand deleteCmd = new SQLiteCommand(conn);
                                deleteCmd.CommandText = string.Format("DELETE FROM Metadata WHERE ID = {0}", (int)record["ID"]);
                                deleteCmd.ExecuteNonQuery();
                                deleteCmd.Dispose();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        HomeObjectDBManager.Instance.LogMessage("Error in DeleteStaleMetadataRecords: ", ex.Message);
                    }
                    finally
                    {
                        reader.Close();
                        reader.Dispose();
                        cmd.Dispose();
                    }
                    // The commit runs even when the scan logged an error, keeping any deletes
                    // already made.
                    trans.Commit();
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    HomeObjectDBManager.Instance.LogMessage("Error in DeleteStaleMetadataRecords: ", ex.Message);

                }
                finally
                {
                    trans.Dispose();
                }
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in DeleteStaleMetadataRecords: ", ex.Message);
            }
            finally
            {
                CloseConnection(conn);
                conn.Dispose();
            }
        }

        /// <summary>
        /// Inserts one Object row per definition, plus a HeaderComponent row when the definition
        /// has a header. It runs on the caller's connection and transaction.
        /// </summary>
        void InsertAllObjectRecords(List<IObjectDef> objectDefList, SQLiteConnection conn)
        {
            SQLiteCommand cmd = new SQLiteCommand(conn);
            int objID = 0;
            int headerID = 0;

            // IDs continue from MAX(ID)+1. For example, with a current MAX of 9, the first new
            // object gets ID 10; with an empty table, IDs start at 0.
            cmd.CommandText = "SELECT MAX(ID) FROM Object";
            object ret = cmd.ExecuteScalar();
            if (ret != System.DBNull.Value)
            {
                objID = System.Convert.ToInt32(ret) + 1;
            }

            cmd = new SQLiteCommand(conn);
            cmd.CommandText = "SELECT MAX(ID) FROM HeaderComponent";
            ret = cmd.ExecuteScalar();
            if (ret != System.DBNull.Value)
            {
                headerID = System.Convert.ToInt32(ret) + 1;
            }

            SQLiteCommand objectCMD = new SQLiteCommand(conn);
            objectCMD.CommandText = "INSERT INTO Object VALUES(?,?,?,?,?)";
            objectCMD.Parameters.Add(new SQLiteParameter());
            objectCMD.Parameters.Add(new SQLiteParameter());
            objectCMD.Parameters.Add(new SQLiteParameter());
            objectCMD.Parameters.Add(new SQLiteParameter());
            objectCMD.Parameters.Add(new SQLiteParameter());

            SQLiteCommand headerCMD = new SQLiteCommand(conn);
            headerCMD.CommandText = "INSERT INTO HeaderComponent VALUES(?,?,?,?,?,?)";
            for (int i = 0; i < 6; i++)
            {
                headerCMD.Parameters.Add(new SQLiteParameter());
            }

            SQLiteParameterCollection pramsObj = objectCMD.Parameters;
            foreach (IObjectDef objectDef in objectDefList)
            {

                pramsObj[0].Value = objID;
                pramsObj[1].Value = objectDef.Uuid.ToString();
                // The defaults are the name "None" and both flags 0; a header, when present,
                // replaces the name.
                pramsObj[2].Value = "None";
                pramsObj[3].Value = 0;
                pramsObj[4].Value = 0;
               
                ObjectComponent comp = objectDef.GetComponent("header");
                if (comp != null)
                {
                    pramsObj[2].Value = comp.GetData("name");

                    // The header ID is post-incremented, and the header's ObjectID is the object
                    // ID being inserted in this iteration.
                    headerCMD.Parameters[0].Value = headerID++;
                    headerCMD.Parameters[1].Value = comp.GetData("name");
                    headerCMD.Parameters[2].Value = comp.GetData("description");
                    headerCMD.Parameters[3].Value = comp.GetData("author");
                    headerCMD.Parameters[4].Value = comp.GetData("object_version");
                    headerCMD.Parameters[5].Value = objID;
                    headerCMD.ExecuteNonQuery();
                }
               
                // The parameter already holds the boxed value, so incrementing objID here does not
                // change the ID bound for this row's insert.
                objID++;
                objectCMD.ExecuteNonQuery();
            }
            cmd.Dispose();
            objectCMD.Dispose();
            headerCMD.Dispose();
        }

        /// <summary>
        /// Sets InInventory to 1 for each object whose UID appears in DefaultInventory. It never
        /// resets a flag to 0.
        /// </summary>
        void UpdateObjectRecordsWithInventory(SQLiteConnection conn)
        {
            SQLiteCommand cmd = new SQLiteCommand(conn);
            cmd.CommandText = "UPDATE Object SET InInventory=? WHERE ID = ?";

            cmd.Parameters.Add(new SQLiteParameter());
            cmd.Parameters.Add(new SQLiteParameter());

            string SQLQuery = "SELECT Object.ID FROM DefaultInventory INNER JOIN Object ON DefaultInventory.UUID = Object.UID";
            // This query goes through RunQuery on a new connection, so it sees only what has been
            // committed, not the caller's open transaction.
            List<DbDataRecord> recordSet = RunQuery(SQLQuery, null);

            foreach (DbDataRecord record in recordSet)
            {
                cmd.Parameters[0].Value = 1;
                cmd.Parameters[1].Value = (int)record["ID"];
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            cmd.Dispose();
        }

        /// <summary>
        /// Sets InCatalogue to 1 for each object whose UID appears in ObjectCatalogue, using the
        /// same committed-data read as the inventory update.
        /// </summary>
        void UpdateObjectRecordsWithCatalogue(SQLiteConnection conn)
        {
            SQLiteCommand cmd = new SQLiteCommand(conn);
            cmd.CommandText = "UPDATE Object SET InCatalogue =? WHERE ID = ?";
            cmd.Parameters.Add(new SQLiteParameter());
            cmd.Parameters.Add(new SQLiteParameter());

            string SQLQuery = "SELECT Object.ID FROM ObjectCatalogue INNER JOIN Object ON ObjectCatalogue.UUID = Object.UID";
            List<DbDataRecord> recordSet = RunQuery(SQLQuery, null);

            foreach (DbDataRecord record in recordSet)
            {
                cmd.Parameters[0].Value = 1;
                cmd.Parameters[1].Value = (int)record["ID"];
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            cmd.Dispose();
        }

        /// <summary>
        /// Inserts one ODC row per definition that has ODC data, choosing the language by the same
        /// fallback chain as UpdateObjectODC.
        /// </summary>
        void InsertAllODCRecords(List<IObjectDef> objDefs, SQLiteConnection conn)
        {
            string culture = Config.Instance.CurrentCulture.Name;

            SQLiteCommand cmd = new SQLiteCommand(conn);
            cmd.CommandText = "INSERT INTO ODC VALUES(?,?,?,?,?,?,?,?,?)";
            // The loop runs for i = 0 to 8 inclusive, adding nine parameters for the nine
            // placeholders in the INSERT.
            for (int i = 0; i <= 8; i++)
            {
                cmd.Parameters.Add(new SQLiteParameter());
            }

            cmd.Parameters.Add(new SQLiteParameter());
            cmd.Parameters.Add(new SQLiteParameter());
            SQLiteCommand maxIDCmd = new SQLiteCommand(conn);
            // Numbering starts at MAX(ID)+1, or at 0 when the table is empty, and each inserted
            // row takes the next number.
            int currentID = 0;
            maxIDCmd.CommandText = "SELECT MAX(ID) FROM ODC";
            object ret = maxIDCmd.ExecuteScalar();
            if (ret != System.DBNull.Value)
            {
                currentID = System.Convert.ToInt32(ret) + 1;
            }

            foreach (IObjectDef objDef in objDefs)
            {
                Uuid uid = objDef.Uuid;
                Odc odc = objDef.Odc;
                if (odc != null)
                {
                    OdcData data = odc.GetLanguageData(culture);
                    
                    if(data == null)
                    {
                        data = odc.GetLanguageData(odc.DefaultLanguage);
                    }
                    
                    if(data == null && odc.OdcData.Count > 0)
                    {
                        data = odc.OdcData[0];
                    }
                    
                    // A definition with an ODC but no usable data gets no row, so the ODC joins
                    // and searches never return it.
                    if(data != null)
                    {
                        cmd.Parameters[0].Value = currentID++;
                        cmd.Parameters[1].Value = uid.ToString();
                        cmd.Parameters[2].Value = data.Name;
                        cmd.Parameters[3].Value = data.Description;
                        cmd.Parameters[4].Value = data.Maker;
                        cmd.Parameters[5].Value = data.MakerImage;
                        cmd.Parameters[6].Value = data.SmallImage;
                        cmd.Parameters[7].Value = data.LargeImage;
                        cmd.Parameters[8].Value = data.Language;
                        cmd.ExecuteNonQuery();
                    }
                   
                }
            }
            cmd.Dispose();
        }
        /// <summary>
        /// Overwrite numbers new rows from 0 and is meant for freshly emptied tables. Append
        /// continues from the table's current MAX(ID)+1.
        /// </summary>
        enum InsertMode
        {
            Append,
            Overwrite
        }

        /// <summary>
        /// Adds the Resource rows and link rows for each object's local resources, reusing an
        /// existing resource with the same name and path. It then removes this object's links to
        /// resources it no longer lists.
        /// </summary>
        void InsertAllResourceRecords(List<IObjectDef> objectDefList, SQLiteConnection conn, InsertMode insertMode)
        {
            SQLiteCommand cmd = new SQLiteCommand(conn);
            SQLiteParameter p0 = new SQLiteParameter();
            SQLiteParameter p1 = new SQLiteParameter();
            SQLiteParameter p2 = new SQLiteParameter();
            SQLiteParameter p3 = new SQLiteParameter();
            cmd.CommandText = "INSERT INTO Resource VALUES(?,?,?,?)";
            cmd.Parameters.Add(p0);
            cmd.Parameters.Add(p1);
            cmd.Parameters.Add(p2);
            cmd.Parameters.Add(p3);
            int resID = 0;
            int newResID = 0;

            // In Overwrite mode newResID stays 0, which is correct only because Rebuild emptied
            // the Resource table first.
            if (insertMode == InsertMode.Append)
            {
                SQLiteCommand maxIDCmd = new SQLiteCommand(conn);
                maxIDCmd.CommandText = "SELECT MAX(ID) FROM Resource";
                object ret = maxIDCmd.ExecuteScalar();
                if (ret.GetType() != typeof(DBNull))
                {
                    newResID = System.Convert.ToInt32(ret) + 1;
                }
                else
                {
                    newResID = 0;
                }
            }
        
            SQLiteCommand objectResourceCmd = new SQLiteCommand(conn);
            objectResourceCmd.Parameters.Add(new SQLiteParameter());
            objectResourceCmd.Parameters.Add(new SQLiteParameter());
            
            SQLiteCommand r2oInsertCmd = new SQLiteCommand(conn);
            r2oInsertCmd.Parameters.Add(new SQLiteParameter());
            r2oInsertCmd.Parameters.Add(new SQLiteParameter());
            r2oInsertCmd.CommandText = "INSERT INTO Resource_2_Object VALUES(?,?)";
                               
            foreach (IObjectDef objDef in objectDefList)
            {
                // An object with no Object row gets ID -1. Its resources are still added or
                // matched, but it gets no link rows.
                int objectID = GetObjectID(objDef.Uuid, conn);
                List<int> resourceIDs = new List<int>();
                foreach (ObjectLocalResource res in objDef.LocalResources)
                {
                    // The match uses name and path only, so an existing row is reused even when
                    // its Type differs. One Resource row can therefore be shared by several
                    // objects.
                    objectResourceCmd.CommandText = "SELECT * FROM Resource WHERE Name = ? AND Path = ?";
                    objectResourceCmd.Parameters[0].Value = res.Name;
                    objectResourceCmd.Parameters[1].Value = res.File;
                    SQLiteDataReader reader = objectResourceCmd.ExecuteReader();
                    try
                    {
                        if (!reader.HasRows)
                        {
                            resID = newResID;
                            p0.Value = resID;
                            p1.Value = res.Name;
                            // The parameters map to the table's columns as p1 Name, p2 Path (the
                            // resource's File) and p3 Type.
                            p3.Value = res.Type;
                            p2.Value = res.File;
                            cmd.ExecuteNonQuery();
                            newResID++;
                        }
                        else
                        {
                            resID = (int)reader["ID"];
                        }
                    }
                    catch (SystemException mex)
                    {
                        HomeObjectDBManager.Instance.LogMessage("Error in InsertAllResourceRecords: ", mex.Message);
                    }
                    finally
                    {
                        reader.Close();
                    }

                    // Collects the resource IDs this object currently uses; the pruning step at
                    // the end of the object's loop relies on this list.
                    if (!resourceIDs.Contains(resID))
                    {
                        resourceIDs.Add(resID);
                    }

                    // A link row is inserted only when the pair is not already present, so running
                    // an update again adds no duplicate links.
                    if (objectID >= 0)
                    {
                        objectResourceCmd.CommandText = string.Format("SELECT * FROM Resource_2_Object WHERE ObjectID = \"{0}\" AND ResourceID ='{1}'", objectID, resID);
                        reader = objectResourceCmd.ExecuteReader();
                        try
                        {
                            if (!reader.HasRows)
                            {
                                r2oInsertCmd.Parameters[0].Value = objectID;
                                r2oInsertCmd.Parameters[1].Value = resID;
                                r2oInsertCmd.ExecuteNonQuery();
                            }
                        }
                        catch (SystemException mex)
                        {
                            HomeObjectDBManager.Instance.LogMessage("Error in InsertAllResourceRecords: ", mex.Message);
                        }
                        finally
                        {
                            reader.Close();
                        }
                    }
                }

                // Any link whose resource ID is not in the current list is removed. For example,
                // old links to 3 and 5 plus current resources 5 and 7 give a new link to 7 and a
                // deleted link to 3, while Resource row 3 stays until DeleteStaleResourceRecords
                // runs.
                List<HomeObjectResource> resources = FindResourcesForObject(objectID, conn);
                SQLiteCommand deleteCmd = new SQLiteCommand(conn);    
                foreach (HomeObjectResource resource in resources)
                {
                    // The delete is keyed on ObjectID and ResourceID, so it removes only the link
                    // rows of the object being processed.
                    if (!resourceIDs.Contains(resource.ID))
                    {
                        deleteCmd.CommandText = "DELETE FROM Resource_2_Object WHERE ObjectID = ? AND ResourceID = ?";
                        deleteCmd.Parameters.Clear();
                        deleteCmd.Parameters.AddWithValue(null, objectID);
                        deleteCmd.Parameters.AddWithValue(null, resource.ID);
                        deleteCmd.ExecuteNonQuery();
                    }
                }
            }
        }


        /// <summary>
        /// Adds each metadata item as a Metadata row, reusing any existing row with the same value
        /// and name, and links it to the object. It then prunes the object's links to items that
        /// are gone, the same way the resource insert does.
        /// </summary>
        void InsertAllMetadataRecords(List<IObjectDef> objectDefList, SQLiteConnection conn, InsertMode insertMode)
        {
            SQLiteCommand cmd = new SQLiteCommand(conn);
            SQLiteCommand metadataCmd = new SQLiteCommand(conn);
            SQLiteCommand metadataToObjectCmd = new SQLiteCommand(conn);
            
            cmd.CommandText = "INSERT INTO MetaData VALUES(?,?,?)";
            cmd.Parameters.Add(new SQLiteParameter());
            cmd.Parameters.Add(new SQLiteParameter());
            cmd.Parameters.Add(new SQLiteParameter());

            metadataToObjectCmd.Parameters.Add(new SQLiteParameter());
            metadataToObjectCmd.Parameters.Add(new SQLiteParameter());
            metadataToObjectCmd.CommandText = "INSERT INTO MetaData_2_Object VALUES(?,?)";

            metadataCmd.Parameters.Add(new SQLiteParameter());
            metadataCmd.Parameters.Add(new SQLiteParameter());

            int metaID = 0;
            int newMetaID = 0;
            if (insertMode == InsertMode.Append)
            {
                SQLiteCommand maxIDCmd = new SQLiteCommand(conn);
                maxIDCmd.CommandText = "SELECT MAX(ID) FROM Metadata";
                object ret = maxIDCmd.ExecuteScalar();
                if (ret.GetType() != typeof(DBNull))
                {
                    newMetaID = System.Convert.ToInt32(ret) + 1;
                }
                else
                {
                    newMetaID = 0;
                }
            }

            foreach (IObjectDef objDef in objectDefList)
            {
                int objectID = GetObjectID(objDef.Uuid, conn);
                List<int> metadataIDs = new List<int>();

                foreach (ObjectMetadataItem item in objDef.Metadata.All)
                {
                    // Double quotes become two single quotes: 12" shelf is stored as 12'' shelf.
                    // The replaced text is written back to item.Value on the definition itself.
                    if (item.Value.Contains("\""))
                    {
                        item.Value = item.Value.Replace("\"", "''");
                    }
                    metadataCmd.CommandText = "SELECT * FROM Metadata WHERE Name = ? AND Type = ?";
                    // Metadata.Name receives the item's value and Metadata.Type receives the
                    // item's name. The category searches rely on this layout.
                    metadataCmd.Parameters[0].Value = item.Value;
                    metadataCmd.Parameters[1].Value = item.Name;
                    SQLiteDataReader reader = metadataCmd.ExecuteReader();
                    try
                    {
                        if (!reader.HasRows)
                        {
                            metaID = newMetaID;
                            cmd.Parameters[0].Value = metaID;
                            cmd.Parameters[1].Value = item.Value;
                            cmd.Parameters[2].Value = item.Name;
                            cmd.ExecuteNonQuery();
                            newMetaID++;
                        }
                        else
                        {
                            metaID = (int)reader["ID"];
                        }
                    }
                    catch (Exception ex)
                    {
                        HomeObjectDBManager.Instance.LogMessage("Error in InsertAllMetadataRecords: ", ex.Message);
                    }
                    finally
                    {
                        reader.Close();
                    }

                    if (!metadataIDs.Contains(metaID))
                    {
                        metadataIDs.Add(metaID);
                    }
                     
                    // A link row is added only when the pair is missing. Unlike the resource path,
                    // there is no objectID >= 0 check, so a missing object is linked under ID -1.
                    metadataCmd.CommandText = string.Format("SELECT * FROM Metadata_2_Object WHERE ObjectID = \"{0}\" AND MetadataID ='{1}'", objectID, metaID);
                    reader = metadataCmd.ExecuteReader();
                    try
                    {
                        if (!reader.HasRows)
                        {
                            metadataToObjectCmd.Parameters[0].Value = objectID;
                            metadataToObjectCmd.Parameters[1].Value = metaID;
                            metadataToObjectCmd.ExecuteNonQuery();
                        }
                    }
                    catch (SystemException mex)
                    {
                        HomeObjectDBManager.Instance.LogMessage("Error in InsertAllMetadataRecords: ", mex.Message);
                    }
                    finally
                    {
                        reader.Close();
                    }
                }

                // Removes this object's links to metadata rows not in its current list; the
                // unlinked Metadata rows remain for DeleteStaleMetadataRecords.
                List<HomeMetadata> metadata = FindMetadataForObject(objectID, conn);
                SQLiteCommand deleteCmd = new SQLiteCommand(conn);
                foreach(HomeMetadata meta in metadata)
                {
                    // The delete is keyed on ObjectID and MetadataID, so it removes only the link
                    // rows of the object being processed.
                    if(!metadataIDs.Contains(meta.ID))
                    {
                        deleteCmd.CommandText = "DELETE FROM Metadata_2_Object WHERE ObjectID = ? AND MetadataID = ?";
                        deleteCmd.Parameters.Clear();
                        deleteCmd.Parameters.AddWithValue(null, objectID);
                        deleteCmd.Parameters.AddWithValue(null, meta.ID);
                        deleteCmd.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Loads the local default inventory and writes one row per item, with IDs from 0. This
        /// relies on the table having been emptied, and an item listed twice gives two rows.
        /// </summary>
        void InsertAllDefaultInventoryRecords(SQLiteConnection conn)
        {
            SQLiteCommand cmd = new SQLiteCommand(conn);
            cmd.CommandText = "INSERT INTO DefaultInventory VALUES(?,?)";
            cmd.Parameters.Add(new SQLiteParameter());
            cmd.Parameters.Add(new SQLiteParameter());

            Inventory.Inventory invtory = Inventory.Inventory.CreateFromLocalType(m_LocalResourceRoot, LocalInventoryType.DEFAULT);
            int idCount = 0;
            foreach(Inventory.InventoryItem item in invtory.Items)
            {
                cmd.Parameters[0].Value = idCount++;
                cmd.Parameters[1].Value = item.UUID;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Loads the local object catalogue and writes one row per entry, with IDs from 0, relying
        /// on the emptied table.
        /// </summary>
        void InsertAllCatalogueRecords(SQLiteConnection conn)
        {
            SQLiteCommand cmd = new SQLiteCommand(conn);
            cmd.CommandText = "INSERT INTO ObjectCatalogue VALUES(?,?)";
            cmd.Parameters.Add(new SQLiteParameter());
            cmd.Parameters.Add(new SQLiteParameter());

            ObjectCatalogue catalogue = ObjectCatalogue.CreateFromLocalType(m_LocalResourceRoot);
            int idCount = 0;
            foreach (Uuid uid in catalogue.Entries)
            {
                cmd.Parameters[0].Value = idCount++;
                cmd.Parameters[1].Value = uid.ToString();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Clears all nine tables in its own transaction and commits before Rebuild starts its
        /// inserts. A failure rolls back the whole clear and is only logged, and Rebuild then
        /// carries on with inserts numbered from 0.
        /// </summary>
        void DeleteAllRecords(SQLiteConnection conn)
        {
            SQLiteTransaction trans = conn.BeginTransaction();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(conn);
                cmd.CommandText = "DELETE  FROM Object";
                cmd.ExecuteNonQuery();

                cmd.CommandText = "DELETE FROM Resource";
                cmd.ExecuteNonQuery();

                cmd.CommandText = "DELETE FROM Metadata";
                cmd.ExecuteNonQuery();

                cmd.CommandText = "DELETE FROM Resource_2_Object";
                cmd.ExecuteNonQuery();

                cmd.CommandText = "DELETE FROM Metadata_2_Object";
                cmd.ExecuteNonQuery();

                cmd.CommandText = "DELETE FROM HeaderComponent";
                cmd.ExecuteNonQuery();

                cmd.CommandText = "DELETE FROM DefaultInventory";
                cmd.ExecuteNonQuery();

                cmd.CommandText = "DELETE FROM ObjectCatalogue";
                cmd.ExecuteNonQuery();

                cmd.CommandText = "DELETE FROM ODC";
                cmd.ExecuteNonQuery();
              
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                HomeObjectDBManager.Instance.LogMessage("Error in ObjectInDefaultInventory: ", ex.Message);
            }
        }

        /// <summary>
        /// Creates the nine tables when they are missing, using the exact column layouts that
        /// ValidateDatabaseFormat compares against.
        /// </summary>
        void CreateObjectDBTables(SQLiteConnection connection)
        {
            SQLiteTransaction trans = connection.BeginTransaction();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(connection);
                cmd.CommandText = "CREATE TABLE IF NOT EXISTS Object(ID int CONSTRAINT pkey PRIMARY KEY, UID text, Name text, InInventory int, InCatalogue int)";
                // Each statement has its own empty catch, so one failing table does not stop the
                // others from being created.
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch { }

                cmd.CommandText = "CREATE TABLE IF NOT EXISTS Resource(ID int  CONSTRAINT pkey PRIMARY KEY,Name text, Path text, Type text)";
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch { }

                cmd.CommandText = "CREATE TABLE IF NOT EXISTS Resource_2_Object(ObjectID int,ResourceID int)";
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch { }

                cmd.CommandText = "CREATE TABLE IF NOT EXISTS Metadata(ID int CONSTRAINT pkey PRIMARY KEY,Name text,Type text)";
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch { }

                cmd.CommandText = "CREATE TABLE IF NOT EXISTS Metadata_2_Object(ObjectID int, MetadataID int)";
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch { }

                cmd.CommandText = "CREATE TABLE IF NOT EXISTS HeaderComponent(ID int CONSTRAINT pkey PRIMARY KEY, Name text, Description text, Author text, Object_Version text, ObjectID int)";
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch { }

                cmd.CommandText = "CREATE TABLE IF NOT EXISTS DefaultInventory(ID int CONSTRAINT pkey PRIMARY KEY, UUID text)";
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch { }

                cmd.CommandText = "CREATE TABLE IF NOT EXISTS ObjectCatalogue(ID int CONSTRAINT pkey PRIMARY KEY, UUID text)";
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch { }

                StringBuilder builder = new StringBuilder();
                builder.Append("CREATE TABLE IF NOT EXISTS ODC(ID int CONSTRAINT pkey PRIMARY KEY,UID text");
                builder.Append(",Name text,Description text,Maker text,MakerImage text,SmallImage text,LargeImage text,Language text)");
                cmd.CommandText = builder.ToString();
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch
                {
                }

                // A single commit covers all the tables that were created.
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                HomeObjectDBManager.Instance.LogMessage("Error in ObjectInDefaultInventory: ", ex.Message);
            }
        }

        #endregion

        #region Delegates

        /// <summary>
        /// Runs on the pool thread when Rebuild ends. It collects the result through EndInvoke,
        /// then hands the completion event to the captured context.
        /// </summary>
        void DBRebuildComplete(IAsyncResult ar)
        {
            MethodInvokeDelegate caller = (MethodInvokeDelegate)ar.AsyncState;
            // EndInvoke rethrows any exception Rebuild let escape. It is logged and the completion
            // event below is still posted.
            try
            {
                caller.EndInvoke(ar);
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error rebuilding database: {0}", ex.Message);
            }
            // The callback raises OnDBRebuildComplete only if a subscriber exists when it actually
            // runs on the target context.
            SendOrPostCallback callback = delegate(object state)
            {
                if (OnDBRebuildComplete != null)
                {
                    OnDBRebuildComplete(this, new HomeObjectDBRebuildEventArgs("DB Rebuild Complete"));
                }
            };
            // PostOperationCompleted runs the callback through the captured context and ends the
            // operation, so m_AsyncOp cannot post again until the next RebuildAsync replaces it.
            m_AsyncOp.PostOperationCompleted(callback, null);
        }

        /// <summary>
        /// Raises the progress event synchronously, so a slow handler delays the rebuild step that
        /// follows.
        /// </summary>
        void FireProgressMessage(string msg)
        {
            if (OnDBRebuildProgress != null)
            {
                OnDBRebuildProgress(this, new HomeObjectDBRebuildEventArgs(msg));
            }
        }
        #endregion

        #region Objects
        /// <summary>
        /// Builds a HomeObject from an Object row. The column names must match the Object table,
        /// and the casts assume non-NULL integer ID and flag columns.
        /// </summary>
        HomeObject CreateObjectFromRecord(DbDataRecord record)
        {
            int id = (int)record["ID"];
            string uid = record["UID"].ToString();
            string name = record["Name"].ToString();
            // InInventory and InCatalogue are both read from the record.
            int inInventory = (int)record["InInventory"];
            int inCatalogue = (int)record["InCatalogue"];
            return new HomeObject(id, uid, name, inInventory, inCatalogue);
        }

        /// <summary>
        /// Builds a HomeOdcData from an ODC row. Description is not copied here, unlike in
        /// GetOdcDataForObject.
        /// </summary>
        HomeOdcData CreateOdcFromRecord(DbDataRecord record)
        {
            int id = (int)record["ID"];
            string uid = record["UID"].ToString();
            string name = record["Name"].ToString();
            string lang = record["Language"].ToString();
            HomeOdcData data = new HomeOdcData(id, uid, name, lang);
            data.SmallImagePath = record["SmallImage"].ToString();
            data.LargeImagePath = record["LargeImage"].ToString();
            data.MakerImagePath = record["MakerImage"].ToString();
            data.Maker = record["Maker"].ToString();
            return data;
        }

        /// <summary>
        /// Converts each record in order into a HomeObject; an empty record list gives an empty
        /// result.
        /// </summary>
        List<HomeObject> CreateObjectListFromRecords(List<DbDataRecord> recordSet)
        {
            List<HomeObject> retList = new List<HomeObject>();
            foreach (DbDataRecord record in recordSet)
            {
                retList.Add(CreateObjectFromRecord(record));
            }
            return retList;
        }

        /// <summary>
        /// Converts each record in order into a HomeOdcData without the filtering that
        /// FindOdcsForObjects applies.
        /// </summary>
        List<HomeOdcData> CreateOdcListFromRecords(List<DbDataRecord> recordSet)
        {
            List<HomeOdcData> retList = new List<HomeOdcData>();
            foreach (DbDataRecord record in recordSet)
            {
                retList.Add(CreateOdcFromRecord(record));
            }
            return retList;
        }
        
        #endregion
    }
}
