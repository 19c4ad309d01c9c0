/*
 * Keeps a SQLite index of the object definitions under the resource root's build/objects folder
 * and answers searches against it. Its tables hold objects, headers, resources, metadata, ODC
 * text, the default inventory and the catalogue. Each query or update method opens its own
 * connection from m_ConnectionString and closes it before returning. Private helpers take a
 * connection instead, so several statements can share one transaction. Rebuild empties every table
 * and refills it from disk in two transactions; other methods insert, refresh or delete one
 * object's rows, or drop unlinked resource and metadata rows. New IDs are MAX(ID)+1, or count from
 * 0 in an empty table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Globalization;
using System.Text;
using System.Threading;
using Home.Core;
using Home.Object;


namespace Home.ObjectDB
{
    public partial class HomeObjectDB
    {
        /// <summary>
        /// Parameterless signature that RebuildAsync wraps Rebuild in so it can be started with
        /// BeginInvoke. The same delegate instance is passed as the async state, which is how
        /// DBRebuildComplete gets hold of it to call EndInvoke.
        /// </summary>
        private delegate void MethodInvokeDelegate();

        /// <summary>
        /// Signature of OnSearchComplete, whose arguments carry the number of rows a RunQuery call
        /// read in RecordCount.
        /// </summary>
        public delegate void SearchCompleteDelegate(object sender, HomeObjectDBEventArgs e);
        /// <summary>
        /// Raised by both RunQuery overloads once their reader is closed, on whatever thread ran
        /// the query. That includes the rebuild worker thread and the internal lookups made while
        /// rebuilding or updating. Methods that read through their own reader, such as
        /// GetHeaderForObject or ObjectInCatalogue, never raise it.
        /// </summary>
        public event SearchCompleteDelegate OnSearchComplete;
        
        /// <summary>
        /// A iterative delegate type used to iterate all results of an executed Query.
        /// </summary>
        /// <param name="record">A Database Record</param>
        private delegate void IterateQueryResultDelegate(DbDataRecord record);

        /// <summary>
        /// Delegate type used to communicate the current operation between threads.
        /// </summary>
        ///<param name="sender">This object</param>
        ///<param name="e">A reference to the object carrying the Progress message.</param>
        public delegate void RebuildProgressDelegate(object sender, HomeObjectDBRebuildEventArgs e);
        // Delegate instance used to communicate the current operation between threads.
        public event RebuildProgressDelegate OnDBRebuildProgress;
        // Delegate instance used to communcite that a rebuild operation is complete between threads.
        public event RebuildProgressDelegate OnDBRebuildComplete;

        //The calculated Path to the database file
        private string m_DBPath;
        //A Connection string to use to connect to the database
        private string m_ConnectionString;
        //a Path to the local resource directory
        private string m_LocalResourceRoot;
        //Variable to hold the calling thread information
        private AsyncOperation m_AsyncOp;

        /// <summary>
        /// ctor for HomeObjectDB.
        /// </summary>
        /// <param name="DBPath">The path to the Database file</param>
        /// <param name="LocalResourceRoot">The path to the Local Resource Root</param>
        /// <exception cref="SystemException"></exception>
        internal HomeObjectDB(string DBPath, string LocalResourceRoot)
        {
            // The raw path is kept for the file checks in Empty, and is also embedded in the
            // connection string that every connection in this class is built from.
            m_DBPath = DBPath;
            // Every SQLiteConnection in this class is created from this one string, so a setting
            // added here applies to all reads and writes alike.
            m_ConnectionString = string.Format("data source={0};useutf16encoding=True",
                                               DBPath); //ads this to the connection string to tell SQlite to use UCS-2/UTF-16 for NCHAR VARCHAR and TEXT
            m_LocalResourceRoot = LocalResourceRoot;
            // The object manager is a shared singleton and is only created here when nothing has
            // created it yet. It reads definitions from build/objects under the resource root and
            // schemas from the Schema folder of the tools root. Rebuild, GetAllObjectsOnDisk and
            // UpdateObjectRecords later use ObjectManager.Instance without checking it.
            if (ObjectManager.Instance == null)
            {
                string p = System.IO.Path.Combine(LocalResourceRoot, "build/objects");
                string s = System.IO.Path.Combine(PathUtils.GetToolsRoot(), "Schema");
                ObjectManager.Create(p, LocalResourceRoot, s);
            }
            // Validation opens a connection and compares each stored table definition with the
            // expected text. A database with no tables yet passes, so a new or empty path is
            // accepted and CreateDB can add the tables afterwards. Only a file holding an
            // unexpected or differently written table fails.
            bool IsValid = (ValidateDatabaseFormat());
            if (!IsValid)
            {
                // Any mismatch makes construction throw, so no instance is ever created over a
                // database whose layout differs from the expected one; the message names the file
                // so the user can remove it.
                throw new SystemException("Invalid database file: delete " + m_DBPath + " and try again");
            }
        }

        /// <summary>
        /// True if the database is empty
        /// </summary>
        public bool Empty
        {
            // Empty means no file at all or a file of length 0. A file that already holds the
            // table definitions is not empty, even if every table has no rows.
            get
            {
                bool RetVal = false;
                if (!File.Exists(m_DBPath))
                {
                    RetVal = true;
                }
                    // if the db file was generated but it has not been created yet it will have 0 size, regard it as empty
                else
                {
                    FileInfo info = new FileInfo(m_DBPath);
                    if (info.Length == 0)
                    {
                        RetVal = true;
                    }
                }
                return RetVal;
            }
        }

        /// <summary>
        /// The path to this object database
        /// </summary>
        public string Path
        {
            get { return m_DBPath; }
        }

        /// <summary>
        /// Rebuilds the Database asynchronously using the AsyncOperation class.
        /// </summary>
        /// <remarks>
        /// Subscribe to the OnDBRebuildMethod event to get updates/progress and to know when it is complete.
        /// </remarks>
        public void RebuildAsync()
        {
            // The AsyncOperation captures the caller's synchronization context so
            // DBRebuildComplete can post OnDBRebuildComplete back to it. It lives in an instance
            // field, so one instance tracks one rebuild at a time.
            m_AsyncOp = AsyncOperationManager.CreateOperation(null);
            MethodInvokeDelegate d = Rebuild;
            // BeginInvoke runs Rebuild on a thread-pool thread and returns at once.
            // DBRebuildComplete is the callback and receives d as its async state so it can call
            // EndInvoke. Progress events from this run are raised on the worker thread, not on the
            // caller's.
            d.BeginInvoke(DBRebuildComplete, d);
        }

        /// <summary>
        /// Performs the complete rebuild logic. 
        /// </summary>
        /// <remarks>WARNING: may take lots of CPU resources. Call RebuildAsync to call this method asynchronously.</remarks>
        public void Rebuild()
        {
            // fire events etc...
            try
            {
                // Object definitions are gathered before any connection is opened. A missing
                // objects directory therefore fails here, before any table has been touched, and
                // the exception leaves Rebuild through the outer catch.
                FireProgressMessage("Fetching all local objects");
                List<IObjectDef> objDefList = GetAllObjectsOnDisk();
                SQLiteConnection conn = new SQLiteConnection(m_ConnectionString);
                conn.Open();
                try
                {
                    //delete all existing records
                    FireProgressMessage("Deleting all current records");
                    // DeleteAllRecords commits its own transaction before the inserts start. If
                    // the insert transaction below rolls back, the tables stay empty rather than
                    // returning to their old contents. Emptying every table first is also what
                    // lets the insert helpers count IDs from 0.
                    DeleteAllRecords(conn);
                    // The first transaction writes objects, headers, resources, metadata,
                    // inventory and catalogue rows. Order matters here: the resource and metadata
                    // helpers look up each object's numeric ID with GetObjectID on this
                    // connection, so the Object rows must already be inserted.
                    SQLiteTransaction trans = conn.BeginTransaction();
                    try
                    {
                        //insert all records for objects
                        FireProgressMessage("Inserting all object records");
                        InsertAllObjectRecords(objDefList, conn);
                        FireProgressMessage("Inserting all resource records");
                        // Overwrite mode starts resource IDs at 0 without asking for MAX(ID). This
                        // holds only because the Resource table was just emptied by
                        // DeleteAllRecords.
                        InsertAllResourceRecords(objDefList, conn, InsertMode.Overwrite);
                        FireProgressMessage("Inserting all metadata records");
                        InsertAllMetadataRecords(objDefList, conn, InsertMode.Overwrite);
                        FireProgressMessage("Inserting all inventory records");
                        // Inventory and catalogue rows only list UUIDs, numbered from 0. The
                        // InInventory and InCatalogue flags on Object rows are set later, in the
                        // second transaction.
                        InsertAllDefaultInventoryRecords(conn);
                        FireProgressMessage("Inserting all catalogue records");
                        InsertAllCatalogueRecords(conn);
                        // Committing here makes the Object, DefaultInventory and ObjectCatalogue
                        // rows visible to other connections. The flag updates in the second
                        // transaction find their targets through RunQuery(string), which opens a
                        // separate connection and sees only committed rows.
                        trans.Commit();
                    }
                    catch (Exception ex)
                    {
                        // A failure anywhere in the first batch is logged and rolled back. The
                        // second transaction still runs afterwards against whatever is committed,
                        // which after a rollback is the emptied database.
                        HomeObjectDBManager.Instance.LogMessage("Error rebuilding database: {0}", ex.Message);
                        trans.Rollback();
                    }
                    // A second transaction on the same connection holds the ODC rows and the
                    // inventory and catalogue flags. A failure here rolls back only these steps
                    // and leaves the committed object data in place.
                    trans = conn.BeginTransaction();
                    try
                    {
                        FireProgressMessage("Inserting ODC records");
                        // ODC rows are keyed by the object's UID string rather than its numeric
                        // ID, so this step needs no ID lookups.
                        InsertAllODCRecords(objDefList, conn);
                        FireProgressMessage("Updating inventory items");
                        // Every Object row was inserted with InInventory and InCatalogue set to 0.
                        // These two steps set the flag to 1 for each object whose UID appears in
                        // DefaultInventory or ObjectCatalogue.
                        UpdateObjectRecordsWithInventory(conn);
                        FireProgressMessage("Updating catalogue items");
                        UpdateObjectRecordsWithCatalogue(conn);
                        trans.Commit();
                    }
                    catch (Exception ex2)
                    {
                        HomeObjectDBManager.Instance.LogMessage("Error rebuilding database: {0}", ex2.Message);
                        trans.Rollback();
                    }
                    finally
                    {
                        trans.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    // Errors outside the two transactions, such as BeginTransaction failing, are
                    // logged and swallowed. Rebuild then returns normally, and RebuildAsync still
                    // reports completion.
                    HomeObjectDBManager.Instance.LogMessage("Error rebuilding database: {0}", ex.Message);
                }
                finally
                {
                    // The connection is closed on every path, so a partial or failed rebuild never
                    // leaves it open.
                    conn.Close();
                   conn.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Exceptions reaching this point, such as from GetAllObjectsOnDisk or conn.Open,
                // propagate to the caller. Under RebuildAsync they resurface at EndInvoke in
                // DBRebuildComplete, where they are logged.
                throw ex;
            }
        }

        /// <summary>
        /// Creates the Database IF it doesn't exist
        /// </summary>
        public void CreateDB()
        {
            // Opening the connection creates the database file when it does not exist yet.
            // CreateObjectDBTables then adds only the tables that are missing, leaving existing
            // tables and their rows as they are.
            SQLiteConnection conn = new SQLiteConnection(m_ConnectionString); 
            conn.Open();
            try
            {
                CreateObjectDBTables(conn);
            }
            catch (Exception ex)
            {
                // A failure is only logged; the caller receives no exception and the method
                // returns as if it had succeeded.
                HomeObjectDBManager.Instance.LogMessage("Error creating database: {0}", ex.Message);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
        }

        /// <summary>
        /// Gets a HomeObjectHeader for the specified object
        /// </summary>
        /// <param name="ObjectID">The ID of the object in the database.</param>
        /// <returns>A HomeObjectHeader for the specified object</returns>
        public HomeObjectHeader GetHeaderForObject(int ObjectID)
        {
            // Returns null when the object has no header row or any read fails, because hoh is
            // assigned only after all four columns have been read.
            HomeObjectHeader hoh = null;
            //create a connection
            SQLiteConnection conn = new SQLiteConnection(m_ConnectionString);
            conn.Open();
            try
            {
               
                SQLiteCommand cmd = new SQLiteCommand(conn);
                // Only the first matching header row is read, so if an object had several header
                // rows the others are ignored.
                cmd.CommandText =
                    string.Format(
                        "SELECT DISTINCT * FROM HeaderComponent WHERE ObjectID = {0}",
                        ObjectID);
                SQLiteDataReader results = cmd.ExecuteReader();
                try
                {
                    // When no row matches, the column reads below throw. The inner catch logs the
                    // error and hoh stays null.
                    results.Read();
                    String Name = "None"; //prefill some 'default' values
                    // Each column falls back to a fixed placeholder text when it holds DBNull. For
                    // example, a header row with no author yields the No Author placeholder rather
                    // than null.
                    if (results["Name"].GetType() != typeof(DBNull))
                    {
                        Name = (string)results["Name"];
                    }
                    String Description = "No description";
                    if (results["Description"].GetType() != typeof(DBNull))
                    {
                        Description = (string)results["Description"];
                    }
                    String Author = "No Author";
                    if (results["Author"].GetType() != typeof(DBNull))
                    {
                        Author = (string)results["Author"];
                    }
                    String Version = "No Version";
                    if (results["Object_Version"].GetType() != typeof(DBNull))
                    {
                        Version = (string)results["Object_Version"];
                    }
                    hoh = new HomeObjectHeader(Name, Description, Author, Version);

                }
                catch (Exception ex)
                {
                    HomeObjectDBManager.Instance.LogMessage("Error in GetHeaderForObject: {0}", ex.Message);
                }
                finally
                {
                    results.Close();
                    results.Dispose();

                }
                
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in GetHeaderForObject: {0}", ex.Message);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
            return hoh;
        }

        /// <summary>
        /// Gets the UID for the specified object
        /// </summary>
        /// <param name="ObjectID">The ID of the object in the database</param>
        /// <returns>A string representing the objects UID</returns>
        public string GetUIDForObject(int ObjectID)
        {
            //create a connection
            SQLiteConnection conn = new SQLiteConnection(m_ConnectionString);
            conn.Open();
            // UID stays null when no Object row has this ID or the lookup throws. GetObjectUID
            // runs on this same connection rather than opening another one.
            string UID = null;
            try
            {
                UID = GetObjectUID(ObjectID, conn);
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in GetUIDForObject: {0}", ex.Message);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
            return UID;
        }


        /// <summary>
        /// Returns the ID of the object in this database.
        /// </summary>
        /// <param name="ObjectUID">The Unique ID (GUID) of the object.</param>
        /// <returns></returns>
        public int GetIDForObject(string ObjectUID)
        {
            SQLiteConnection conn = new SQLiteConnection(m_ConnectionString);
            // The thread identifier is written with both the open and close messages, so
            // connection events from concurrent callers can be paired in the log.
            int threadID = AppDomain.GetCurrentThreadId();
            HomeObjectDBManager.Instance.LogMessage("GetIDForObject: Open Connection " + threadID.ToString());
            conn.Open();
            // -1 is the not-found result. It is returned when no Object row has the UID, when
            // building the Uuid from the string throws, or when the query fails.
            int RetVal = -1;
            try
            {
                RetVal = GetObjectID(new Uuid(ObjectUID), conn);
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in GetIDForObject: {0}", ex.Message);
            }
            finally
            {
                HomeObjectDBManager.Instance.LogMessage("GetIDForObject: Close Connection " + threadID.ToString());
                conn.Close();
                conn.Dispose();
            }
            return RetVal;
        }

        /// <summary>
        /// Gets the ID of the resource
        /// </summary>
        /// <param name="resource">A HomeObjectResource</param>
        /// <returns>The ID</returns>
        public int GetResourceID(HomeObjectResource resource)
        {
            // -1 is returned when no resource row matches or when any step fails.
            int retVal = -1;
            SQLiteConnection conn = new SQLiteConnection(m_ConnectionString);
            conn.Open();
            try
            {

                SQLiteCommand cmd = new SQLiteCommand(conn);
                // A match needs Name, Path and Type to be equal. InsertAllResourceRecords, by
                // contrast, looks resources up by Name and Path only.
                cmd.CommandText =
                    "SELECT DISTINCT Resource.ID FROM Resource WHERE Resource.Name = ? AND Resource.Path = ? AND Resource.Type = ?";
                cmd.Parameters.Add(new SQLiteParameter());
                cmd.Parameters.Add(new SQLiteParameter());
                cmd.Parameters.Add(new SQLiteParameter());
                cmd.Parameters[0].Value = resource.Name;
                cmd.Parameters[1].Value = resource.Path;
                cmd.Parameters[2].Value = resource.Type;
                SQLiteDataReader results = cmd.ExecuteReader();
                try
                {
         
                    if (results.HasRows)
                    {
                        retVal = int.Parse((string)results["ID"]);
                    }
                }
                catch (Exception ex)
                {
                    HomeObjectDBManager.Instance.LogMessage("Error in GetIDForObject: {0}", ex.Message);
                }
                finally
                {
                    results.Close();
                    results.Dispose();
                }
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in GetResourceID: {0}", ex.Message);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
            return retVal;
        }

        /// <summary>
        /// Gets a HomeOdcData object for the specified object ID.
        /// </summary>
        /// <param name="ObjectID"></param>
        /// <returns></returns>
        public HomeOdcData GetOdcDataForObject(int ObjectID)
        {
            // Stays null when the object has no ODC row, its ID is not in Object, or the query
            // fails.
            HomeOdcData odcData = null;
            List<DbDataRecord> resultSet = new List<DbDataRecord>();
            SQLiteConnection conn = new SQLiteConnection(m_ConnectionString);
            conn.Open();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(conn);
                // ODC rows are tied to objects by UID, so the numeric ID is first mapped to its
                // UID through the Object table.
                cmd.CommandText =
                    ("SELECT ODC.* FROM ODC INNER JOIN Object ON Object.UID = ODC.UID WHERE Object.ID = ?");
                cmd.Parameters.Add(new SQLiteParameter());
                cmd.Parameters[0].Value = ObjectID;
                // RunQuery collects the records into a list. They are read below, after this
                // connection has been closed.
                resultSet = RunQuery(conn, cmd, null);
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in GetOdcDataForObject: {0}", ex.Message);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
            // If the join returns several rows, only the first is turned into a HomeOdcData.
            if (resultSet.Count > 0)
            {
                DbDataRecord record = resultSet[0];
                // The ID column is unboxed and must hold an integer. Every other field goes
                // through ToString, so a NULL column becomes an empty string rather than null.
                odcData = new HomeOdcData((int)record["ID"]);
                odcData.UID = record["UID"].ToString();
                odcData.Name = record["Name"].ToString();
                odcData.Language = record["Language"].ToString();
                odcData.Maker = record["Maker"].ToString();
                odcData.MakerImagePath = record["MakerImage"].ToString();
                odcData.SmallImagePath = record["SmallImage"].ToString();
                odcData.LargeImagePath = record["LargeImage"].ToString();
                odcData.Description = record["Description"].ToString();
            }
            return odcData;
        }

        /// <summary>
        /// Finds Objects/records that have a resource path equal to searchString.
        /// </summary>
        /// <param name="searchString">The string to look for.</param>
        /// <param name="Options">enum: Exact, or partial match</param>
        /// <returns>A List of HomeObject records</returns>
        public List<HomeObject> FindObjectsByResourcePath(string searchString, HomeDBSearchOptions Options)
        {
            // Each matching object appears once, since DISTINCT collapses the rows produced when
            // several of its resources match the path.
            List<DbDataRecord> resultSet = new List<DbDataRecord>();
            SQLiteConnection conn = new SQLiteConnection(m_ConnectionString);
            conn.Open();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(conn);
                cmd.Parameters.Add(new SQLiteParameter());
                StringBuilder sb = new StringBuilder();
                sb.Append("SELECT DISTINCT Object.* FROM  Object INNER JOIN Resource_2_Object ON Object.ID = Resource_2_Object.ObjectID ");
                sb.Append("INNER JOIN Resource ON Resource.ID = Resource_2_Object.ResourceID ");
                // Exact mode compares the whole stored path. Any other option wraps the text in %
                // wildcards, so tex matches a stored path such as textures/wood.png.
                if (Options == HomeDBSearchOptions.ExactMatch)
                {
                    sb.Append("WHERE (Resource.Path = ?)");
                    cmd.Parameters[0].Value = searchString;
                }
                else
                {
                    sb.Append("WHERE (Resource.Path LIKE ?)");
                    // Percent and underscore characters inside searchString are not escaped and
                    // act as LIKE wildcards. SQLite's LIKE also ignores case for ASCII letters.
                    cmd.Parameters[0].Value = "%" + searchString + "%";
                }
                cmd.CommandText = sb.ToString();
                resultSet = RunQuery(conn, cmd, null);
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in FindObjectsByResourcePath: {0}", ex.Message);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
            // A failed query leaves resultSet empty, so errors reach the caller as an empty list
            // rather than as an exception.
            return CreateObjectListFromRecords(resultSet);
        }

        /// <summary>
        /// Finds Objects/records that have a Name equal to searchString.
        /// </summary>
        /// <param name="searchString">The string to look for.</param>
        /// <param name="Options">enum: Exact, or partial match</param>
        /// <returns>A List of HomeObject records</returns>
        public List<HomeObject> FindObjectsByName(string searchString, HomeDBSearchOptions Options)
        {
            List<DbDataRecord> resultSet = new List<DbDataRecord>();
            SQLiteConnection conn = new SQLiteConnection(m_ConnectionString); 
            conn.Open();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(conn);
                cmd.Parameters.Add((new SQLiteParameter()));
                string commandText = string.Empty;
                // Name here is the copy of the header name kept on the Object row, which
                // UpdateObject refreshes; the HeaderComponent table is not consulted.
                if (Options == HomeDBSearchOptions.ExactMatch)
                {
                    cmd.CommandText = "SELECT * FROM Object WHERE Name = ?";
                    cmd.Parameters[0].Value = searchString;
                }
                else
                {
                    cmd.CommandText = "SELECT * FROM Object WHERE Name LIKE ?";
                    cmd.Parameters[0].Value = "%" + searchString + "%";
                }
                resultSet = RunQuery(conn, cmd, null);
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in FindObjectsByName: {0}", ex.Message);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
            return CreateObjectListFromRecords(resultSet);
        }
        
        /// <summary>
        /// Returns a list of objects that are associatied with the specified category
        /// </summary>
        /// <param name="searchString">The catgory name to search for</param>
        /// <returns>A list of objects that range within the category specified.</returns>
        public List<HomeObject> FindObjectsByCategory(string searchString)
        {
            List<DbDataRecord> resultSet = new List<DbDataRecord>();
            SQLiteConnection conn = new SQLiteConnection(m_ConnectionString);
            conn.Open();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(conn);
                cmd.Parameters.Add((new SQLiteParameter()));
                StringBuilder sb = new StringBuilder();
                // Metadata.Type holds each metadata item's name (see InsertAllMetadataRecords).
                // This search therefore finds objects that carry a metadata entry of the given
                // kind, whatever its value.
                sb.Append("SELECT DISTINCT Object.* FROM Object INNER JOIN Metadata_2_Object ON Object.ID = Metadata_2_Object.ObjectID ");
                sb.Append("INNER JOIN Metadata ON Metadata.ID = Metadata_2_Object.MetadataID ");
                // The literal All types drops the WHERE clause, returning every object that has at
                // least one metadata link. Objects without any metadata are never returned, even
                // then.
                if (searchString != "All types")
                {
                    sb.AppendFormat("WHERE Metadata.Type = ?");
                    cmd.Parameters[0].Value = searchString;
                }
                cmd.CommandText = sb.ToString();
                resultSet = RunQuery(conn, cmd, null);
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in FindObjectsByCategory: {0}", ex.Message);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
            return CreateObjectListFromRecords(resultSet);
        }


        /// <summary>
        /// Searches metadata values rather than kinds, because Metadata.Name holds each item's
        /// value. For example, oak matches any object with a metadata value containing oak. The
        /// same All types literal turns the filter off.
        /// </summary>
        public List<HomeObject> FindObjectsByCategoryValue(string searchString)
        {
            List<DbDataRecord> resultSet = new List<DbDataRecord>();
            SQLiteConnection conn = new SQLiteConnection(m_ConnectionString);
            conn.Open();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(conn);
                cmd.Parameters.Add((new SQLiteParameter()));
                StringBuilder sb = new StringBuilder();
                sb.Append("SELECT DISTINCT Object.* FROM Object INNER JOIN Metadata_2_Object ON Object.ID = Metadata_2_Object.ObjectID ");
                sb.Append("INNER JOIN Metadata ON Metadata.ID = Metadata_2_Object.MetadataID ");
                if (searchString != "All types")
                {
                    sb.AppendFormat("WHERE Metadata.Name LIKE ?");
                    cmd.Parameters[0].Value = "%" + searchString + "%";
                }
                cmd.CommandText = sb.ToString();
                resultSet = RunQuery(conn, cmd, null);
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in FindObjectsByCategoryValue: {0}", ex.Message);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
            return CreateObjectListFromRecords(resultSet);
        }

        /// <summary>
        /// Finds Objects stored within the default user inventory
        /// </summary>
        /// <param name="Inclusive">
        /// true = find objects that are in the inventory,
        /// false = find objects that are not in the inventory.
        /// </param>
        /// <returns>A List of HomeObject records</returns>
        public List<HomeObject> FindObjectsInInventory(bool Inclusive)
        {
            List<DbDataRecord> resultSet = new List<DbDataRecord>();
            // Convert.ToInt32 maps true to 1 and false to 0, matching the integer flags stored on
            // Object rows. For example, Inclusive=false produces WHERE InInventory = 0.
            int inventoryValue = System.Convert.ToInt32(Inclusive);
            // The flag read here is the Object column set by SetObjectInDefaultInventory and by
            // Rebuild's inventory step; it is not recomputed from the DefaultInventory table.
            resultSet = RunQuery(String.Format("SELECT Object.* FROM Object WHERE InInventory = {0}", inventoryValue), null);
            return CreateObjectListFromRecords(resultSet);
        }

        /// <summary>
        /// Finds Objects stored within the default user catalogue
        /// </summary>
        /// <param name="Inclusive">
        /// true = find objects that are in the catalogue,
        /// false = find objects that are not in the catalogue.
        /// </param>
        /// <returns>A List of HomeObject records</returns>
        public List<HomeObject> FindObjectsInCatalogue(bool Inclusive)
        {
            List<DbDataRecord> resultSet = new List<DbDataRecord>();
            int catalogueValue = System.Convert.ToInt32(Inclusive);
            // Same pattern as the inventory search, reading the InCatalogue flag that
            // SetObjectInCatalogue and Rebuild maintain.
            resultSet = RunQuery(String.Format("SELECT Object.* FROM Object WHERE InCatalogue = {0}", catalogueValue), null);
            return CreateObjectListFromRecords(resultSet);
        }

        /// <summary>
        /// Finds a list of the specified metadata types in the database
        /// </summary>
        /// <returns>A list of metadata types contained in the database.</returns>
        public List<string> FindMetadataTypeList()
        {
            List<string> types = new List<string>();
            List<DbDataRecord> resultSet = new List<DbDataRecord>();
            // The types are the metadata item names stored in Metadata.Type, each listed once. The
            // cast assumes no row has a NULL Type.
            resultSet = RunQuery("SELECT DISTINCT Type FROM Metadata", null);
            foreach(DbDataRecord dbRecord in resultSet)
            {
                types.Add((string)dbRecord["Type"]);
            }
            return types;
        }

        /// <summary>
        /// Finds all objects in the database
        /// </summary>
        /// <returns></returns>
        public List<HomeObject> FindAllObjects()
        {
            List<HomeObject> homeObjects = new List<HomeObject>();
            List<DbDataRecord> resultSet = new List<DbDataRecord>();
            // Every Object row is returned, including objects whose definition folder no longer
            // exists on disk, until a rebuild or DeleteObjectRecords removes them.
            resultSet = RunQuery("SELECT * FROM Object", null);
            foreach (DbDataRecord dbRecord in resultSet)
            {
                homeObjects.Add(CreateObjectFromRecord(dbRecord));
            }
            return homeObjects;
        }

        /// <summary>
        /// Lists the UUID column of every DefaultInventory row in the order SQLite returns them. A
        /// UUID stored twice appears twice.
        /// </summary>
        public List<string> FindAllDefaultInventoryUIDS()
        {
            List<string> uids = new List<string>();
            string query = "SELECT * FROM DefaultInventory";
            List<DbDataRecord> resultSet = RunQuery(query, null);
            foreach (DbDataRecord record in resultSet)
            {
                uids.Add((string)record["UUID"]);
            }
            return uids;
        }

        /// <summary>
        /// Lists the UUID of every ObjectCatalogue row. As with the inventory list, duplicate rows
        /// give duplicate entries.
        /// </summary>
        public List<string> FindAllObjectCatalogueUIDS()
        {
            List<string> uids = new List<string>();
            string query = "SELECT * FROM ObjectCatalogue";
            List<DbDataRecord> resultSet = RunQuery(query, null);
            foreach (DbDataRecord record in resultSet)
            {
                uids.Add((string)record["UUID"]);
            }
            return uids;
        }

        /// <summary>
        /// Finds all metadata records for a given object
        /// </summary>
        /// <param name="ObjectID">The ID of the object</param>
        /// <returns></returns>
        public List<HomeMetadata> FindMetadataForObject(int ObjectID)
        {
            List<HomeMetadata> metaData = new List<HomeMetadata>();
            List<DbDataRecord> resultSet = new List<DbDataRecord>();
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT DISTINCT Metadata.* FROM Metadata INNER JOIN Metadata_2_Object ON Metadata.ID = Metadata_2_Object.MetadataID ");
            // ObjectID is an int written straight into the text, and an ID with no links, -1
            // included, gives an empty list. The query runs on a fresh connection through
            // RunQuery(string). Called from InsertAllMetadataRecords inside a transaction, it
            // therefore sees only links that were already committed.
            sb.AppendFormat("WHERE Metadata_2_Object.ObjectID = {0}", ObjectID); 
            resultSet = RunQuery(sb.ToString(), null);
            foreach (DbDataRecord dbRecord in resultSet)
            {
                // The HomeMetadata constructor receives ID, Name and Type in that order. As stored
                // by InsertAllMetadataRecords, Name is the item's value and Type the item's name.
                metaData.Add(new HomeMetadata((int)dbRecord["ID"], (string)dbRecord["Name"], (string)dbRecord["Type"]));
            }
            return metaData;
        }

        /// <summary>
        /// Finds all resource records for a given object
        /// </summary>
        /// <param name="ObjectID">The ID of the object</param>
        /// <returns></returns>
        public List<HomeObjectResource> FindResourcesForObject(int ObjectID)
        {
            List<HomeObjectResource> resources = new List<HomeObjectResource>();
            List<DbDataRecord> resultSet = new List<DbDataRecord>();
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT DISTINCT Resource.* FROM Resource INNER JOIN Resource_2_Object ON Resource.ID = Resource_2_Object.ResourceID ");
            // Like the metadata lookup, this runs on its own connection, so inside
            // InsertAllResourceRecords it returns only links committed before the current
            // transaction.
            sb.AppendFormat("WHERE Resource_2_Object.ObjectID = {0}", ObjectID);
            resultSet = RunQuery(sb.ToString(), null);
            foreach (DbDataRecord dbRecord in resultSet)
            {
                // Each column is cast straight to its type. A NULL Name, Path or Type in a
                // resource row makes the cast throw out of this method.
                resources.Add(new HomeObjectResource((int)dbRecord["ID"], (string)dbRecord["Name"], (string)dbRecord["Path"], (string)dbRecord["Type"]));
            }
            return resources;
        }

        /// <summary>
        /// Finds all objects that have associated ODC data
        /// </summary>
        /// <returns>A list of HomeOdcData objects.</returns>
        /// <remarks>HomeOdcData objects only contain the basic metadata needed to display a list</remarks>
        public List<HomeOdcData> FindOdcsForObjects()
        {
            List<HomeOdcData> odcsForObjects = new List<HomeOdcData>();
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("SELECT * FROM metadata LEFT JOIN metadata_2_object ON metadata.ID = metadata_2_object.MetadataID;");
            StringBuilder GetODCList = new StringBuilder();
            GetODCList.AppendFormat("SELECT * FROM Odc;");
            // Every ODC row is listed, whether or not an Object row with the same UID still
            // exists.
            List<DbDataRecord> resultSet = RunQuery(GetODCList.ToString(), null);
            foreach (DbDataRecord odcRecord in resultSet)
            {
                string name;
                // A NULL Name arrives as DBNull rather than a string, so it is replaced with a
                // visible placeholder. UID and Language get no such fallback and are cast
                // directly.
                if (odcRecord["Name"] is string)
                {
                    name = (string)odcRecord["Name"];
                }
                else
                {
                    name = "*Odc Name Missing*";
                }
                HomeOdcData odc = new HomeOdcData((int)odcRecord["ID"], (string)odcRecord["UID"], name, (string)odcRecord["Language"]);
                // The image and maker fields go through ToString, so NULL columns become empty
                // strings.
                odc.SmallImagePath = odcRecord["SmallImage"].ToString();
                odc.LargeImagePath = odcRecord["LargeImage"].ToString();
                odc.MakerImagePath = odcRecord["MakerImage"].ToString();
                odc.Maker = odcRecord["Maker"].ToString();
                odcsForObjects.Add(odc);
            }
            return odcsForObjects;
        }

        /// <summary>
        /// Finds Odcs that have a Name equal to sz.
        /// </summary>
        /// <param name="sz">The string to look for.</param>
        /// <param name="options">enum: Exact, or partial match</param>
        /// <returns>A List of HomeOdcData records</returns>
        public List<HomeOdcData> FindOdcsByName(string sz, HomeDBSearchOptions options)
        {
            List<DbDataRecord> resultSet = new List<DbDataRecord>();
            SQLiteConnection conn = new SQLiteConnection(m_ConnectionString);
            conn.Open();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(conn);
                cmd.Parameters.Add(new SQLiteParameter());
                string empty = string.Empty;
                // Matches against the ODC Name, which holds the name from the chosen language's
                // ODC data, not the object's header name.
                if (options == HomeDBSearchOptions.ExactMatch)
                {
                    cmd.CommandText = "SELECT * FROM odc WHERE Name = ?";
                    cmd.Parameters[0].Value = sz;
                }
                else
                {
                    cmd.CommandText = "SELECT * FROM odc WHERE Name LIKE ?";
                    cmd.Parameters[0].Value = "%" + sz + "%";
                }
                resultSet = RunQuery(conn, cmd, null);
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in GetIDForObject: {0}", ex.Message);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
            // CreateOdcFromRecord fills the same fields as FindOdcsForObjects but has no
            // missing-name placeholder: a NULL name becomes an empty string.
            return CreateOdcListFromRecords(resultSet);
        }

        /// <summary>
        /// Finds all Odcs by the catgory specified.
        /// </summary>
        /// <param name="category"></param>
        /// <returns>A list of HomeOdcData objects that match the category specified.</returns>
        public List<HomeOdcData> FindOdcsByCategory(string category)
        {
            List<DbDataRecord> resultSet = new List<DbDataRecord>();
            SQLiteConnection conn = new SQLiteConnection(m_ConnectionString);
            conn.Open();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(conn);
                cmd.Parameters.Add((new SQLiteParameter()));
                StringBuilder sb = new StringBuilder();
                sb.Append("SELECT DISTINCT Odc.* FROM Odc INNER JOIN Metadata_2_Object ON Object.ID = Metadata_2_Object.ObjectID ");
                sb.Append("INNER JOIN Object ON Object.UID = Odc.UID ");
                sb.Append("INNER JOIN Metadata ON Metadata.ID = Metadata_2_Object.MetadataID ");
                // Passing null leaves out the WHERE clause, so no category filter applies.
                if (category != null )
                {
                    sb.AppendFormat("WHERE Metadata.Type = ?");
                    cmd.Parameters[0].Value = category;
                }
                cmd.CommandText = sb.ToString();
                // If the statement fails, the error is logged and resultSet stays empty, giving an
                // empty list.
                resultSet = RunQuery(conn, cmd, null);
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in FindOdcsByCategory: {0}", ex.Message);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
            return CreateOdcListFromRecords(resultSet);
        }

        /// <summary>
        /// Finds Odcs whose objects have a resource path equal to sz.
        /// </summary>
        /// <param name="sz">The string to look for.</param>
        /// <param name="Options">enum: Exact, or partial match</param>
        /// <returns>A List of HomeOdcData records</returns>
        public List<HomeOdcData> FindOdcsByResourcePath(string sz, HomeDBSearchOptions Options)
        {
            List<DbDataRecord> resultSet = new List<DbDataRecord>();
            SQLiteConnection conn = new SQLiteConnection(m_ConnectionString);
            conn.Open();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(conn);
                cmd.Parameters.Add(new SQLiteParameter());
                StringBuilder builder = new StringBuilder();
                // ODC rows are reached through their Object row by UID and then through the
                // resource link table. DISTINCT keeps one row per ODC when several of its object's
                // resources match.
                builder.Append("SELECT DISTINCT Odc.* FROM  Odc INNER JOIN Resource_2_Object ON Object.ID = Resource_2_Object.ObjectID ");
                builder.Append("INNER JOIN Object ON Object.UID = Odc.UID ");
                builder.Append("INNER JOIN Resource ON Resource.ID = Resource_2_Object.ResourceID ");
                // Same exact-or-wildcard choice as FindObjectsByResourcePath, applied to the path
                // of any resource linked to the ODC's object.
                if (Options == HomeDBSearchOptions.ExactMatch)
                {
                    builder.Append("WHERE (Resource.Path = ?)");
                    cmd.Parameters[0].Value = sz;
                }
                else
                {
                    builder.Append("WHERE (Resource.Path LIKE ?)");
                    cmd.Parameters[0].Value = "%" + sz + "%";
                }
                cmd.CommandText = builder.ToString();
                resultSet = RunQuery(conn, cmd, null);
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in FindOdcsByResourcePath: {0}", ex.Message);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
            return CreateOdcListFromRecords(resultSet);
        }

        /// <summary>
        /// Finds a list of HomeObjects that are associated with the specified resourceID
        /// </summary>
        /// <param name="ResourceID">The ID of the resource</param>
        /// <returns>A List of HomeObject records</returns>
        public List<HomeObject> FindObjectsByResource(int ResourceID)
        {
            List<HomeObject> objects = new List<HomeObject>();
            List<DbDataRecord> resultSet = new List<DbDataRecord>();
            StringBuilder sb = new StringBuilder();
            // No DISTINCT is used, so an object joined to the resource through more than one link
            // row appears once per row.
            sb.Append("SELECT Object.* FROM Object INNER JOIN Resource_2_Object ON Object.ID = Resource_2_Object.ObjectID ");
            sb.AppendFormat("WHERE Resource_2_Object.ResourceiD = {0}", ResourceID);
            resultSet = RunQuery(sb.ToString(), null);
            foreach(DbDataRecord dbRecord in resultSet)
            {
                objects.Add(CreateObjectFromRecord(dbRecord));
            }
            return objects;
        }

        /// <summary>
        /// Finds a list of HomeObjects created by the specified Author.
        /// </summary>
        /// <param name="Author">The Author name to search for.</param>
        /// <returns>A List of HomeObject records</returns>
        public List<HomeObject> FindObjectsByAuthor(string Author)
        {
            List<HomeObject> objects = new List<HomeObject>();
            List<DbDataRecord> resultSet = new List<DbDataRecord>();
            SQLiteConnection conn = new SQLiteConnection(m_ConnectionString);
            conn.Open();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(conn);
                cmd.Parameters.Add((new SQLiteParameter()));
                StringBuilder sb = new StringBuilder();
                // Author must match exactly. An object with several header rows naming the author
                // is returned once per row, because no DISTINCT is applied.
                sb.Append("SELECT Object.* FROM Object INNER JOIN HeaderComponent ON Object.ID = HeaderComponent.ObjectID ");
                sb.Append("WHERE HeaderComponent.Author = ?");
                cmd.CommandText = sb.ToString();
                cmd.Parameters[0].Value = Author;
                resultSet = RunQuery(conn, cmd, null);
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in FindObjectsByAuthor: ", ex.Message);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
            // Records are converted after the connection is closed. A failed query simply yields
            // an empty list.
            foreach(DbDataRecord dbRecord in resultSet)
            {
                objects.Add(CreateObjectFromRecord(dbRecord));
            }
            return objects;
        }

        /// <summary>
        /// Checks whether the specified object is present in the default inventory
        /// </summary>
        /// <param name="objUUID">The Unique ID of the object.</param>
        /// <returns>true if it is present, false if not</returns>
        public bool ObjectInDefaultInventory(string objUUID)
        {
            // Presence is decided from DefaultInventory rows, not from the Object.InInventory
            // flag. A UUID that is listed but has no Object row still counts as present.
            bool RetVal = false;
            SQLiteConnection conn = new SQLiteConnection(m_ConnectionString);
            conn.Open();
            try
            {

                SQLiteCommand cmd = new SQLiteCommand(conn);
                cmd.CommandText = "SELECT ID FROM DefaultInventory WHERE UUID = ?";
                cmd.Parameters.Add(new SQLiteParameter());
                cmd.Parameters[0].Value = objUUID;
                SQLiteDataReader results = cmd.ExecuteReader();
                try
                {
                    
                    // HasRows answers without advancing the reader, so one matching row or several
                    // all give true.
                    if (results.HasRows)
                    {
                        RetVal = true;
                    }
                   
                }
                catch (Exception ex)
                {
                    HomeObjectDBManager.Instance.LogMessage("Error in ObjectInDefaultInventory: ", ex.Message);
                }
                finally
                {
                    results.Close();
                    results.Dispose();
                }
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in ObjectInDefaultInventory: ", ex.Message);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
            return RetVal;
        }

        /// <summary>
        /// Sets the specified object present in the default inventory
        /// </summary>
        /// <param name="objUUID">The Unique ID of the object.</param>
        /// <param name="In">True == In, false == not in.</param>
        public void SetObjectInDefaultInventory(string objUUID, bool In)
        {
            SQLiteConnection conn = new SQLiteConnection(m_ConnectionString);
            conn.Open();
            try
            {
                // One parameter bound to objUUID serves all three statements in turn: the flag
                // UPDATE, then either the INSERT's UUID slot or the DELETE's WHERE clause.
                SQLiteCommand com = new SQLiteCommand(conn);
                com.Parameters.Add(new SQLiteParameter());
                com.Parameters[0].Value = objUUID;
                //update the obj table
                int inInventory = System.Convert.ToInt32(In);
                // The flag is formatted into the text as 1 or 0. For an unknown UUID this update
                // touches no rows, but the inventory table is still changed below.
                com.CommandText = string.Format("UPDATE Object SET InInventory = {0} WHERE UID = ?", inInventory);
                try
                {
                    com.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                /*End databaseUpdate*/

                if (In)
                {
                    // The new row's ID is MAX(ID)+1, or 0 for an empty table. For example, with
                    // IDs 0, 1 and 5 present the new ID is 6; gaps are never reused.
                    com.CommandText = "SELECT MAX(ID) FROM DefaultInventory";
                    object o = com.ExecuteScalar();
                    int ID = 0;
                    // MAX over an empty table yields NULL, which ExecuteScalar hands back as
                    // DBNull.Value. That is the case that leaves ID at 0.
                    if (o != DBNull.Value)
                    {
                        ID = System.Convert.ToInt32(o) + 1;
                    }

                    // No check is made for an existing row, so marking the same UUID twice adds
                    // two rows. The false branch's DELETE removes all of them at once.
                    com.CommandText = string.Format("INSERT INTO DefaultInventory VALUES({0},?)",ID);
                }
                else
                {
                    com.CommandText = "DELETE FROM DefaultInventory WHERE UUID = ?";
                }

                /* END OF Save Custom Inventory*/
                try
                {
                    // The UPDATE and the inventory change run without a transaction. If this
                    // second statement fails, the Object flag has already been changed; the error
                    // ends in the outer catch and is logged.
                    com.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    com.Dispose();
                }
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in SetObjectInDefaultInventory: ", ex.Message);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
        }

        /// <summary>
        /// Checks whether the specified object is present in the user catalogue
        /// </summary>
        /// <param name="objUUID">The Unique ID of the object.</param>
        /// <returns>true if it is present, false if not</returns>
        public bool ObjectInCatalogue(string objUUID)
        {
            bool RetVal = false;
            SQLiteConnection conn = new SQLiteConnection(m_ConnectionString);
            conn.Open();
            try
            {

                // Mirrors ObjectInDefaultInventory against ObjectCatalogue: any row with this UUID
                // makes the result true, regardless of the InCatalogue flag.
                SQLiteCommand com = new SQLiteCommand(conn);
                com.CommandText = "SELECT ID FROM ObjectCatalogue WHERE UUID = ?";
                com.Parameters.Add(new SQLiteParameter());
                com.Parameters[0].Value = objUUID;
                SQLiteDataReader results = com.ExecuteReader();
                try
                {
                    
                    if (results.HasRows)
                    {
                        RetVal = true;
                    }
                    
                }
                catch (Exception ex)
                {
                    HomeObjectDBManager.Instance.LogMessage("Error in ObjectInCatalogue: ", ex.Message);
                }
                finally
                {
                    results.Close();
                    results.Dispose();
                    com.Dispose();

                }
                
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in ObjectInCatalogue: ", ex.Message);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
            return RetVal;
        }

        /// <summary>
        /// Sets the specified object present in the user catalogue
        /// </summary>
        /// <param name="objUUID">The Unique ID of the object.</param>
        /// <param name="In">True == In, false == not in.</param>
        public void SetObjectInCatalogue(string objUUID, bool In)
        {
            SQLiteConnection conn = new SQLiteConnection(m_ConnectionString);
            conn.Open();
            try
            {
                SQLiteCommand com = new SQLiteCommand(conn);
                com.Parameters.Add(new SQLiteParameter());
                com.Parameters[0].Value = objUUID;
                //update the obj table
                int inCatalogue = System.Convert.ToInt32(In);
                // Mirrors SetObjectInDefaultInventory for InCatalogue. This UPDATE has no try of
                // its own, so if it fails the outer catch logs the error and the catalogue table
                // is not changed.
                com.CommandText = string.Format("UPDATE Object SET InCatalogue = {0} WHERE UID = ?", inCatalogue);
                com.ExecuteNonQuery();
                //end update obj table
                if (In)
                {
                    com.CommandText = "SELECT MAX(ID) FROM ObjectCatalogue";
                    // Same ID rule as the inventory: MAX(ID)+1, or 0 when ObjectCatalogue is
                    // empty. For example, MAX 3 gives the new row ID 4.
                    object o = com.ExecuteScalar();
                    int id = 0;
                    if (o != DBNull.Value)
                    {
                        id = System.Convert.ToInt32(o) + 1;
                    }
                    com.CommandText = string.Format("INSERT INTO ObjectCatalogue VALUES({0},?)",id);
                }
                else
                {
                    com.CommandText = "DELETE FROM ObjectCatalogue WHERE UUID = ?";
                }

                try
                {
                    com.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    com.Dispose();
                }
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in SetObjectInCatalogue: ", ex.Message);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
        }

        /// <summary>
        /// Ensures the current database file is valid
        /// </summary>
        /// <returns>true if all tables are valid, false if a tabe doesn't exist or is outdated</returns>
        private bool ValidateDatabaseFormat()
        {
            SQLiteConnection conn = new SQLiteConnection(m_ConnectionString);
            conn.Open();
            try
            {


                SQLiteCommand comm = new SQLiteCommand(conn);
                // sqlite_master holds one row per schema object with its CREATE text. Only tables
                // are selected, so indexes and views are never checked.
                comm.CommandText = "select sql from sqlite_master where type='table';";
                comm.CommandType = CommandType.Text;
                SQLiteDataReader results = comm.ExecuteReader();




                try
                {
                    // The expected texts are the CreateObjectDBTables statements without IF NOT
                    // EXISTS, which is how SQLite records a table's CREATE text. Comparison is
                    // exact, so any change to a CREATE statement there, even in spacing, must be
                    // mirrored here or every newly created database fails validation.
                    string[] validSQLtatements = new string[9] { "CREATE TABLE Object(ID int CONSTRAINT pkey PRIMARY KEY, UID text, Name text, InInventory int, InCatalogue int)", 
                "CREATE TABLE Resource(ID int  CONSTRAINT pkey PRIMARY KEY,Name text, Path text, Type text)", 
                "CREATE TABLE Resource_2_Object(ObjectID int,ResourceID int)", 
                "CREATE TABLE Metadata(ID int CONSTRAINT pkey PRIMARY KEY,Name text,Type text)", 
                "CREATE TABLE Metadata_2_Object(ObjectID int, MetadataID int)", 
                "CREATE TABLE HeaderComponent(ID int CONSTRAINT pkey PRIMARY KEY, Name text, Description text, Author text, Object_Version text, ObjectID int)", 
                "CREATE TABLE DefaultInventory(ID int CONSTRAINT pkey PRIMARY KEY, UUID text)", 
                "CREATE TABLE ObjectCatalogue(ID int CONSTRAINT pkey PRIMARY KEY, UUID text)", 
                "CREATE TABLE ODC(ID int CONSTRAINT pkey PRIMARY KEY,UID text,Name text,Description text,Maker text,MakerImage text,SmallImage text,LargeImage text,Language text)" };

                    // Each table present must match one expected text. Tables absent from the file
                    // are not detected, so a database holding only some of the tables, or none,
                    // still passes.
                    foreach(DbDataRecord record in results)
                    {
                        bool isValid = false;
                        foreach(string s in validSQLtatements)
                        {
                            if (record["sql"].ToString() == s)
                            {
                                isValid = true;
                            }
                        }
                        if (isValid == false)
                        {
                            HomeObjectDBManager.Instance.LogMessage("Error Validating Database Format: Missing statement {0}", record["sql"]);
                            // The first unmatched table ends the check, and its CREATE text is
                            // logged so the differing table can be identified.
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
                    results.Close();
                    results.Dispose();
                    comm.Dispose();
                }
            }
            catch (SystemException ex)
            {
                // Only SystemException-derived errors are caught here, such as a failure preparing
                // the sqlite_master query. Returning false makes the constructor throw.
                HomeObjectDBManager.Instance.LogMessage("Error Validating Database Format: {0}", ex.Message);
                return false;
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Runs a query against the database, by opening a connection then disposing it.
        /// </summary>
        /// <remarks>Do not call this method in a loop, open a connection, create a command and use that connection/command</remarks>
        /// <param name="SQLQueryText">The Query to run</param>
        /// <param name="OnIterateResult">A callback delegate that gets called for each result.</param>
        private List<DbDataRecord> RunQuery(string SQLQueryText, IterateQueryResultDelegate OnIterateResult)
        {
            // Opens a private connection for a single statement. A caller holding a transaction on
            // another connection sees only committed data through it, which Rebuild's flag updates
            // and the link pruning in the insert helpers depend on.
            List<DbDataRecord> rsetResults = new List<DbDataRecord>();
            //create a connection
            SQLiteConnection conn = new SQLiteConnection(m_ConnectionString);
            conn.Open();
            int threadID = AppDomain.GetCurrentThreadId();
            HomeObjectDBManager.Instance.LogMessage(string.Format("Run Query: Open Connection {0}", threadID));
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(conn);
                cmd.CommandText = SQLQueryText;
                SQLiteDataReader results = cmd.ExecuteReader();
                int rsetCount = 0;
                HomeObjectDBManager.Instance.LogMessage(string.Format("Run Query: Execute Reader {0}", threadID));
                try
                {

                    // Enumerating the reader yields one DbDataRecord per row. The records are kept
                    // in the list and returned after the reader and connection close, and callers
                    // read their columns afterwards.
                    foreach (DbDataRecord record in results)
                    {
                        if (OnIterateResult != null)
                        {
                            // The per-row callback runs before the record is stored. Every caller
                            // in this class passes null.
                            OnIterateResult.Invoke(record);
                        }
                        rsetCount++;
                        rsetResults.Add(record);
                    }
                }
                catch (Exception ex)
                {
                    // A failure while reading keeps the rows already collected. The partial list
                    // is returned and its count is still reported to OnSearchComplete.
                    HomeObjectDBManager.Instance.LogMessage("Error in RunQuery: {0}", ex.Message);
                }
                finally
                {
                    HomeObjectDBManager.Instance.LogMessage("Run Query: Close Reader" + threadID);
                    results.Close();
                    results.Dispose();
                    cmd.Dispose();
                }
                /*OnSearchComplete*/
                if (OnSearchComplete != null)
                {
                    // Raised synchronously on the calling thread, after the reader is closed but
                    // before the connection is.
                    HomeObjectDBManager.Instance.LogMessage(string.Format("Run Query: OnSearchComplete {0}", threadID));
                    HomeObjectDBEventArgs args = new HomeObjectDBEventArgs();
                    args.RecordCount = rsetCount;
                    OnSearchComplete(this, args);
                }

            }
            catch (Exception ex)
            {
                // Errors from ExecuteReader or from an OnSearchComplete handler are logged here.
                // The caller gets whatever rows were collected, often an empty list.
                HomeObjectDBManager.Instance.LogMessage("Error in RunQuery: {0}, {1}", ex.Message, threadID);
            }
            finally
            {
                HomeObjectDBManager.Instance.LogMessage(string.Format("Run Query: Close Connection {0}", threadID));
                conn.Close();
                conn.Dispose();
            }
            return rsetResults;
        }

        /// <summary>
        /// Runs a query against the databse, using an existing connection and Command objects.
        /// </summary>
        /// <remarks>This allows users to iterate over multiple queries caching their SQLiteConnection/SQLiteCommand</remarks>
        /// <param name="conn">A connection object</param>
        /// <param name="cmd">A Command object</param>
        /// <param name="OnIterateResult">A callback delegate that gets called for each result.</param>
        private List<DbDataRecord> RunQuery(SQLiteConnection conn, SQLiteCommand cmd, IterateQueryResultDelegate OnIterateResult)
        {
            // Uses the caller's connection and command and disposes neither. Only the reader is
            // closed, so the caller can go on to run more statements on the same connection or
            // transaction.
            List<DbDataRecord> rsetResults = new List<DbDataRecord>();
            SQLiteDataReader results = cmd.ExecuteReader();
            int rsetCount = 0;
            try
            {


                foreach (DbDataRecord record in results)
                {
                    if (OnIterateResult != null)
                    {
                        OnIterateResult(record);
                    }
                    rsetCount++;
                    rsetResults.Add(record);
                }
            }
            catch (Exception ex)
            {
                // As in the other overload, a failure mid-read returns the rows gathered so far
                // instead of throwing.
                HomeObjectDBManager.Instance.LogMessage("Error in RunQuery: {0}", ex.Message);
            }
            finally
            {
                results.Close();
                results.Dispose();
            }
            {
                /*OnSearchComplete*/
                if (OnSearchComplete != null)
                {
                    // The count is reported even when reading stopped early, so it always equals
                    // the number of records returned.
                    HomeObjectDBEventArgs args = new HomeObjectDBEventArgs();
                    args.RecordCount = rsetCount;
                    OnSearchComplete(this, args);
                }
            }
            return rsetResults;
        }

        /// <summary>
        /// Gets a list of all objects that exist in the objects directory of the Local Resource Root
        /// </summary>
        /// <returns>An array of IObjectDef objects</returns>
        private List<IObjectDef> GetAllObjectsOnDisk()
        {
            List<IObjectDef> objDefs = new List<IObjectDef>();
            // Each immediate subdirectory of build/objects is treated as one object, with the
            // folder name used as its UUID.
            string objRoot = System.IO.Path.Combine(m_LocalResourceRoot, "build/objects");
            string[] dirs = Directory.GetDirectories(objRoot);
            foreach (string dir in dirs)
            {
                // The UUID is the folder path minus the root and one separator. For example, root
                // R and folder R\name give name.
                string uuid = dir.Substring(objRoot.Length + 1);
                // Folders whose names do not form a Uuid, or that the object manager fails to
                // load, are skipped silently. Definitions the manager returns as null are skipped
                // as well.
                try
                {
                    IObjectDef objDef = ObjectManager.Instance.GetObject(new Uuid(uuid));
                    if (objDef != null)
                        objDefs.Add(objDef);
                }
                catch
                {
                }
            }
            return objDefs;
        }

        /// <summary>
        /// Gets the ID of an object.
        /// </summary>
        /// <param name="objUID">The Uniqiue ID of the object</param>
        /// <param name="conn">The database connection to get the object from.</param>
        /// <returns></returns>
        private int GetObjectID(Uuid objUID, SQLiteConnection conn)
        {
            int retVal = -1;
            SQLiteCommand cmd = new SQLiteCommand(conn);
            // The UID's text is placed in quotes inside the SQL. The first matching Object row
            // supplies the ID, and -1 means no row matched.
            cmd.CommandText = string.Format("SELECT DISTINCT * FROM Object WHERE UID = '{0}'", objUID.ToString());
            SQLiteDataReader results = cmd.ExecuteReader();
            HomeObjectDBManager.Instance.LogMessage("GetObjectID: " + cmd.CommandText);
            try
            {
                if (results.Read())
                {
                    // The unboxing cast needs ID to come back as an Int32. A read error is logged
                    // and -1 is returned.
                    retVal = (int)results["ID"];
                }
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in GetObjectID: ", ex.Message);
            }
            finally
            {
                HomeObjectDBManager.Instance.LogMessage("GetObjectID: Close Reader");
                results.Close();
                results.Dispose();
            }
            return retVal;
        }

        /// <summary>
        /// Gets the UID of an object
        /// </summary>
        /// <param name="ObjectID">The ID of an object</param>
        /// <param name="conn">The connection to use.</param>
        /// <returns>The objects UID.</returns>
        private string GetObjectUID(int ObjectID, SQLiteConnection conn)
        {
            string retVal = null;
            SQLiteCommand cmd = new SQLiteCommand(conn);
            // The ID is written as a quoted literal; the ID column's integer affinity lets the
            // text 5 compare equal to the stored 5.
            cmd.CommandText = string.Format("SELECT DISTINCT * FROM Object WHERE ID = '{0}'", ObjectID);
            SQLiteDataReader results = cmd.ExecuteReader();
            try
            {
                if (results.Read())
                {
                    // A NULL UID would fail the cast. The error is logged and null is returned.
                    retVal = (string)results["UID"];
                }
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error in GetObjectUID: ", ex.Message);
            }
            finally
            {
                results.Close();
                results.Dispose();
            }
            return retVal;
        }

        /// <summary>
        /// Updates any object records in the database that have changed since the database was last built.
        /// </summary>
        /// <param name="objUID">The UID of the object to update.</param>
        internal void UpdateObjectRecords(Uuid objUID)
        {
            // Refreshes one object's rows from its current definition, all in one transaction so
            // that a failure in any step undoes the others. The steps are its name, header,
            // resource and metadata links, and ODC text.
            SQLiteConnection conn = new SQLiteConnection();
            conn.ConnectionString = m_ConnectionString;
            HomeObjectDBManager.Instance.LogMessage("UpdateObjectRecords: Open Connection");
            conn.Open();
            try
            {
                IObjectDef objDef = ObjectManager.Instance.GetObject(objUID);
                // An object the manager no longer knows is left untouched here.
                // DeleteObjectRecords is what removes rows for deleted objects.
                if (objDef != null)
                {
                    SQLiteTransaction trans = conn.BeginTransaction();
                    try
                    {
                        // These steps only update or append. An object that was never indexed gets
                        // no Object or HeaderComponent row from this path;
                        // InsertAndUpdateObjectRecords creates those.
                        UpdateObject(objDef, conn);
                        UpdateObjectHeader(objDef, conn);
                        UpdateObjectResources(objDef, conn);
                        UpdateObjectMetadata(objDef, conn);
                        UpdateObjectODC(objDef, conn);
                        HomeObjectDBManager.Instance.LogMessage("UpdateObjectRecords: Commit");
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
                HomeObjectDBManager.Instance.LogMessage("UpdateObjectRecords: Close Connection");
                conn.Close();
                conn.Dispose();
            }
        }

        /// <summary>
        /// Updates an Object record with new data.
        /// </summary>
        /// <param name="objDef">The Object definition to commit.</param>
        /// <param name="conn">The connection to use.</param>
        private void UpdateObject(IObjectDef objDef, SQLiteConnection conn)
        {
            // Only the Name column is refreshed, from the header component's name; the inventory
            // and catalogue flags stay as they are. A definition without a header makes header
            // null, the GetData call throws, and the caller's transaction rolls back.
            SQLiteCommand com = new SQLiteCommand(conn);
            ObjectComponent header = objDef.GetComponent("header");
            com.CommandText = string.Format("UPDATE Object SET name = ? WHERE UID= ?");
            com.Parameters.Add(new SQLiteParameter());
            com.Parameters.Add(new SQLiteParameter());
            com.Parameters[0].Value = header.GetData("name");
            com.Parameters[1].Value = objDef.Uuid;
            com.ExecuteNonQuery();
            com.Dispose();
        }

        /// <summary>
        /// Updates an Object's header component record with new data.
        /// </summary>
        /// <param name="objDef">The Object definition to commit.</param>
        /// <param name="conn">The connection to use.</param>
        private void UpdateObjectHeader(IObjectDef objDef, SQLiteConnection conn)
        {
            // Only an existing HeaderComponent row is changed. If the object has none, the UPDATE
            // matches nothing and no row is added.
            int objID = GetObjectID(objDef.Uuid, conn);
            ObjectComponent header = objDef.GetComponent("header");
            SQLiteCommand com = new SQLiteCommand(conn);
            StringBuilder sb = new StringBuilder();
            sb.Append("UPDATE HeaderComponent SET Name = ?,Description = ?, Author = ?, Object_Version = ?");
            sb.AppendFormat(" WHERE ObjectID = {0}", objID);
            // Four placeholders, bound in the order they appear in the SET clause: name,
            // description, author, version.
            for (int i = 0; i < 4; i++)
            {
                com.Parameters.Add(new SQLiteParameter());
            }

            com.Parameters[0].Value = header.GetData("name");
            com.Parameters[1].Value = header.GetData("description");
            com.Parameters[2].Value = header.GetData("author");
            com.Parameters[3].Value = header.GetData("object_version");
            com.CommandText = sb.ToString();
            
            com.ExecuteNonQuery();
            com.Dispose();
        }

        /// <summary>
        /// Inserts one or more resources for an Object Definition into the database,validating that resources that exist in the database havent' changed.
        /// </summary>
        /// <param name="objDef">The Object definition to commit.</param>
        /// <param name="conn">The connection to use.</param>
        private void UpdateObjectResources(IObjectDef objDef, SQLiteConnection conn)
        {
            // Append mode numbers new resources from MAX(ID)+1 and reuses rows that already match
            // by name and path. It also removes this object's links to resources it no longer
            // lists.
            List<IObjectDef> objDefs = new List<IObjectDef>();
            objDefs.Add(objDef);
            InsertAllResourceRecords(objDefs, conn, InsertMode.Append);
        }

        /// <summary>
        /// Inserts Metadata records into the database, validating any metatdata records in the database that haven't changed.
        /// </summary>
        /// <param name="objDef">The Object definition to commit.</param>
        /// <param name="conn">The connection to use.</param>
        private void UpdateObjectMetadata(IObjectDef objDef, SQLiteConnection conn)
        {
            // Works the same way for metadata: shared rows are reused by value and kind, and links
            // to values the object no longer has are removed.
            List<IObjectDef> objDefs = new List<IObjectDef>();
            objDefs.Add(objDef);
            InsertAllMetadataRecords(objDefs, conn, InsertMode.Append);
        }

        /// <summary>
        /// Updates the odc record of an object with new data.
        /// </summary>
        /// <param name="objDef">The Object definition to commit.</param>
        /// <param name="conn">The connection to use.</param>
        private void UpdateObjectODC(IObjectDef objDef, SQLiteConnection conn)
        {
            //get the current language
            string language = CultureInfo.CurrentCulture.Name;

            // The culture name, for example en-GB, selects which ODC language data is written.
            // Without data for that culture the first available entry is used; with none at all,
            // the row is left unchanged.
            SQLiteCommand com = new SQLiteCommand(conn);
            StringBuilder sb = new StringBuilder();
            sb.Append("UPDATE ODC SET Name = ?,Description = ?,Maker = ?, MakerImage = ?, SmallImage = ?,LargeImage = ?, Language = ?");
            // The row is found by UID. An object with no ODC row still has none afterwards,
            // because this method never inserts one.
            sb.AppendFormat(" WHERE UID = '{0}'", objDef.Uuid.ToString());
            for (int i = 0; i <= 7; i++)
            {
                com.Parameters.Add(new SQLiteParameter());
            }
            // The ODC is looked up through ObjectManager by UUID here, whereas InsertAllODCRecords
            // reads it from the definition's Odc property.
            Odc odc = ObjectManager.GetOdc(objDef.Uuid);
            if (odc != null)
            {
                OdcData odcData = odc.GetLanguageData(language);
                if (odcData == null && odc.OdcData.Count > 0)
                {
                    odcData = odc.OdcData[0];
                }
                if (odcData != null)
                {
                    com.Parameters[0].Value = odcData.Name;
                    com.Parameters[1].Value = odcData.Description;
                    com.Parameters[2].Value = odcData.Maker;
                    com.Parameters[3].Value = odcData.MakerImage;
                    com.Parameters[4].Value = odcData.SmallImage;
                    com.Parameters[5].Value = odcData.LargeImage;
                    com.Parameters[6].Value = odcData.Language;
                    com.CommandText = sb.ToString();
                    com.ExecuteNonQuery();
                }
            }
            com.Dispose();


        }
        
        /// <summary>
        /// Deletes an objects recors in the database
        /// </summary>
        /// <param name="objUID">The UID of the object to delete.</param>
        internal void DeleteObjectRecords(string objUID)
        {
            SQLiteConnection conn = new SQLiteConnection();
            conn.ConnectionString = m_ConnectionString;
            conn.Open();
            try
            {


                SQLiteTransaction trans = conn.BeginTransaction();
                try
                {

                    // The numeric ID must be read before the Object row is deleted. The link and
                    // header tables are keyed by it, while the other tables use the UID string.
                    int objID = GetObjectID(new Uuid(objUID), conn);
                    SQLiteCommand com = new SQLiteCommand(conn);
                    com.Parameters.Add(new SQLiteParameter());
                    // The single parameter holds the UID for every UID-keyed DELETE below. The
                    // ID-keyed deletes embed objID in the text instead.
                    com.Parameters[0].Value = objUID;
                    com.CommandText = "DELETE FROM ODC WHERE UID = ?";
                    com.ExecuteNonQuery();
                    //delete the metadata links
                    com.CommandText = string.Format("DELETE FROM Metadata_2_Object WHERE ObjectID = '{0}'", objID);
                    // Only link rows are removed. The shared Metadata and Resource rows remain
                    // until DeleteStaleMetadataRecords and DeleteStaleResourceRecords find them
                    // with nothing linking to them.
                    com.ExecuteNonQuery();
                    //delete the resource links
                    com.CommandText = string.Format("DELETE FROM Resource_2_Object WHERE ObjectID = '{0}'", objID);
                    com.ExecuteNonQuery();
                    //delete the object header
                    com.CommandText = string.Format("DELETE FROM HeaderComponent WHERE ObjectID = '{0}'", objID);
                    com.ExecuteNonQuery();
                    //delete the inventory reference
                    com.CommandText = "DELETE FROM DefaultInventory WHERE UUID = ?";
                    com.ExecuteNonQuery();
                    //delete the catalogue reference
                    com.CommandText = "DELETE FROM ObjectCatalogue WHERE UUID = ?";
                    com.ExecuteNonQuery();
                    //finally safely we can delete the object record
                    com.CommandText = "DELETE FROM OBJECT WHERE UID = ?";
                    com.ExecuteNonQuery();
                    // All seven deletes commit together, and if any fails the rollback keeps every
                    // row for the object. For an unknown UID, objID is -1 and the ID-keyed deletes
                    // simply match nothing.
                    trans.Commit();
                    com.Dispose();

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
                conn.Close();
                conn.Dispose();
            }

        }

        /// <summary>
        /// Adds a new object to the database index via its UID.
        /// </summary>
        /// <remarks>Use this when your modifying objects and creating new ones on the fly, so you don't have to wait for rebuild to end to see the result.</remarks>
        /// <param name="objUID"></param>
        public void AddNewObject(string objUID)
        {
            // Public entry to InsertAndUpdateObjectRecords. It returns nothing and logs failures
            // instead of throwing.
            InsertAndUpdateObjectRecords(objUID);
        }

        /// <summary>
        /// Inserts and Updates records into the database
        /// </summary>
        /// <param name="objUID">The UID of the object to Insert/Update</param>
        internal void InsertAndUpdateObjectRecords(string objUID)
        {

            SQLiteConnection conn = new SQLiteConnection();
            conn.ConnectionString = m_ConnectionString;
            int threadID = AppDomain.GetCurrentThreadId();
            HomeObjectDBManager.Instance.LogMessage("InsertAndUpdateObjectRecords: Open Connection " + threadID);
            conn.Open();
            try
            {
                SQLiteTransaction trans = conn.BeginTransaction();
                try
                {
                    // The manager is created here if missing, reading object definitions from
                    // build/objects under the resource root.
                    if (ObjectManager.Instance == null)
                    {
                        ObjectManager.Create(System.IO.Path.Combine(m_LocalResourceRoot, "build/objects"), m_LocalResourceRoot, System.IO.Path.Combine(m_LocalResourceRoot, "tools/schema"));
                    }
                    // A UID that the manager cannot resolve leaves objDef null, and only the empty
                    // first transaction is committed.
                    IObjectDef objDef = ObjectManager.Instance.GetObject(new Uuid(objUID));
                    if (objDef != null)
                    {
                        List<IObjectDef> objDefs = new List<IObjectDef>();
                        objDefs.Add(objDef);
                        // The Object and header rows are inserted first so that GetObjectID inside
                        // the resource and metadata helpers finds the new ID on this connection
                        // before commit.
                        InsertAllObjectRecords(objDefs, conn);
                        InsertAllResourceRecords(objDefs, conn, InsertMode.Append);
                        InsertAllMetadataRecords(objDefs, conn, InsertMode.Append);
                        // Object, resource and metadata rows are committed before the ODC insert
                        // starts. A failure in the ODC insert therefore rolls back only the ODC
                        // row.
                        trans.Commit();
                        trans.Dispose();
                        trans = conn.BeginTransaction();
                        InsertAllODCRecords(objDefs, conn);
                    }
                    // When no definition was found, this commits the untouched first transaction;
                    // otherwise it commits the ODC transaction.
                    trans.Commit();
                }
                catch (Exception ex)
                {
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
                HomeObjectDBManager.Instance.LogMessage("InsertAndUpdateObjectRecords: Close Connection " + threadID);
                conn.Close();
                conn.Dispose();
            }
        }

        /// <summary>
        /// Deletes any Resource records that exist in the database that aren't valid any more.
        /// </summary>
        internal void DeleteStaleResourceRecords()
        {
            // Removes Resource rows that no Resource_2_Object row references. This is how
            // resources whose links were dropped, by DeleteObjectRecords or by the pruning in
            // InsertAllResourceRecords, finally leave the table.
            SQLiteConnection conn = new SQLiteConnection();
            conn.ConnectionString = m_ConnectionString;
            conn.Open();
            try
            {
                SQLiteTransaction trans = conn.BeginTransaction();
                try
                {
                    // Resources without any link row are selected; each is deleted through a
                    // command of its own while the reader stays open.
                    string GetOrphanedRecords = "SELECT DISTINCT Resource.ID FROM Resource LEFT JOIN Resource_2_Object ON Resource_2_Object.ResourceID = Resource.ID WHERE Resource_2_Object.ResourceID IS NULL";
                    SQLiteCommand com = new SQLiteCommand(conn);
                    com.CommandText = GetOrphanedRecords;
                    SQLiteDataReader results = com.ExecuteReader();
                    try
                    {
                        
                        if (results.HasRows)
                        {
                            foreach (DbDataRecord record in results)
                            {
                                SQLiteCommand delCom = new SQLiteCommand(conn);
                                // Each ID is deleted by a separate command. The ID comes from the
                                // database and is formatted as an int.
                                delCom.CommandText = string.Format("DELETE FROM Resource WHERE ID = {0}", (int)record["ID"]);
                                delCom.ExecuteNonQuery();
                                delCom.Dispose();
                            }
                        }
                        
                    }
                    catch (Exception ex)
                    {
                        // A failure mid-loop is logged, and the deletes already done are still
                        // committed below.
                        HomeObjectDBManager.Instance.LogMessage("Error in DeleteStaleResourceRecords: ", ex.Message);
                    }
                    finally
                    {
                        results.Close();
                        results.Dispose();
                        com.Dispose();
                    }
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
                conn.Close();
                conn.Dispose();
            }
        }

        /// <summary>
        /// Deletes any Metadata records that exist in the database that aren't valid any more.
        /// </summary>
        internal void DeleteStaleMetadataRecords()
        {
            SQLiteConnection conn = new SQLiteConnection();
            conn.ConnectionString = m_ConnectionString;
            conn.Open();
            try
            {
                SQLiteTransaction trans = conn.BeginTransaction();
                try
                {
                    // The LEFT JOIN with IS NULL on the link column keeps only metadata rows that
                    // have no link at all.
                    string GetOrphanedRecords = "SELECT DISTINCT Metadata.ID FROM Metadata LEFT JOIN Metadata_2_Object ON Metadata_2_Object.MetadataID = Metadata.ID WHERE Metadata_2_Object.MetadataID IS NULL";
                    SQLiteCommand com = new SQLiteCommand(conn);
                    com.CommandText = GetOrphanedRecords;
                    SQLiteDataReader results = com.ExecuteReader();
                    try
                    {
                        if (results.HasRows)
                        {
                            foreach (DbDataRecord record in results)
                            {
                                SQLiteCommand delCom = new SQLiteCommand(conn);
                                // Each orphaned metadata row is deleted through a separate command
                                // while the reader over the orphan list stays open on the same
                                // connection.
                                delCom.CommandText = string.Format("DELETE FROM Metadata WHERE ID = {0}", (int)record["ID"]);
                                delCom.ExecuteNonQuery();
                                delCom.Dispose();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // As with resources, a failure mid-loop is logged and the deletes already
                        // made are committed.
                        HomeObjectDBManager.Instance.LogMessage("Error in DeleteStaleMetadataRecords: ", ex.Message);
                    }
                    finally
                    {
                        results.Close();
                        results.Dispose();
                        com.Dispose();
                    }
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
            catch (Exception ex )
            {
                HomeObjectDBManager.Instance.LogMessage("Error in DeleteStaleMetadataRecords: ", ex.Message);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }

        }

        /// <summary>
        /// Inserts Object records into the database
        /// </summary>
        /// <param name="objectDefList">A List of Objects/Object Defs</param>
        /// <param name="conn">The connection to use.</param>
        private void InsertAllObjectRecords(List<IObjectDef> objectDefList, SQLiteConnection conn)
        {

            // New Object and HeaderComponent IDs continue from each table's MAX(ID)+1, or 0 when
            // the table is empty. For example, Object MAX 9 and HeaderComponent MAX 7 with two
            // definitions give objects 10 and 11 with headers 8 and 9.
            SQLiteCommand countCmd = new SQLiteCommand(conn);
            int ObjID = 0;
            int hdrID = 0;
            countCmd.CommandText = "SELECT MAX(ID) FROM Object";
            object countResult = countCmd.ExecuteScalar();
            if (countResult != DBNull.Value)
            {
                ObjID = System.Convert.ToInt32(countResult) + 1;
            }
            countCmd = new SQLiteCommand(conn);
            countCmd.CommandText = "SELECT MAX(ID) FROM HeaderComponent";
            countResult = countCmd.ExecuteScalar();
            if (countResult != DBNull.Value)
            {
                hdrID = System.Convert.ToInt32(countResult) + 1;
            }
            SQLiteCommand cmd = new SQLiteCommand(conn);
            // Five values in table order: ID, UID, Name, InInventory, InCatalogue.
            cmd.CommandText = "INSERT INTO Object VALUES(?,?,?,?,?)";
            cmd.Parameters.Add(new SQLiteParameter());
            cmd.Parameters.Add(new SQLiteParameter());
            cmd.Parameters.Add(new SQLiteParameter());
            cmd.Parameters.Add(new SQLiteParameter());
            cmd.Parameters.Add(new SQLiteParameter());
            SQLiteCommand cmd1 = new SQLiteCommand(conn);
            // Six values: header ID, name, description, author, version, then the owning object's
            // ID.
            cmd1.CommandText = "INSERT INTO HeaderComponent VALUES(?,?,?,?,?,?)";
            for (int i = 0; i < 6; i++)
            {
                cmd1.Parameters.Add(new SQLiteParameter());
            }
            SQLiteParameterCollection mainCmdParams = cmd.Parameters;
            foreach (IObjectDef obj in objectDefList)
            {
                mainCmdParams[0].Value = ObjID;
                mainCmdParams[1].Value = obj.Uuid.ToString();
                // Defaults are set for each object: name None and both flags 0. Rebuild later sets
                // the flags, while InsertAndUpdateObjectRecords leaves them at 0.
                mainCmdParams[2].Value = "None";
                mainCmdParams[3].Value = 0;
                mainCmdParams[4].Value = 0;
                ObjectComponent header = obj.GetComponent("header");
                // An object without a header component gets an Object row named None and no
                // HeaderComponent row. hdrID only advances when a header row is written.
                if (header != null)
                {
                    mainCmdParams[2].Value = header.GetData("name");
                    cmd1.Parameters[0].Value = hdrID++;
                    cmd1.Parameters[1].Value = header.GetData("name");
                    cmd1.Parameters[2].Value = header.GetData("description");
                    cmd1.Parameters[3].Value = header.GetData("author");
                    cmd1.Parameters[4].Value = header.GetData("object_version");
                    // The header row points at ObjID before it is incremented, so it matches the
                    // Object row inserted just below.
                    cmd1.Parameters[5].Value = ObjID;
                    cmd1.ExecuteNonQuery();
                }
                ObjID++;
                // Incrementing ObjID on the line above does not alter the value already bound to
                // the first parameter, so this row still gets the ID its header refers to.
                cmd.ExecuteNonQuery();
            }
            countCmd.Dispose();
            cmd.Dispose();
            cmd1.Dispose();
        }

        /// <summary>
        /// Flags every object record that is listed in the default inventory.
        /// </summary>
        /// <param name="conn">The connection to use.</param>
        private void UpdateObjectRecordsWithInventory(SQLiteConnection conn)
        {
            // Only sets flags to 1. In Rebuild this is enough, because every Object row was just
            // inserted with the flag at 0.
            SQLiteCommand cmd = new SQLiteCommand(conn);
            cmd.CommandText = "UPDATE Object SET InInventory=? WHERE ID = ?";
            cmd.Parameters.Add(new SQLiteParameter());
            cmd.Parameters.Add(new SQLiteParameter());
            string query = "SELECT Object.ID FROM DefaultInventory INNER JOIN Object ON DefaultInventory.UUID = Object.UID";
            // The lookup runs through RunQuery(string) on its own connection, so it sees rows
            // committed by Rebuild's first transaction. The UPDATEs themselves go through conn,
            // inside the second transaction.
            List<DbDataRecord> resultSet = RunQuery(query, null);
            foreach (DbDataRecord record in resultSet)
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
        /// Flags every object record that is listed in the user catalogue.
        /// </summary>
        /// <param name="conn">The connection to use.</param>
        private void UpdateObjectRecordsWithCatalogue(SQLiteConnection conn)
        {
            SQLiteCommand cmd = new SQLiteCommand(conn);
            // Same approach as the inventory flags, driven by ObjectCatalogue and writing
            // InCatalogue.
            cmd.CommandText = "UPDATE Object SET InCatalogue =? WHERE ID = ?";
            cmd.Parameters.Add(new SQLiteParameter());
            cmd.Parameters.Add(new SQLiteParameter());
            string query = "SELECT Object.ID FROM ObjectCatalogue INNER JOIN Object ON ObjectCatalogue.UUID = Object.UID";
            List<DbDataRecord> resultSet = RunQuery(query, null);
            foreach (DbDataRecord record in resultSet)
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
        /// Inserts Odc records in to the database
        /// </summary>
        /// <param name="objDefs">A List of Objects/Object Defs</param>
        /// <param name="conn">The connection to use.</param>
        private void InsertAllODCRecords(List<IObjectDef> objDefs, SQLiteConnection conn)
        {
            // The current culture's name picks the ODC language entry stored for each object.
            string language = CultureInfo.CurrentCulture.Name;
            SQLiteCommand cmd = new SQLiteCommand(conn);
            // Nine placeholders in table order: ID, UID, Name, Description, Maker, MakerImage,
            // SmallImage, LargeImage, Language.
            cmd.CommandText = "INSERT INTO ODC VALUES(?,?,?,?,?,?,?,?,?)";
            for (int i = 0; i <= 8; i++)
            {
                cmd.Parameters.Add(new SQLiteParameter());
            }
            cmd.Parameters.Add(new SQLiteParameter());
            cmd.Parameters.Add(new SQLiteParameter());
            SQLiteCommand cmdCount = new SQLiteCommand(conn);
            // ODC IDs continue from MAX(ID)+1, or 0 for an empty table. Only objects that actually
            // produce a row consume an ID.
            int odcID = 0;
            cmdCount.CommandText = "SELECT MAX(ID) FROM ODC";
            object countResult = cmdCount.ExecuteScalar();
            if (countResult != DBNull.Value)
            {
                odcID = System.Convert.ToInt32(countResult) + 1;
            }
            foreach (IObjectDef objDef in objDefs)
            {
                Uuid objUID = objDef.Uuid;
                Odc odc = objDef.Odc;
                // Objects without ODC data, or whose ODC holds no language entries, get no ODC
                // row.
                if (odc != null)
                {
                    // With culture en-GB and ODC data only in fr-FR, GetLanguageData yields null,
                    // the first entry is used instead, and its own Language value is stored.
                    OdcData odcData = odc.GetLanguageData(language);
                    if (odcData == null && odc.OdcData.Count > 0)
                    {
                        odcData = odc.OdcData[0];
                    }
                    if (odcData != null)
                    {
                        cmd.Parameters[0].Value = odcID++;
                        cmd.Parameters[1].Value = objUID.ToString();
                        cmd.Parameters[2].Value = odcData.Name;
                        cmd.Parameters[3].Value = odcData.Description;
                        cmd.Parameters[4].Value = odcData.Maker;
                        cmd.Parameters[5].Value = odcData.MakerImage;
                        cmd.Parameters[6].Value = odcData.SmallImage;
                        cmd.Parameters[7].Value = odcData.LargeImage;
                        cmd.Parameters[8].Value = odcData.Language;
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            cmd.Dispose();
        }

        /// <summary>
        /// Inserts Resource records into the database.
        /// </summary>
        /// <param name="objectDefList">A List of Objects/Object Defs</param>
        /// <param name="conn">The Connection to use.</param>
        /// <param name="insertMode">The way in which to insert the records: Overwrite or append</param>
        private void InsertAllResourceRecords(List<IObjectDef> objectDefList, SQLiteConnection conn, InsertMode insertMode)
        {
            // Builds resource rows for each definition and brings that object's link rows in line
            // with it. Resources are shared rows identified by name and file path, and each object
            // ends up linked to the resources it currently lists.
            SQLiteCommand cmd = new SQLiteCommand(conn);
            SQLiteParameter idPrm = new SQLiteParameter();
            SQLiteParameter namePrm = new SQLiteParameter();
            SQLiteParameter pathPrm = new SQLiteParameter();
            SQLiteParameter typePrm = new SQLiteParameter();
            cmd.CommandText = "INSERT INTO Resource VALUES(?,?,?,?)";
            // The four parameters are kept in locals so each new resource can be bound directly
            // without indexing the collection.
            cmd.Parameters.Add(idPrm);
            cmd.Parameters.Add(namePrm);
            cmd.Parameters.Add(pathPrm);
            cmd.Parameters.Add(typePrm);
            int rsetID = 0;
            int currentIDcount = 0;
            // Append continues after the largest existing ID, so MAX(ID) 12 numbers the next new
            // resource 13. Overwrite starts at 0 and relies on the Resource table having just been
            // emptied, as Rebuild does.
            if (insertMode == InsertMode.Append)
            {
                SQLiteCommand countCmd = new SQLiteCommand(conn);
                countCmd.CommandText = "SELECT MAX(ID) FROM Resource";
                object maxID = countCmd.ExecuteScalar();
                if (maxID.GetType() != typeof(DBNull))
                {
                    currentIDcount = System.Convert.ToInt32(maxID)+1;
                }
                else
                {
                    currentIDcount = 0;
                }
            }
            {
                SQLiteCommand comGetID = new SQLiteCommand(conn);
                SQLiteCommand cmdLinkResource = new SQLiteCommand(conn);
                cmdLinkResource.Parameters.Add(new SQLiteParameter());
                cmdLinkResource.Parameters.Add(new SQLiteParameter());
                cmdLinkResource.CommandText = "INSERT INTO Resource_2_Object VALUES(?,?)";
                foreach (IObjectDef objDef in objectDefList)
                {

                    // objID is -1 when the object has no Object row. Its resources are still
                    // inserted but not linked.
                    int objID = GetObjectID(objDef.Uuid, conn);
                    List<int> validLocalResourceIDS = new List<int>();
                    foreach (ObjectLocalResource localResource in objDef.LocalResources)
                    {
                            // An existing row is matched on Name and file path only. A changed
                            // Type for the same name and path reuses the old row without updating
                            // its Type.
                            comGetID.CommandText = "SELECT * FROM Resource WHERE Name = ? AND Path= ?";
                            comGetID.Parameters.Clear();
                            comGetID.Parameters.Add(new SQLiteParameter());
                            comGetID.Parameters.Add(new SQLiteParameter());
                            comGetID.Parameters[0].Value = localResource.Name;
                            comGetID.Parameters[1].Value = localResource.File;
                            SQLiteDataReader getID = comGetID.ExecuteReader();
                            try
                            {
                                
                                // Read returning false means no row matched, so a new resource row
                                // takes the next ID.
                                if (!getID.Read())
                                {
                                    rsetID = currentIDcount;
                                    idPrm.Value = rsetID;
                                    namePrm.Value = localResource.Name;
                                    typePrm.Value = localResource.Type;
                                    pathPrm.Value = localResource.File;
                                    cmd.ExecuteNonQuery();

                                    currentIDcount++;
                                }
                                else
                                {
                                    // Otherwise the existing row's ID is reused, which lets
                                    // several objects share one resource row.
                                    rsetID = (int)getID["ID"];
                                }
                            }
                            catch (SystemException ex)
                            {
                                HomeObjectDBManager.Instance.LogMessage("Error in InsertAllResourceRecords: ", ex.Message);
                            }
                            finally
                            {
                                getID.Close();
                            }
                            //find out whether we have added this one to this objects existing resources valid list
                            if (!validLocalResourceIDS.Contains(rsetID))
                            {
                                //add it to the list of valid resources
                                validLocalResourceIDS.Add(rsetID);
                            }
                            //if the objectID is valid(non negative)
                            if (objID >= 0)
                            {
                                //find out whether the object already has this resource
                                comGetID.Parameters.Clear();
                                // The link check embeds both IDs in the text, after clearing the
                                // parameters left from the name lookup. A link is added only when
                                // absent, so repeated updates do not duplicate it.
                                comGetID.CommandText = string.Format("SELECT * FROM Resource_2_Object WHERE ObjectID = \"{0}\" AND ResourceID ='{1}'", objID, rsetID);
                                getID = comGetID.ExecuteReader();
                                try
                                {
                                    if (!getID.HasRows)
                                    {
                                        cmdLinkResource.Parameters[0].Value = objID;
                                        cmdLinkResource.Parameters[1].Value = rsetID;
                                        cmdLinkResource.ExecuteNonQuery();
                                    }
                                }
                                catch (SystemException ex)
                                {
                                    HomeObjectDBManager.Instance.LogMessage("Error in InsertAllResourceRecords: ", ex.Message);
                                }
                                finally
                                {
                                    getID.Close();
                                }
                            }
                        
                    }
                    //now remove any other invalid resources for this object
                    List<HomeObjectResource> existingResources = FindResourcesForObject(objID);
                    // The existing links come from a separate connection and show only what was
                    // committed. Links added above in this transaction are valid anyway, so only
                    // older links to resources the definition no longer lists get removed.
                    SQLiteCommand comDelObjRset = new SQLiteCommand(conn);
                    foreach (HomeObjectResource objRset in existingResources)
                    {
                        // For example, an object linked to resources 3 and 7 whose definition now
                        // yields only 3 loses its link to 7. Resource 7 itself stays until
                        // DeleteStaleResourceRecords finds it unlinked.
                        if (!validLocalResourceIDS.Contains(objRset.ID))
                        {
                            // Only this object's link to the dropped resource is deleted.
                            comDelObjRset.CommandText = "DELETE FROM Resource_2_Object WHERE ObjectID = ? AND ResourceID = ?";
                            comDelObjRset.Parameters.Clear();
                            comDelObjRset.Parameters.AddWithValue(null, objID);
                            comDelObjRset.Parameters.AddWithValue(null, objRset.ID);
                            comDelObjRset.ExecuteNonQuery();
                        }
                    }
                }
                
            }
            
        }

        /// <summary>
        /// Inserts Metadata records into the database.
        /// </summary>
        /// <param name="objectDefList">A List of Objects/Object Defs</param>
        /// <param name="conn">The Connection to use.</param>
        /// <param name="insertMode">The way in which to insert the records: Overwrite or append</param>
        private void InsertAllMetadataRecords(List<IObjectDef> objectDefList, SQLiteConnection conn, InsertMode insertMode)
        {
            SQLiteCommand cmd = new SQLiteCommand(conn);
            SQLiteCommand cmdLinkMetadata = new SQLiteCommand(conn);
            SQLiteCommand comGetID = new SQLiteCommand(conn);
            // Columns are ID, Name, Type. Name receives the item's value and Type the item's name,
            // so Type groups values by kind.
            cmd.CommandText = "INSERT INTO MetaData VALUES(?,?,?)";
            cmd.Parameters.Add(new SQLiteParameter());
            cmd.Parameters.Add(new SQLiteParameter());
            cmd.Parameters.Add(new SQLiteParameter());
            cmdLinkMetadata.Parameters.Add(new SQLiteParameter());
            cmdLinkMetadata.Parameters.Add(new SQLiteParameter());
            cmdLinkMetadata.CommandText = "INSERT INTO MetaData_2_Object VALUES(?,?)";
            int metaDataID = 0;
            int currentIDcount = 0;
            // Same numbering rule as resources: Append continues after MAX(ID), Overwrite counts
            // from 0 in a table just emptied.
            if (insertMode == InsertMode.Append)
            {
                SQLiteCommand countCmd = new SQLiteCommand(conn);
                countCmd.CommandText = "SELECT MAX(ID) FROM Metadata";
                object maxID = countCmd.ExecuteScalar();
                if (maxID.GetType() != typeof(DBNull))
                {
                    currentIDcount = System.Convert.ToInt32(maxID)+1;
                }
                else
                {
                    currentIDcount = 0;
                }
            }
            
            foreach (IObjectDef objDef in objectDefList)
            {
                int objID = GetObjectID(objDef.Uuid, conn);
                List<int> validExistingMetadata = new List<int>();
                foreach (ObjectMetadataItem item in objDef.Metadata.All)
                {
                    // Double quotes in a value are replaced by two single quotes before lookup and
                    // storage. The replacement is written back into the definition's item, so the
                    // in-memory value changes too; a value of 12" is stored as 12''.
                    if (item.Value.Contains("\""))
                    {
                        item.Value = item.Value.Replace("\"", "''");
                    }
                    // One metadata row is shared by every object with the same value and kind. For
                    // example, two objects with colour=red both link to a single row whose Name is
                    // red and Type colour.
                    comGetID.CommandText = "SELECT * FROM Metadata WHERE Name = ? AND Type= ?";
                    comGetID.Parameters.Clear();
                    comGetID.Parameters.Add(new SQLiteParameter());
                    comGetID.Parameters.Add(new SQLiteParameter());
                    comGetID.Parameters[0].Value = item.Value;
                    comGetID.Parameters[1].Value = item.Name;
                    SQLiteDataReader getID = comGetID.ExecuteReader();
                    try
                    {
                        if (!getID.Read())
                        {
                            metaDataID = currentIDcount;
                            cmd.Parameters[0].Value = metaDataID;
                            cmd.Parameters[1].Value = item.Value;
                            cmd.Parameters[2].Value = item.Name;
                            cmd.ExecuteNonQuery();
                            currentIDcount++;

                        }
                        else
                        {
                            metaDataID = (int)getID["ID"];
                        }
                    }
                    catch (Exception ex)
                    {
                        HomeObjectDBManager.Instance.LogMessage("Error in InsertAllMetadataRecords: ", ex.Message);
                    }
                    finally
                    {
                        getID.Close();
                    }
                    //add this to our list of 'valid' matadata
                    if (!validExistingMetadata.Contains(metaDataID))
                    {
                        validExistingMetadata.Add(metaDataID);
                    }
                    comGetID.Parameters.Clear();
                    // The link test embeds both IDs and adds the link only when missing, so
                    // running an update twice leaves one link per value.
                    comGetID.CommandText = string.Format("SELECT * FROM Metadata_2_Object WHERE ObjectID = \"{0}\" AND MetadataID ='{1}'", objID, metaDataID);
                    getID = comGetID.ExecuteReader();
                    try
                    {
                        if (!getID.HasRows)
                        {
                            cmdLinkMetadata.Parameters[0].Value = objID;
                            cmdLinkMetadata.Parameters[1].Value = metaDataID;
                            cmdLinkMetadata.ExecuteNonQuery();
                        }
                    }
                    catch (SystemException ex)
                    {
                        HomeObjectDBManager.Instance.LogMessage("Error in InsertAllMetadataRecords: ", ex.Message);
                    }
                    finally
                    {
                        getID.Close();
                    }

                }
                // As with resources, existing links come from a separate connection and show only
                // committed rows. Links to values no longer present are dropped, while the
                // Metadata rows remain for DeleteStaleMetadataRecords.
                List<HomeMetadata> existingMetadata = FindMetadataForObject(objID);
                SQLiteCommand comDelObjMd = new SQLiteCommand(conn);
                foreach (HomeMetadata md in existingMetadata)
                {
                    if (!validExistingMetadata.Contains(md.ID))
                    {
                        // Only this object's link to the dropped metadata value is deleted.
                        comDelObjMd.CommandText = "DELETE FROM Metadata_2_Object WHERE ObjectID = ? AND MetadataID = ?";
                        comDelObjMd.Parameters.Clear();
                        comDelObjMd.Parameters.AddWithValue(null, objID);
                        comDelObjMd.Parameters.AddWithValue(null, md.ID);
                        comDelObjMd.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Adds the default inventory to the database.
        /// </summary>
        /// <param name="conn">The connection to use.</param>
        private void InsertAllDefaultInventoryRecords(SQLiteConnection conn)
        {
            // IDs start at 0 without consulting MAX(ID), so this is only used after
            // DeleteAllRecords has emptied DefaultInventory.
            SQLiteCommand cmd = new SQLiteCommand(conn);
            cmd.CommandText = "INSERT INTO DefaultInventory VALUES(?,?)";
            cmd.Parameters.Add(new SQLiteParameter());
            cmd.Parameters.Add(new SQLiteParameter());
            // The default inventory is loaded from the local resource root. Each item's UUID
            // becomes one row, duplicates included.
            Inventory.Inventory defaultInventory = Inventory.Inventory.CreateFromLocalType(m_LocalResourceRoot, Inventory.LocalInventoryType.Default);
            int defInventoryID = 0;
            foreach (Inventory.InventoryItem item in defaultInventory.Items)
            {
                cmd.Parameters[0].Value = defInventoryID++;
                cmd.Parameters[1].Value = item.UUID;
                cmd.ExecuteNonQuery();
            }
        }
        
        /// <summary>
        /// Adds the default catalogue to the database.
        /// </summary>
        /// <param name="conn">The connection to use.</param>
        private void InsertAllCatalogueRecords(SQLiteConnection conn)
        {
            // Catalogue rows are numbered from 0 as well, relying on ObjectCatalogue having just
            // been emptied.
            SQLiteCommand cmd = new SQLiteCommand(conn);
            cmd.CommandText = "INSERT INTO ObjectCatalogue VALUES(?,?)";
            cmd.Parameters.Add(new SQLiteParameter());
            cmd.Parameters.Add(new SQLiteParameter());
            // Each UUID in the local catalogue becomes one row, stored in its string form.
            ObjectCatalogue catalogue = ObjectCatalogue.CreateFromLocalType(m_LocalResourceRoot);
            int catalogueID = 0;
            foreach (Uuid item in catalogue.Entries)
            {
                cmd.Parameters[0].Value = catalogueID++;
                cmd.Parameters[1].Value = item.ToString();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes all records in the database.
        /// </summary>
        /// <param name="conn">The connection to use.</param>
        private void DeleteAllRecords(SQLiteConnection conn)
        {
            // All nine tables are emptied in one transaction that commits on its own. A failure
            // rolls every delete back and is logged, and the caller carries on regardless.
            SQLiteTransaction trans = conn.BeginTransaction();
            try
            {
                SQLiteCommand com = new SQLiteCommand(conn);
                
                com.CommandText = "DELETE  FROM Object";
                com.ExecuteNonQuery();
                com.CommandText = "DELETE FROM Resource";
                com.ExecuteNonQuery();
                com.CommandText = "DELETE FROM Metadata";
                com.ExecuteNonQuery();
                com.CommandText = "DELETE FROM Resource_2_Object";
                com.ExecuteNonQuery();
                com.CommandText = "DELETE FROM Metadata_2_Object";
                com.ExecuteNonQuery();
                com.CommandText = "DELETE FROM HeaderComponent";
                com.ExecuteNonQuery();
                com.CommandText = "DELETE FROM DefaultInventory";
                com.ExecuteNonQuery();
                com.CommandText = "DELETE FROM ObjectCatalogue";
                com.ExecuteNonQuery();
                com.CommandText = "DELETE FROM ODC";
                com.ExecuteNonQuery();
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                HomeObjectDBManager.Instance.LogMessage("Error in ObjectInDefaultInventory: ", ex.Message);
            }
        }

        /// <summary>
        /// Creates the database tables for the object database.
        /// </summary>
        /// <param name="connection">The connection to use.</param>
        private void CreateObjectDBTables(SQLiteConnection connection)
        {
            // IF NOT EXISTS leaves existing tables and rows alone. A table that already exists
            // with a different definition is not altered, and ValidateDatabaseFormat still rejects
            // the file.
            SQLiteTransaction trans = connection.BeginTransaction();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(connection);
                cmd.CommandText = "CREATE TABLE IF NOT EXISTS Object(ID int CONSTRAINT pkey PRIMARY KEY, UID text, Name text, InInventory int, InCatalogue int)";
                // Each statement swallows its own error so that one failing CREATE does not stop
                // the rest. The surrounding transaction still commits whatever succeeded.
                try { cmd.ExecuteNonQuery(); }
                catch  {  }

                cmd.CommandText = "CREATE TABLE IF NOT EXISTS Resource(ID int  CONSTRAINT pkey PRIMARY KEY,Name text, Path text, Type text)";
                try { cmd.ExecuteNonQuery(); }
                catch {  }

                cmd.CommandText = "CREATE TABLE IF NOT EXISTS Resource_2_Object(ObjectID int,ResourceID int)";
                try { cmd.ExecuteNonQuery(); }
                catch { }

                cmd.CommandText = "CREATE TABLE IF NOT EXISTS Metadata(ID int CONSTRAINT pkey PRIMARY KEY,Name text,Type text)";
                try { cmd.ExecuteNonQuery(); }
                catch { }

                cmd.CommandText = "CREATE TABLE IF NOT EXISTS Metadata_2_Object(ObjectID int, MetadataID int)";
                try { cmd.ExecuteNonQuery(); }
                catch {}

                cmd.CommandText = "CREATE TABLE IF NOT EXISTS HeaderComponent(ID int CONSTRAINT pkey PRIMARY KEY, Name text, Description text, Author text, Object_Version text, ObjectID int)";
                try { cmd.ExecuteNonQuery(); }
                catch {  }

                cmd.CommandText = "CREATE TABLE IF NOT EXISTS DefaultInventory(ID int CONSTRAINT pkey PRIMARY KEY, UUID text)";
                try { cmd.ExecuteNonQuery(); }
                catch {  }

                cmd.CommandText = "CREATE TABLE IF NOT EXISTS ObjectCatalogue(ID int CONSTRAINT pkey PRIMARY KEY, UUID text)";
                try { cmd.ExecuteNonQuery(); }
                catch {  }

                // The ODC statement is assembled from two parts. Their concatenation must equal
                // the ODC text that ValidateDatabaseFormat expects, commas and spaces included.
                StringBuilder sb = new StringBuilder();
                sb.Append("CREATE TABLE IF NOT EXISTS ODC(ID int CONSTRAINT pkey PRIMARY KEY,UID text");
                sb.Append(",Name text,Description text,Maker text,MakerImage text,SmallImage text,LargeImage text,Language text)");
                cmd.CommandText = sb.ToString();
                try { cmd.ExecuteNonQuery(); }
                catch {  }
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                HomeObjectDBManager.Instance.LogMessage("Error in ObjectInDefaultInventory: ", ex.Message);
            }
        }
        /// <summary>
        /// Callback that runs when the database rebuild completes.
        /// </summary>
        /// <param name="ar"></param>
        private void DBRebuildComplete(IAsyncResult ar)
        {
            // Runs on the worker thread when Rebuild ends. The async state is the delegate
            // RebuildAsync started, which must be ended with EndInvoke.
            MethodInvokeDelegate d = (MethodInvokeDelegate)ar.AsyncState;
            // EndInvoke rethrows any exception from Rebuild on this worker thread. It is logged
            // and the completion event is still posted.
            try
            {
                d.EndInvoke(ar);
            }
            catch (Exception ex)
            {
                HomeObjectDBManager.Instance.LogMessage("Error rebuilding database: {0}", ex.Message);
            }
            // Invoke the progress complete event on the thread attached to calling thread
            SendOrPostCallback sendOrPostCallback;
            // The handler is posted through the AsyncOperation created in RebuildAsync, so
            // OnDBRebuildComplete runs on the caller's synchronization context, such as a UI
            // thread, and the operation is finished. It is raised even after a failed rebuild,
            // with the same message.
            sendOrPostCallback = delegate(object state)
            {
                if (OnDBRebuildComplete != null)
                {
                    OnDBRebuildComplete(this, new HomeObjectDBRebuildEventArgs("DB Rebuild Complete"));
                }
            };
            m_AsyncOp.PostOperationCompleted(sendOrPostCallback, null);
        }

        /// <summary>
        /// Calls the RebuildProgress event based on the current progress status
        /// </summary>
        /// <param name="msg">A string which represents the current operation.</param>
        private void FireProgressMessage(string msg)
        {
            // Raised synchronously on the thread running Rebuild. Unlike the completion event it
            // is not posted through m_AsyncOp, so under RebuildAsync the handlers run on a worker
            // thread.
            if (OnDBRebuildProgress != null)
            {
                OnDBRebuildProgress(this, new HomeObjectDBRebuildEventArgs(msg));
            }
        }

        /// <summary>
        /// Creates an Object from a SQLite record
        /// </summary>
        /// <param name="record">The SQLite record</param>
        /// <returns>A HomeObject built from the DbData record</returns>
        private HomeObject CreateObjectFromRecord(DbDataRecord record)
        {
            // ID and both flags are unboxed to int, so those columns must come back as Int32 and
            // not be NULL. UID and Name use ToString, which turns NULL into an empty string.
            int ObjID = (int)record["ID"];
            string ObjUID = record["UID"].ToString();
            string ObjName = record["Name"].ToString();
            int ObjInInventory = (int)record["InInventory"];
            int ObjInCatalogue = (int)record["InCatalogue"];
            return new HomeObject(ObjID, ObjUID, ObjName, ObjInInventory, ObjInCatalogue);
        }

        /// <summary>
        /// Creates an Odc from a SQLite record
        /// </summary>
        /// <param name="record">The SQLite record</param>
        /// <returns>A HomeOdcData built from the DbData record</returns>
        private HomeOdcData CreateOdcFromRecord(DbDataRecord record)
        {
            // Only the ID is unboxed. Every text field uses ToString, so missing values become
            // empty strings, including a missing name.
            int OdcID = (int)record["ID"];
            string OdcUID = record["UID"].ToString();
            string OdcName = record["Name"].ToString();
            string OdcLanguage = record["Language"].ToString();
            HomeOdcData odc = new HomeOdcData(OdcID, OdcUID, OdcName, OdcLanguage);
            odc.SmallImagePath = record["SmallImage"].ToString();
            odc.LargeImagePath = record["LargeImage"].ToString();
            odc.MakerImagePath = record["MakerImage"].ToString();
            odc.Maker = record["Maker"].ToString();
            return odc;
        }

        /// <summary>
        /// Creates a List of HomeObject from a List of DbData records
        /// </summary>
        /// <param name="recordSet">The List of DbDataRecords to iterate over</param>
        /// <returns>A List of HomeObject objects built from the DbData records.</returns>
        private List<HomeObject> CreateObjectListFromRecords(List<DbDataRecord> recordSet)
        {
            // Order follows the records as the query returned them, and an empty record list gives
            // an empty list. A record that fails conversion throws out of this method.
            List<HomeObject> RetVal = new List<HomeObject>();
            foreach (DbDataRecord record in recordSet)
            {
                RetVal.Add(CreateObjectFromRecord(record));
            }
            return RetVal;
        }

        /// <summary>
        /// Creates a List of HomeOdcData from a List of DbData Records
        /// </summary>
        /// <param name="recordSet">The List of DbDataRecords to iterate over</param>
        /// <returns>A List of HomeOdcData objects built from the DbData records.</returns>
        private List<HomeOdcData> CreateOdcListFromRecords(List<DbDataRecord> recordSet)
        {
            // Same mapping for ODC records, one HomeOdcData per record in query order.
            List<HomeOdcData> RetVal = new List<HomeOdcData>();
            foreach (DbDataRecord record in recordSet)
            {
                RetVal.Add(CreateOdcFromRecord(record));
            }
            return RetVal;
        }
    }
}
