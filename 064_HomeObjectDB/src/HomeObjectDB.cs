/*
 * Keeps a SQLite index of the object definitions stored under a local resource root. The index
 * holds object and header rows, resources, metadata, ODC language data, and default inventory and
 * catalogue membership. Rebuild empties every table and fills them again from the object manager,
 * the character inventory and the local catalogue, using two transactions. RebuildAsync runs the
 * same work on a worker thread and raises completion on the caller's context. Single-object
 * maintenance (AddNewObject, UpdateObjectRecords, DeleteObjectRecords) reuses the same insert
 * helpers in Append mode. Reads go through RunQuery, which opens its own connection per call and
 * raises OnSearchComplete, and the create helpers turn its rows into HomeObject or HomeOdcData.
 * Primary keys are computed in code as MAX(ID)+1 rather than assigned by SQLite.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Text;
using System.Threading;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Home.ObjEd;

namespace Home.ObjectDB
{
    /// <summary>
    /// Instances come only from the internal constructor shown at the end. Each operation builds a
    /// new SQLiteConnection from m_ConnectionString, so no connection or transaction is kept
    /// between calls.
    /// </summary>
    public class HomeObjectDB
    {
        /// <summary>
        /// Starts Rebuild on a thread-pool thread through delegate BeginInvoke and returns at once.
        /// Progress events then arrive on that worker thread, while the final OnDBRebuildComplete
        /// is marshalled back by DBRebuildComplete through m_AsyncOp.
        /// </summary>
        public void RebuildAsync()
        {
            // CreateOperation(null) captures the calling thread's SynchronizationContext. When
            // called from a UI thread, the completion callback is posted back to that thread; with
            // no context it runs on the thread pool.
            m_AsyncOp = AsyncOperationManager.CreateOperation(null);
            MethodInvokeDelegate dlgt = new MethodInvokeDelegate(this.Rebuild);
            // The delegate instance is passed as the async state because DBRebuildComplete needs
            // that same delegate to call EndInvoke and collect any exception Rebuild threw.
            dlgt.BeginInvoke(new AsyncCallback(this.DBRebuildComplete), dlgt);
        } // Rebuild Async

        /// <summary>
        /// The object definitions are read from disk before the database is touched. Because of
        /// that, a failure while listing the objects folder leaves the existing rows in place. The
        /// work then runs as a wipe, then one transaction for base rows, then a second transaction
        /// for rows that depend on committed object rows.
        /// </summary>
        public void Rebuild()
        {
            
            try
            {
                FireProgressMessage("Fetching all local objects");
                // A missing build/objects folder makes Directory.GetDirectories throw out of
                // Rebuild. Folders whose object fails to load are skipped silently inside
                // GetAllObjectsOnDisk.
                List<IObjectDef> ObjectDefList = GetAllObjectsOnDisk();

                SQLiteConnection connection = new SQLiteConnection(m_ConnectionString);
                connection.Open();

                // DeleteAllRecords opens and commits its own transaction. The wipe is therefore
                // permanent before any of the inserts below begin.
                FireProgressMessage("Deleting all current records");

                //Drop all Rows Before Continuing
                DeleteAllRecords(connection);

                // The order inside this transaction matters. The resource and metadata helpers
                // look up each object's numeric ID by UID on this connection, so the Object rows
                // must be inserted first.
                SQLiteTransaction transaction = connection.BeginTransaction();                

                FireProgressMessage("Inserting all object records");
                InsertAllObjectRecords(ObjectDefList, connection);

                FireProgressMessage("Inserting all resource records");
                // Overwrite mode starts resource IDs at 0 instead of MAX(ID)+1. That depends on
                // the Resource table having just been emptied above; the same applies to the
                // metadata call below.
                InsertAllResourceRecords(ObjectDefList, connection, InsertMode.Overwrite);

                FireProgressMessage("Inserting all metadata records");
                InsertAllMetadataRecords(ObjectDefList, connection, InsertMode.Overwrite);

                FireProgressMessage("Inserting all inventory records");
                // Inventory and catalogue rows are numbered from 0 by their helpers, which
                // likewise depends on their tables being empty at this point.
                InsertAllDefaultInventoryRecords(connection);

                FireProgressMessage("Inserting all catalogue records");
                InsertAllCatalogueRecords(connection);
                
                // Committing here matters because the inventory and catalogue flag updates read
                // their joins through RunQuery, which uses a separate connection and sees only
                // committed rows.
                transaction.Commit();

                //Need to be in a seperate transaction as relies on object records being present
                transaction = connection.BeginTransaction();
                //And update inventory and catalogue data
                
                FireProgressMessage("Inserting ODC records");                
                // ODC IDs continue from MAX(ID)+1 of the ODC table. That table is empty after the
                // wipe, so the first ODC row gets ID 0.
                InsertAllODCRecords(ObjectDefList, connection);

                FireProgressMessage("Updating inventory items");
                // Every Object row was inserted with InInventory 0. This step sets the flag to 1
                // for each object whose UID appears in DefaultInventory; the catalogue step below
                // does the same with InCatalogue.
                UpdateObjectRecordsWithInventory(connection);

                FireProgressMessage("Updating catalogue items");
                UpdateObjectRecordsWithCatalogue(connection);
                transaction.Commit();
                connection.Close();                
            }
            catch (Exception err)
            {
                throw err;
            }
        
        } // Rebuild
       
        /// <summary>
        /// Every CREATE uses IF NOT EXISTS, so calling this against an existing database leaves its
        /// tables and rows as they are. With the default connection options, opening a path that
        /// does not exist yet creates an empty database file.
        /// </summary>
        public void CreateDB()
        {
            //Create Connection
            SQLiteConnection connection = new SQLiteConnection(m_ConnectionString);
            connection.Open();

            //Create Object DB Tables
            CreateObjectDBTables(connection);

            connection.Close();
        
        } // CreateDB

        /// <summary>
        /// Each header column that comes back as DBNull is replaced with a fixed placeholder
        /// string. The returned HomeObjectHeader therefore holds a non-null text for name,
        /// description, author and version.
        /// </summary>
        public HomeObjectHeader GetHeaderForObject(int ObjectID)
        {
            HomeObjectHeader theRecord = null;

            // Create connection
            SQLiteConnection connection = new SQLiteConnection(m_ConnectionString);
            connection.Open();

            //Create Command and Ececute to find Object header
            SQLiteCommand command = new SQLiteCommand(connection);
            // ObjectID is an int, so formatting it straight into the SQL text produces a plain
            // numeric literal.
            command.CommandText = string.Format("SELECT DISTINCT * FROM HeaderComponent WHERE ObjectID = {0}", ObjectID);
            SQLiteDataReader reader = command.ExecuteReader();

            string sName = "None";
            if( reader["Name"].GetType() != typeof(DBNull))
                sName = (string)reader["Name"];

            string sDesc = "No description";
            if( reader["Description"].GetType() != typeof(DBNull))
                sDesc = (string)reader["Description"];

            string sAuthor = "No Author";
            if( reader["Author"].GetType() != typeof(DBNull))
                sAuthor = (string)reader["Author"];

            string sVersion = "No Version";
            if( reader["Object_Version"].GetType() != typeof(DBNull))
                sVersion = (string)reader["Object_Version"];

            theRecord = new HomeObjectHeader(sName, sDesc, sAuthor, sVersion);
            
            //Clean Up
            reader.Close();
            connection.Close();
               
            //Get THE Object you bault!
            return theRecord;

        } // GetHeaderForObject

        /// <summary>
        /// Returns null when no Object row has this ID, because GetObjectUID leaves its result
        /// unset when the reader has no rows.
        /// </summary>
        public string GetUIDForObject(int ObjectID)
        {
            //Create Connection
            SQLiteConnection connection = new SQLiteConnection(m_ConnectionString);
            connection.Open();

            string UID = GetObjectUID(ObjectID, connection);

            connection.Close();

            return UID;

        } // GetUIDForObject

        /// <summary>
        /// The string is wrapped in a Uuid and compared in its ToString form. That is the same form
        /// InsertAllObjectRecords writes, so a lookup matches only a UID text in that format. The
        /// method returns -1 when no row matches.
        /// </summary>
        public int GetIDForObject(string ObjectUID)
        {
            //Create Connection
            SQLiteConnection connection = new SQLiteConnection(m_ConnectionString);
            connection.Open();

            int id = GetObjectID(new Uuid(ObjectUID), connection);

            connection.Close();

            return id;
        }

        /// <summary>
        /// All three of Name, Path and Type must match, and the method returns -1 when none does.
        /// The insert helper treats a resource as existing on Name and Path alone, so two resources
        /// differing only in Type share one row.
        /// </summary>
        public int GetResourceID(HomeObjectResource resource)
        {
            int id = -1;

            // Create connection
            SQLiteConnection connection = new SQLiteConnection(m_ConnectionString);
            connection.Open();

            //Create Command and Ececute to find resource id
            SQLiteCommand command = new SQLiteCommand(connection);
            command.CommandText = "SELECT DISTINCT Resource.ID FROM Resource WHERE Resource.Name = @name AND Resource.Path = @path AND Resource.Type = @type";
            command.Parameters.AddWithValue("@name", resource.Name);
            command.Parameters.AddWithValue("@path", resource.Path);
            command.Parameters.AddWithValue("@type", resource.Type);

            SQLiteDataReader reader = command.ExecuteReader();

            if (reader.HasRows)
            {
                id = Convert.ToInt32(reader["ID"]);
            }

            //Clean Up
            reader.Close();
            connection.Close();

            return id;
        } // GetResourceID

        /// <summary>
        /// Joins ODC to Object through the UID so that a numeric object ID can select an ODC row.
        /// It returns null when the object has no ODC row, for example when it had no language data
        /// for the culture in use at import.
        /// </summary>
        public HomeOdcData GetOdcDataForObject(int ObjectID)
        {
            HomeOdcData theRecord = null;

            List<DbDataRecord> recordSet = new List<DbDataRecord>();

            //Query to get object 
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("SELECT ODC.* FROM ODC INNER JOIN Object ON Object.UID = ODC.UID WHERE Object.ID = {0}", ObjectID);

            recordSet = RunQuery(sb.ToString(), null);

            //Only the first record is used
            if (recordSet.Count > 0)
            {
                DbDataRecord r = recordSet[0];

                // The (int) cast works because the ODC ID column is declared int, which the SQLite
                // provider returns as Int32.
                theRecord = new HomeOdcData((int)r["ID"]);

                //UID, Name, Lang
                theRecord.UID = r["UID"].ToString();
                theRecord.Name = r["Name"].ToString();
                theRecord.Language = r["Language"].ToString();

                //Additional
                theRecord.Maker = r["Maker"].ToString();
                // ToString turns a NULL column (DBNull) into an empty string, so missing maker or
                // image paths come back as "" rather than null.
                theRecord.MakerImagePath = r["MakerImage"].ToString();
                theRecord.SmallImagePath = r["SmallImage"].ToString();
                theRecord.LargeImagePath = r["LargeImage"].ToString();
                theRecord.Description = r["Description"].ToString();
            }

            //Get THE odcData you bault!
            return theRecord;

        } // GetOdcDataForObject

        /// <summary>
        /// Matches objects through the Resource_2_Object link table on the resource path, either
        /// exactly or as a substring. DISTINCT stops an object from appearing once per matching
        /// resource.
        /// </summary>
        public List<HomeObject> FindObjectsByResourcePath(string searchString, HomeDBSearchOptions Options)
        {
            List<DbDataRecord> recordSet = new List<DbDataRecord>();

            //Query to get object 
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT DISTINCT Object.* FROM  Object INNER JOIN Resource_2_Object ON Object.ID = Resource_2_Object.ObjectID ");
            sb.Append("INNER JOIN Resource ON Resource.ID = Resource_2_Object.ResourceID ");

            if (Options == HomeDBSearchOptions.ExactMatch)
            {
                sb.Append("WHERE (Resource.Path = @path)");
            }
            else
            {
                // The wildcards are joined to the bound parameter inside SQL, so the search text
                // never enters the statement itself. For example, "tex" finds
                // "models/texture.dds". Any % or _ typed by the user still act as wildcards, and
                // SQLite LIKE ignores ASCII case.
                sb.Append("WHERE (Resource.Path LIKE '%' || @path || '%')");
            }

            recordSet = RunQuery(sb.ToString(), null, new SQLiteParameter("@path", searchString));

            return CreateObjectListFromRecords(recordSet);
        
        } // FindObjectsByResourcePath

        /// <summary>
        /// Searches only the Name column of the Object table. That column holds the header name
        /// copied at import, or "None" when the object had no header component.
        /// </summary>
        public List<HomeObject> FindObjectsByName(string searchString, HomeDBSearchOptions Options)
        {

            List<DbDataRecord> recordSet = new List<DbDataRecord>();

            //Query to get object 
            String SQLQueryText = String.Empty;

            if (Options == HomeDBSearchOptions.ExactMatch)
            {
                SQLQueryText = "SELECT * FROM Object WHERE Name = @name";
            }
            else
            {
                SQLQueryText = "SELECT * FROM Object WHERE Name LIKE '%' || @name || '%'";
            }

            recordSet = RunQuery(SQLQueryText, null, new SQLiteParameter("@name", searchString));

            return CreateObjectListFromRecords(recordSet);
        
        } // FindObjectByName

        /// <summary>
        /// Metadata.Type holds each metadata item's name (see InsertAllMetadataRecords), so the
        /// category here is a metadata key. The special string "All types" drops the WHERE clause
        /// and returns every object with at least one metadata link.
        /// </summary>
        public List<HomeObject> FindObjectsByCategory(string searchString)
        {
            List<DbDataRecord> recordSet = new List<DbDataRecord>();

            //Query to get object 
            StringBuilder sb = new StringBuilder();

            sb.Append("SELECT DISTINCT Object.* FROM Object INNER JOIN Metadata_2_Object ON Object.ID = Metadata_2_Object.ObjectID ");
            sb.Append("INNER JOIN Metadata ON Metadata.ID = Metadata_2_Object.MetadataID ");

            if (searchString != "All types")
            {
                sb.Append("WHERE Metadata.Type = @type");
            }

            // The @type parameter is passed even when the WHERE clause was left out for "All
            // types"; the statement then has no placeholder for it.
            recordSet = RunQuery(sb.ToString(), null, new SQLiteParameter("@type", searchString));

            return CreateObjectListFromRecords(recordSet);
        
        } // FindObjectsByCategory

        /// <summary>
        /// Metadata.Name holds metadata item values, so this finds objects by a value such as one
        /// listed under a category. "All types" again removes the filter.
        /// </summary>
        public List<HomeObject> FindObjectsByCategoryValue(string searchString)
        {

            List<DbDataRecord> recordSet = new List<DbDataRecord>();

            //Query to get object 
            StringBuilder sb = new StringBuilder();
            
            sb.Append("SELECT DISTINCT Object.* FROM Object INNER JOIN Metadata_2_Object ON Object.ID = Metadata_2_Object.ObjectID ");
            sb.Append("INNER JOIN Metadata ON Metadata.ID = Metadata_2_Object.MetadataID ");

            if (searchString != "All types")
            {
                sb.Append("WHERE Metadata.Name = @name");
            }

            recordSet = RunQuery(sb.ToString(), null, new SQLiteParameter("@name", searchString));

            return CreateObjectListFromRecords(recordSet);
        
        } // FindObjectsByCategoryValue

        /// <summary>
        /// Inclusive true selects objects flagged 1 and false selects those flagged 0. The flags
        /// come from Rebuild or from SetObjectInDefaultInventory.
        /// </summary>
        public List<HomeObject> FindObjectsInInventory(bool Inclusive)
        {
            List<DbDataRecord> recordSet = new List<DbDataRecord>();
            // Convert.ToInt32 on a bool gives 1 for true and 0 for false, matching how the flags
            // are stored.
            int boolVal = Convert.ToInt32(Inclusive);

            // Build query and run it
            recordSet = RunQuery(string.Format("SELECT Object.* FROM Object WHERE InInventory = {0}", boolVal), null);

            return CreateObjectListFromRecords(recordSet);
        
        } // FindObjectsInInventory

        public List<HomeObject> FindObjectsInCatalogue(bool Inclusive)
        {
            //Create new record Set
            List<DbDataRecord> recordSet = new List<DbDataRecord>();
            int boolVal = Convert.ToInt32(Inclusive);

            recordSet = RunQuery(string.Format("SELECT Object.* FROM Object WHERE InCatalogue = {0}", boolVal), null);

            //Get THE object you bought!
            return CreateObjectListFromRecords(recordSet);
        
        } // FindObjectsInCatalogue

        /// <summary>
        /// Each distinct Metadata.Type is a metadata item name. This list is therefore the set of
        /// category strings that FindObjectsByCategory can filter on.
        /// </summary>
        public List<string> FindMetadataTypeList()
        {
            List<string> theMetaTypeList = new List<string>();

            //Query to get Metadata 
            List<DbDataRecord> recordSet = new List<DbDataRecord>();
            recordSet = RunQuery("SELECT DISTINCT Type FROM Metadata", null);

            foreach (DbDataRecord r in recordSet)
            {
                theMetaTypeList.Add((string)r["Type"]);
            }

            return theMetaTypeList;

        } // FindMetadataTypeList

        public List<HomeObject> FindAllObjects()
        {
            List<HomeObject> objectList = new List<HomeObject>();

            //Query to get all objects
            List<DbDataRecord> recordSet = new List<DbDataRecord>();
            recordSet = RunQuery("SELECT * FROM Object", null);

            foreach (DbDataRecord r in recordSet)
            {
                objectList.Add(CreateObjectFromRecord(r));
            }

            return objectList;

        } // FindAllObjects

        /// <summary>
        /// Returns the UUID text of every DefaultInventory row. There is no ORDER BY, so the order
        /// is whatever SQLite returns.
        /// </summary>
        public List<string> FindAllDefaultInventoryUIDS()
        {
           
            List<string> objectList = new List<string>();

            //Query to get all inventory records
            string SQLQueryText= "SELECT * FROM DefaultInventory";
            
            List<DbDataRecord> recordSet = RunQuery(SQLQueryText, null);

            foreach (DbDataRecord r in recordSet)
            {
                objectList.Add((string)r["UUID"]);
            }

            return objectList;

        } // FindAllDefaultInventoryUIDS

        public List<string> FindAllObjectCatalogueUIDS()
        {
            List<string> objectList = new List<string>();
            string sqlQueryText = "SELECT * FROM ObjectCatalogue";
            
            List<DbDataRecord> recordSet = RunQuery(sqlQueryText, null);

            foreach (DbDataRecord r in recordSet)
            {
                objectList.Add((string)r["UUID"]);
            }

            return objectList;

        } // FindAllObjectCatalogueUIDS

        /// <summary>
        /// Metadata is reached through the Metadata_2_Object link rows for the object.
        /// InsertAllMetadataRecords uses this list to decide which links have gone stale.
        /// </summary>
        public List<HomeMetadata> FindMetadataForObject(int ObjectID)
        {
            List<HomeMetadata> metaDataList = new List<HomeMetadata>();

            //Query to get Metadata 
            List<DbDataRecord> recordSet = new List<DbDataRecord>();

            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT DISTINCT Metadata.* FROM Metadata INNER JOIN Metadata_2_Object ON Metadata.ID = Metadata_2_Object.MetadataID ");
            sb.AppendFormat("WHERE Metadata_2_Object.ObjectID = {0}", ObjectID);

            recordSet = RunQuery(sb.ToString(), null);

            foreach (DbDataRecord r in recordSet)
            {
                // HomeMetadata gets the stored ID, the Name column (the item value) and the Type
                // column (the item name), in that order.
                metaDataList.Add(new HomeMetadata((int)r["ID"], (string)r["Name"], (string)r["Type"]));
            }

            //Get THE object you bault!
            return metaDataList;

        } // FindMetadataForObject

        /// <summary>
        /// Resources are reached through the Resource_2_Object link rows. InsertAllResourceRecords
        /// calls this to find links that the current import no longer lists.
        /// </summary>
        public List<HomeObjectResource> FindResourcesForObject(int ObjectID)
        {
            List<HomeObjectResource> resourceList = new List<HomeObjectResource>();

            //Query to get resources
            List<DbDataRecord> recordSet = new List<DbDataRecord>();

            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT DISTINCT Resource.* FROM Resource INNER JOIN Resource_2_Object ON Resource.ID = Resource_2_Object.ResourceID ");
            sb.AppendFormat("WHERE Resource_2_Object.ObjectID = {0}", ObjectID);

            recordSet = RunQuery(sb.ToString(), null);

            foreach (DbDataRecord r in recordSet)
            {
                resourceList.Add(new HomeObjectResource((int)r["ID"], (string)r["Name"], (string)r["Path"], (string)r["Type"]));
            }

            //Get THE object you bault!
            return resourceList;

        } // FindResourcesForObject

        /// <summary>
        /// Returns every ODC row whatever object it belongs to. It fills the same fields as
        /// CreateOdcFromRecord, so Description is left unset.
        /// </summary>
        public List<HomeOdcData> FindOdcsForObjects()
        {
            //Locals
            List<HomeOdcData> OdcList = new List<HomeOdcData>();

            //Create query to get all odcs
            StringBuilder sb1 = new StringBuilder();
            sb1.AppendFormat("SELECT * FROM Odc;");

            List<DbDataRecord> odcRecordSet = RunQuery(sb1.ToString(), null);

            foreach (DbDataRecord r in odcRecordSet)
            {
                HomeOdcData odc = new HomeOdcData((int)r["ID"], (string)r["UID"], (string)r["Name"], (string)r["Language"]);
                odc.SmallImagePath = r["SmallImage"].ToString();
                odc.LargeImagePath = r["LargeImage"].ToString();
                odc.MakerImagePath = r["MakerImage"].ToString();
                odc.Maker = r["Maker"].ToString();

                OdcList.Add(odc);
            }

            return OdcList;
        
        } // FindOdcsForObjects


        /// <summary>
        /// SQLite table names ignore case, so "odc" here names the same table as "ODC" elsewhere.
        /// Matching is exact or substring, as in FindObjectsByName.
        /// </summary>
        public List<HomeOdcData> FindOdcsByName(string sz, HomeDBSearchOptions options)
        {

            List<DbDataRecord> odcRecordSet = new List<DbDataRecord>();
            
            String SQLQueryText = String.Empty;

            if (options == HomeDBSearchOptions.ExactMatch)
            {
                SQLQueryText = "SELECT * FROM odc WHERE Name = @name";
            }
            else
            {
                SQLQueryText = "SELECT * FROM odc WHERE Name LIKE '%' || @name || '%'";
            }

            odcRecordSet = RunQuery(SQLQueryText, null, new SQLiteParameter("@name", sz));

            return CreateOdcListFromRecords(odcRecordSet);
        
        } // FindOdcsByName

        // Find all ODCs that have a metadata record of the correct type
        public List<HomeOdcData> FindOdcsByCategory(string category)
        {
            List<DbDataRecord> recordSet = new List<DbDataRecord>();

            //Query to get object 
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT DISTINCT Odc.* FROM Odc INNER JOIN Metadata_2_Object ON Object.ID = Metadata_2_Object.ObjectID ");
            sb.Append("INNER JOIN Object ON Object.UID = Odc.UID "); 
            sb.Append("INNER JOIN Metadata ON Metadata.ID = Metadata_2_Object.MetadataID ");

            // A null category leaves the WHERE clause out, whereas FindObjectsByCategory uses the
            // "All types" string for the same purpose.
            if (category != null)
            {
                sb.Append("WHERE Metadata.Type = @type");
            }

            recordSet = RunQuery(sb.ToString(), null, new SQLiteParameter("@type", category));

            return CreateOdcListFromRecords(recordSet);

        } // FindOdcsByCategory

        /// <summary>
        /// Finds ODC rows for objects linked to matching resource paths, with the same exact or
        /// substring rules as FindObjectsByResourcePath. DISTINCT keeps one row per ODC.
        /// </summary>
        public List<HomeOdcData> FindOdcsByResourcePath(string sz, HomeDBSearchOptions Options)
        {

            List<DbDataRecord> recordSet = new List<DbDataRecord>();

            //Query to get object 
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT DISTINCT Odc.* FROM  Odc INNER JOIN Resource_2_Object ON Object.ID = Resource_2_Object.ObjectID ");
            sb.Append("INNER JOIN Object ON Object.UID = Odc.UID ");
            sb.Append("INNER JOIN Resource ON Resource.ID = Resource_2_Object.ResourceID ");

            if (Options == HomeDBSearchOptions.ExactMatch)
            {
                sb.Append("WHERE (Resource.Path = @path)");
            }
            else
            {
                sb.Append("WHERE (Resource.Path LIKE '%' || @path || '%')");
            }

            recordSet = RunQuery(sb.ToString(), null, new SQLiteParameter("@path", sz));

            return CreateOdcListFromRecords(recordSet);
        
        } // FindOdcsByResourcePath

        /// <summary>
        /// No DISTINCT is used, so each link row gives one result. The insert helpers check for an
        /// existing link before adding one, which keeps the pairs unique.
        /// </summary>
        public List<HomeObject> FindObjectsByResource(int ResourceID)
        {
            List<HomeObject> theObject = new List<HomeObject>();

            //Query to get objects
            List<DbDataRecord> recordSet = new List<DbDataRecord>();

            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT Object.* FROM Object INNER JOIN Resource_2_Object ON Object.ID = Resource_2_Object.ObjectID ");
            // SQLite column names ignore case, so ResourceiD resolves to the ResourceID column.
            sb.AppendFormat("WHERE Resource_2_Object.ResourceiD = {0}", ResourceID);

            recordSet = RunQuery(sb.ToString(), null);

            foreach (DbDataRecord r in recordSet)
            {
                theObject.Add(CreateObjectFromRecord(r));
            }

            return theObject;

        } // FindObjectsByResource

        /// <summary>
        /// Only an exact author match is supported. The join runs through HeaderComponent.ObjectID,
        /// so objects without a header row are never returned.
        /// </summary>
        public List<HomeObject> FindObjectsByAuthor(string Author)
        {
            List<HomeObject> theObject = new List<HomeObject>();

            //Query to get objects
            List<DbDataRecord> recordSet = new List<DbDataRecord>();

            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT Object.* FROM Object INNER JOIN HeaderComponent ON Object.ID = HeaderComponent.ObjectID ");
            sb.Append("WHERE HeaderComponent.Author = @author");
            recordSet = RunQuery(sb.ToString(), null, new SQLiteParameter("@author", Author));

            foreach (DbDataRecord r in recordSet)
            {
                theObject.Add(CreateObjectFromRecord(r));
            }

            return theObject;

        } // FindObjectsByAuthor

        /// <summary>
        /// Membership is read from the DefaultInventory table, not from the Object.InInventory
        /// flag. The two can differ if rows are changed by one path and not the other.
        /// </summary>
        public Boolean ObjectInDefaultInventory(string objUUID)
        {
            Boolean isInInventory = false;

            //Open connection
            SQLiteConnection connection = new SQLiteConnection(m_ConnectionString);
            connection.Open();

            //Create Command and Ececute to find inventory entry
            SQLiteCommand command = new SQLiteCommand(connection);
            command.CommandText = "SELECT ID FROM DefaultInventory WHERE UUID = @uid";
            command.Parameters.AddWithValue("@uid", objUUID);

            SQLiteDataReader reader = command.ExecuteReader();

            //Test for results
            if (reader.HasRows)
                isInInventory = true;

            reader.Close();
            connection.Close();

            return isInInventory;
                        
        } // ObjectInDefaultInventory

        /// <summary>
        /// Updates the Object flag and then inserts or removes the DefaultInventory row, as
        /// separate statements with no transaction around them.
        /// </summary>
        public void SetObjectInDefaultInventory(string objUUID, Boolean In)
        {

            //Open connection
            SQLiteConnection connection = new SQLiteConnection(m_ConnectionString);
            connection.Open();

            //UPdate Inventory Flag Object table
            SQLiteCommand command = new SQLiteCommand(connection);
            
            int v = Convert.ToInt32(In);
            // The flag is formatted into the SQL as 0 or 1, while the UID stays a bound parameter.
            command.CommandText = string.Format("UPDATE Object SET InInventory = {0} WHERE UID = @uid", v);
            command.Parameters.AddWithValue("@uid", objUUID);

            try
            {
                //Execute update
                command.ExecuteNonQuery();

            }
            catch (Exception err)
            {
                throw err;
            }
            
            // No existence check comes before the insert. Calling with true for a UID that is
            // already listed adds another row with the next ID.
            if (In)
            {
                //Need to get max ID row as no primary key
                command.CommandText = "SELECT MAX(ID) FROM DefaultInventory";

                // MAX(ID) on an empty table yields NULL, which ExecuteScalar returns as DBNull, so
                // the first row gets ID 0. Otherwise, for example, a MAX of 7 gives 8. The @uid
                // parameter bound earlier stays on the command and serves the INSERT or DELETE
                // that follows.
                object v1 = command.ExecuteScalar();
                int i = 0;
                if (v1 != System.DBNull.Value)
                {
                    //result set is not null!
                    i = Convert.ToInt32(v1) + 1;
                }

                //Create Command and Ececute to add to inventory
                command.CommandText = string.Format("INSERT INTO DefaultInventory VALUES({0}, @uid)", i);
            }
            else
            {
                //Create Command and Ececute to remove item from inventory
                command.CommandText = "DELETE FROM DefaultInventory WHERE UUID = @uid";
            }

            //Execute insert or delete command
            try
            {
                command.ExecuteNonQuery();

            }
            catch (Exception err)
            {
                throw err;
            }

            connection.Close();
        
        } // SetObjectInDefaultInventory


        /// <summary>
        /// Reads the ObjectCatalogue table rather than the Object.InCatalogue flag, in the same way
        /// ObjectInDefaultInventory does.
        /// </summary>
        public Boolean ObjectInCatalogue(string objUUID)
        {
            Boolean isInCatalogue = false;

            //Open connection
            SQLiteConnection connection = new SQLiteConnection(m_ConnectionString);
            connection.Open();

            //Create Command and Ececute to find catalogue entry
            SQLiteCommand command = new SQLiteCommand(connection);
            command.CommandText = "SELECT ID FROM ObjectCatalogue WHERE UUID = @uid";
            command.Parameters.AddWithValue("@uid", objUUID);

            SQLiteDataReader reader = command.ExecuteReader();

            //Test for results
            if (reader.HasRows)
                isInCatalogue = true;

            reader.Close();
            connection.Close();
           
            return isInCatalogue;

        } // ObjectInCatalogue

        /// <summary>
        /// Works like SetObjectInDefaultInventory against ObjectCatalogue and the InCatalogue flag.
        /// The flag update here runs outside the try block.
        /// </summary>
        public void SetObjectInCatalogue(string objUUID, Boolean In)
        {

            //Open connection
            SQLiteConnection connection = new SQLiteConnection(m_ConnectionString);
            connection.Open();

            //UPdate Catalogue Flag Object table
            SQLiteCommand command = new SQLiteCommand(connection);

            int v = Convert.ToInt32(In);
            command.CommandText = string.Format("UPDATE Object SET InCatalogue = {0} WHERE UID = @uid", v);
            command.Parameters.AddWithValue("@uid", objUUID);

            //Execute
            command.ExecuteNonQuery();

            if (In)
            {
                //Need to get max ID row as no primary key
                command.CommandText = "SELECT MAX(ID) FROM ObjectCatalogue";

                // As in the inventory version, DBNull from an empty table leaves i at 0, and
                // otherwise the next ID is MAX+1.
                object v1 = command.ExecuteScalar();
                int i = 0;
                if (v1 != System.DBNull.Value)
                {
                    //result set is not null!
                    i = Convert.ToInt32(v1) + 1;
                }

                //Create Command and Ececute to add to catalogue
                command.CommandText = string.Format("INSERT INTO ObjectCatalogue VALUES({0}, @uid)", i);
            }
            else
            {
                //Create Command and Ececute to remove item from catalogue
                command.CommandText = "DELETE FROM ObjectCatalogue WHERE UUID = @uid";
            }

            //Execute insert or delete command
            try
            {
                command.ExecuteNonQuery();

            }
            catch (Exception err)
            {
                throw err;
            }

            connection.Close();

        } // SetObjectInCatalogue

        /// <summary>
        /// Opens a dedicated connection, runs the text with the given parameters, copies every row
        /// into a list, and raises OnSearchComplete with the row count. Exceptions during execution
        /// are swallowed. A failing query therefore returns whatever rows were collected, possibly
        /// none, and raises no event.
        /// </summary>
        private List<DbDataRecord> RunQuery(string SQLQueryText, IterateQueryResultDelegate OnIterateResult, params SQLiteParameter[] parameters)
        {

            List<DbDataRecord> recordSet = new List<DbDataRecord>();

            //Open connection
            SQLiteConnection connection = new SQLiteConnection(m_ConnectionString);
            connection.Open();

            //Declare Command and assign statement
            SQLiteCommand command = new SQLiteCommand(connection);
            command.CommandText = SQLQueryText;
            // params gives an empty array when no parameters are passed, so AddRange always
            // receives a non-null array.
            command.Parameters.AddRange(parameters);

            try
            {
                //Execute command
                SQLiteDataReader reader = command.ExecuteReader();

                //Number of records
                int iRecordCount = 0;

                //Iterate it!
                foreach (DbDataRecord r in reader)
                {
                    // Every call in this class passes null for OnIterateResult, so rows are only
                    // collected into the list.
                    if (OnIterateResult != null)
                    {
                        OnIterateResult(r);
                    }
                    iRecordCount++;

                    // Enumerating a data reader yields records whose values are copied out of the
                    // current row. That is why callers can still read these records after the
                    // reader and connection are closed.
                    recordSet.Add(r);
                }

                reader.Close();

                //Fire search complete event
                if (OnSearchComplete != null)
                {
                    // The event is raised on the calling thread. That includes the internal
                    // queries made during Rebuild, so subscribers also see those searches.
                    HomeObjectDBEventArgs e = new HomeObjectDBEventArgs();
                    e.RecordCount = iRecordCount;
                    OnSearchComplete(this, e);
                }
            }
            catch
            {
            }
            finally 
            {
                //Close the connection
                connection.Close();
            }
           
            //Return record set
            return recordSet;

        } // RunQuery

        /// <summary>
        /// Treats each subdirectory name under build/objects as an object UID and asks m_ObjectMgr
        /// for its definition. For example, with a root of /res, the folder /res/build/objects/ABC
        /// yields the UID text "ABC".
        /// </summary>
        private List<Home.ObjEd.IObjectDef> GetAllObjectsOnDisk()
        {
            List<Home.ObjEd.IObjectDef> objList = new List<Home.ObjEd.IObjectDef>();
            
            //Create string to get all object directories
            string localObjPath = System.IO.Path.Combine(m_LocalResourceRoot, @"build/objects");
            string[] objDirs = Directory.GetDirectories(localObjPath);

            //Iterate
            foreach (string dir in objDirs)
            {
                // The extra 1 skips the path separator that follows localObjPath in each returned
                // directory path.
                string uid = dir.Substring(localObjPath.Length + 1);

                //Try to load object from the DirectoryManager
                try
                {
                    IObjectDef objDef = m_ObjectMgr.GetObject(new Uuid(uid));

                    if (objDef != null)
                    {
                        objList.Add(objDef);
                    }
                }
                catch { }
            }

            return objList;
        
        } // GetAllObjectsOnDisk

        /// <summary>
        /// Runs on the caller's connection, so it sees Object rows inserted earlier in that
        /// connection's open transaction. Returns -1 when no row matches.
        /// </summary>
        private int GetObjectID(Uuid objUID, SQLiteConnection conn)
        {
            SQLiteCommand command = new SQLiteCommand(conn);
            command.CommandText = string.Format("SELECT DISTINCT * FROM Object WHERE UID = '{0}'", objUID.ToString());
            SQLiteDataReader reader = command.ExecuteReader();

            int result = -1;
            if (reader.HasRows)
            {
                result = (int)reader["ID"];
            }

            //Clean Up
            reader.Close();

            //Get THE Object you bault!
            return result;

        }

        /// <summary>
        /// The ID is quoted as text, but the ID column is declared int. SQLite converts '5' to the
        /// number 5 for the comparison, so the lookup still matches. Returns null when no row
        /// exists.
        /// </summary>
        private string GetObjectUID(int ObjectID, SQLiteConnection conn)
        {

            SQLiteCommand command = new SQLiteCommand(conn);
            command.CommandText = string.Format("SELECT DISTINCT * FROM Object WHERE ID = '{0}'", ObjectID);
            SQLiteDataReader reader = command.ExecuteReader();

            string result = null;
            if (reader.HasRows)
            {
                result = (string)reader["UID"];
            }

            //Clean Up
            reader.Close();

            //Get THE Object you bault!
            return result;

        } // GetObjectUID

        /// <summary>
        /// Refreshes the rows of an object that is already indexed, all in one transaction. It
        /// updates only rows that exist for the UID; objects not yet indexed go through
        /// AddNewObject. If m_ObjectMgr returns null, nothing is written.
        /// </summary>
        internal void UpdateObjectRecords(Uuid objUID)
        {
            SQLiteConnection connection = new SQLiteConnection();
            connection.ConnectionString = m_ConnectionString;
            connection.Open();
            
            //Retrieve the Object Record
            IObjectDef objDef = m_ObjectMgr.GetObject(objUID);

            if (objDef != null)
            {
                //Create bulk update transaction
                SQLiteTransaction transaction = connection.BeginTransaction();

                // The steps here only update or relink rows. None of them inserts the Object or
                // HeaderComponent row itself.
                UpdateObject(objDef, connection);

                UpdateObjectHeader(objDef, connection);

                UpdateObjectResources(objDef, connection);

                UpdateObjectMetadata(objDef, connection);

                UpdateObjectODC(objDef, connection);

                //Commit transaction for bulk update
                transaction.Commit();
            
            }       

            connection.Close();
        } // UpdateObjectRecords

        private void UpdateObject(IObjectDef objDef, SQLiteConnection conn)
        {
            SQLiteCommand command = new SQLiteCommand(conn);

            // Get record from active OBD manager (i.e the one on disk)
            ObjectComponent objComp = objDef.GetComponent("header");
            // Only the Object name is refreshed here. The inventory and catalogue flags keep their
            // current values.
            command.CommandText = string.Format("UPDATE Object SET name = @name WHERE UID='{0}'", objDef.Uuid);
            command.Parameters.AddWithValue("@name", objComp.GetData("name"));
            command.ExecuteNonQuery();

        } // UpdateObject

        private void UpdateObjectHeader(IObjectDef objDef, SQLiteConnection conn)
        {
            //Get ID from object record as DB PK!
            int objID = GetObjectID(objDef.Uuid, conn);

            //Update Header Component for object record
            ObjectComponent objComp = objDef.GetComponent("header");

            //Create commands
            SQLiteCommand command = new SQLiteCommand(conn);
            StringBuilder sb = new StringBuilder();
            sb.Append("UPDATE HeaderComponent SET ");

            // The four positional parameters bind to the ? marks in order: Name, Description,
            // Author, Object_Version.
            for (int i = 0; i < 4; i++) { command.Parameters.Add(new SQLiteParameter()); }

            sb.Append("Name = ?,");
            sb.Append("Description = ?, ");
            sb.Append("Author = ?, ");
            sb.Append("Object_Version = ?");
            sb.AppendFormat(" WHERE ObjectID = {0}", objID);

            //Assign 
            command.Parameters[0].Value = objComp.GetData("name");
            command.Parameters[1].Value = objComp.GetData("description");
            command.Parameters[2].Value = objComp.GetData("author");
            command.Parameters[3].Value = objComp.GetData("object_version");

            command.CommandText = sb.ToString();
            command.ExecuteNonQuery();

        } // UpdateHeader

        /// <summary>
        /// Wraps the single definition in a list so the bulk resource importer can be reused. In
        /// Append mode new resource IDs follow the current MAX(ID), and links the object no longer
        /// lists are removed.
        /// </summary>
        private void UpdateObjectResources(IObjectDef objDef, SQLiteConnection conn)
        {
            //Create List of Definitions
            List<IObjectDef> objList = new List<IObjectDef>();
            objList.Add(objDef);

            //Call import that handles all resources in that 
            InsertAllResourceRecords(objList, conn, InsertMode.Append);

        } // UpdateObjectResources

        /// <summary>
        /// Reuses the bulk metadata importer in Append mode for one object, which also drops
        /// metadata links the object no longer has.
        /// </summary>
        private void UpdateObjectMetadata(IObjectDef objDef, SQLiteConnection conn)
        {
            //Create List of Definitions
            List<IObjectDef> objList = new List<IObjectDef>();
            objList.Add(objDef);

            //Call import that handles all metadata in that 
            InsertAllMetadataRecords(objList, conn, InsertMode.Append);

        } // UpdateObjectMetadata

        /// <summary>
        /// Rewrites the ODC row for the object using the data for the current culture. The data
        /// comes from ObjectManager.GetOdc, not from objDef.Odc. If there is no ODC or no data for
        /// that culture, the row is left as it is.
        /// </summary>
        private void UpdateObjectODC(IObjectDef objDef, SQLiteConnection conn)
        {

            //Get the current culture
            string currCulture = System.Globalization.CultureInfo.CurrentCulture.Name;

            //Get the odc
            SQLiteCommand command = new SQLiteCommand(conn);

            //Create Sql text
            StringBuilder sb = new StringBuilder();
            sb.Append("UPDATE ODC SET Name = ?,");
            sb.Append("Description = ?,");
            sb.Append("Maker = ?, ");
            sb.Append("MakerImage = ?, ");
            sb.Append("SmallImage = ?,");
            sb.Append("LargeImage = ?, ");
            sb.Append("Language = ?");
            sb.AppendFormat(" WHERE UID = '{0}'", objDef.Uuid.ToString());

            //Add Parameters
            for (int i = 0; i < 8; i++) { command.Parameters.Add(new SQLiteParameter()); }

            //Get Odc data for object
            Odc odc = ObjectManager.GetOdc(objDef.Uuid);

            if (odc != null)
            {
                OdcData odcData = odc.GetLanguageData(currCulture);

                if (odcData != null)
                {
                    //Assign 
                    command.Parameters[0].Value = odcData.Name;
                    command.Parameters[1].Value = odcData.Description;
                    command.Parameters[2].Value = odcData.Maker;
                    command.Parameters[3].Value = odcData.MakerImage;
                    command.Parameters[4].Value = odcData.SmallImage;
                    command.Parameters[5].Value = odcData.LargeImage;
                    command.Parameters[6].Value = odcData.Language;

                    //Run command
                    command.CommandText = sb.ToString();
                    command.ExecuteNonQuery();
                }
            }

        } // UpdateObjectODC

        /// <summary>
        /// Removes everything tied to one UID in a single transaction: ODC, both link tables,
        /// header, inventory, catalogue and the Object row. Resource and Metadata rows themselves
        /// are kept, even when no other object links to them.
        /// </summary>
        internal void DeleteObjectRecords(string objUID)
        {
            //Open connection
            SQLiteConnection connection = new SQLiteConnection();
            connection.ConnectionString = m_ConnectionString;
            connection.Open();

            SQLiteTransaction transaction = connection.BeginTransaction();

            // The numeric ID is read before the Object row is deleted at the end, because the link
            // and header deletions depend on it. If no row exists, -1 is used and those deletes
            // match nothing.
            int objID = GetObjectID(new Uuid(objUID), connection);

            //First handle ODC
            SQLiteCommand command = new SQLiteCommand(connection);
            command.Parameters.AddWithValue("@uid", objUID);
            command.CommandText = "DELETE FROM ODC WHERE UID = @uid";
            command.ExecuteNonQuery();

            //Then relational table metadata_2_object
            command.CommandText = string.Format("DELETE FROM Metadata_2_Object WHERE ObjectID = '{0}'", objID);
            command.ExecuteNonQuery();

            //Then relational table resource_2_object
            command.CommandText = string.Format("DELETE FROM Resource_2_Object WHERE ObjectID = '{0}'", objID);
            command.ExecuteNonQuery();

            //Then Header
            command.CommandText = string.Format("DELETE FROM HeaderComponent WHERE ObjectID = '{0}'", objID);
            command.ExecuteNonQuery();

            //Then Inventory
            command.CommandText = "DELETE FROM DefaultInventory WHERE UUID = @uid";
            command.ExecuteNonQuery();
            
            //Then Catalogue
            command.CommandText = "DELETE FROM ObjectCatalogue WHERE UUID = @uid";
            command.ExecuteNonQuery();

            //And the object record
            command.CommandText = "DELETE FROM OBJECT WHERE UID = @uid";
            command.ExecuteNonQuery();

            transaction.Commit();

            connection.Close();

        }

        /// <summary>
        /// Indexes a newly written object by its UID; all the work is done in
        /// InsertAndUpdateObjectRecords.
        /// </summary>
        public void AddNewObject(string objUID)
        {
            InsertAndUpdateObjectRecords(objUID);
        }

        /// <summary>
        /// Inserts the Object, header, resource, metadata and ODC rows for one object. Like
        /// Rebuild, the ODC insert runs in a second transaction after the first has committed.
        /// </summary>
        internal void InsertAndUpdateObjectRecords(string objUID)
        {

            SQLiteConnection connection = new SQLiteConnection();
            connection.ConnectionString = m_ConnectionString;
            connection.Open();
            SQLiteTransaction transaction = connection.BeginTransaction();

            // Builds a new ObjectManager over build/objects and tools/schema under the resource
            // root and loads the UID from it, instead of going through m_ObjectMgr.
            ObjectManager newObjMgr = new ObjectManager(System.IO.Path.Combine(m_LocalResourceRoot, @"build/objects"), 
                                                        m_LocalResourceRoot, 
                                                        System.IO.Path.Combine(m_LocalResourceRoot, @"tools/schema"));
            //Retrieve the Object Record
            IObjectDef objDef = newObjMgr.GetObject(new Uuid(objUID));
            
            //Create List of Definitions
            List<IObjectDef> objList = new List<IObjectDef>();
            // If GetObject returns null, the transaction is rolled back and nothing is inserted.
            if (objDef == null)
            {
                transaction.Rollback();
                connection.Close();
                return;
            }
            objList.Add(objDef);

            //Now Insert new records
            InsertAllObjectRecords(objList, connection);

            //Call import that handles all resources in that 
            InsertAllResourceRecords(objList, connection, InsertMode.Append);

            //Call import that handles all metadata in that
            InsertAllMetadataRecords(objList, connection, InsertMode.Append);

            // The object, header, resource and metadata rows are committed before the ODC step
            // starts.
            transaction.Commit();

            //Need to be in a seperate transaction as relies on object records being present
            transaction = connection.BeginTransaction();

            //Finally handle odc
            InsertAllODCRecords(objList, connection);

            transaction.Commit();

            connection.Close();

        } // InsertAndUpdateObjectRecords

        /// <summary>
        /// Deletes Resource rows whose IDs come back from the selection query, one DELETE each,
        /// inside one transaction. Resource_2_Object rows are not touched here.
        /// </summary>
        internal void DeleteStaleResourceRecords()
        {
            //Open connection
            SQLiteConnection connection = new SQLiteConnection();
            connection.ConnectionString = m_ConnectionString;
            connection.Open();

            SQLiteTransaction transaction = connection.BeginTransaction();

            string currentResourceIDsSQLQueryText = "SELECT DISTINCT Resource.ID FROM Resource INNER JOIN Resource_2_Object ON Resource_2_Object.ResourceID = Resource.ID GROUP BY Resource.ID HAVING (Resource.ID <> Resource_2_Object.ResourceID)";
            
            SQLiteCommand command = new SQLiteCommand(connection);
            command.CommandText = currentResourceIDsSQLQueryText;
            SQLiteDataReader reader = command.ExecuteReader();

            if (reader.HasRows)
            { 
                foreach (DbDataRecord r in reader)
                {
                    command.CommandText = string.Format("DELETE FROM Resource WHERE ID = {0}", (int)r["ID"]);
                    command.ExecuteNonQuery();
                }
            }

            transaction.Commit();
            connection.Close();
        
        } // DeleteStaleResourceRecords

        /// <summary>
        /// Does for Metadata rows what DeleteStaleResourceRecords does for Resource rows, leaving
        /// Metadata_2_Object as it is.
        /// </summary>
        internal void DeleteStaleMetadataRecords()
        {

            SQLiteConnection connection = new SQLiteConnection();
            connection.ConnectionString = m_ConnectionString;
            connection.Open();

            SQLiteTransaction transaction = connection.BeginTransaction();

            string currentMetaIDsSQLQueryText = "SELECT DISTINCT Metadata.ID FROM Metadata INNER JOIN Metadata_2_Object ON Metadata_2_Object.MetadataID = Metadata.ID GROUP BY Metadata.ID HAVING (Metadata.ID <> Metadata_2_Object.MetadataID)";
            
            SQLiteCommand command = new SQLiteCommand(connection);
            command.CommandText = currentMetaIDsSQLQueryText;
            SQLiteDataReader reader = command.ExecuteReader();

            if (reader.HasRows)
            {
                foreach (DbDataRecord r in reader)
                {
                    command.CommandText = string.Format("DELETE FROM Metadata WHERE ID = {0}", (int)r["ID"]);
                    command.ExecuteNonQuery();
                }
            }

            transaction.Commit();
            connection.Close();
        
        } // DeleteStaleMetadataRecords

        /// <summary>
        /// Writes one Object row per definition, plus a HeaderComponent row when the definition has
        /// a header. Both ID series continue from their table's MAX(ID)+1. For example, with Object
        /// MAX 4 and Header MAX 2, two definitions with headers give objects 5 and 6 and headers 3
        /// and 4, linked to objects 5 and 6.
        /// </summary>
        private void InsertAllObjectRecords(List<Home.ObjEd.IObjectDef> objectDefList, SQLiteConnection conn)
        {
            SQLiteCommand command = new SQLiteCommand(conn);
            int objPK = 0;
            int objHeaderPK = 0;

            //Get the next pk start
            command.CommandText = "SELECT MAX(ID) FROM Object";
            object v1 = command.ExecuteScalar();
            if (v1 != System.DBNull.Value)
            {
                objPK = Convert.ToInt32(v1) + 1;
            }

            //Get the next pk start
            command = new SQLiteCommand(conn);
            command.CommandText = "SELECT MAX(ID) FROM HeaderComponent";
            v1 = command.ExecuteScalar();
            if (v1 != System.DBNull.Value)
            {
                objHeaderPK = Convert.ToInt32(v1) + 1;
            }

            //Create object insert command
            SQLiteCommand objectCommand = new SQLiteCommand(conn);
            // The five positional values are ID, UID, Name, InInventory and InCatalogue, in the
            // column order created by CreateObjectDBTables.
            objectCommand.CommandText = "INSERT INTO Object VALUES(?,?,?,?,?)";

            //ID
            objectCommand.Parameters.Add(new SQLiteParameter());

            //UID
            objectCommand.Parameters.Add(new SQLiteParameter());

            //Name
            objectCommand.Parameters.Add(new SQLiteParameter());

            //Inventory And Catalogue Flags
            objectCommand.Parameters.Add(new SQLiteParameter());
            objectCommand.Parameters.Add(new SQLiteParameter());

            
            //Create header
            SQLiteCommand headerCommand = new SQLiteCommand(conn);
            // The six header values follow the HeaderComponent column order: ID, Name,
            // Description, Author, Object_Version and ObjectID.
            headerCommand.CommandText = "INSERT INTO HeaderComponent VALUES(?,?,?,?,?,?)";
            for (int i = 0; i < 6; i++) { headerCommand.Parameters.Add(new SQLiteParameter()); }

            SQLiteParameterCollection objParams = objectCommand.Parameters;

            //Iterate
            foreach (IObjectDef objDef in objectDefList)
            {
                //Common properties
                objParams[0].Value = objPK;
                objParams[1].Value =  objDef.Uuid.ToString();
                // "None" stays as the name, and both flags stay 0, when the definition has no
                // header component. Rebuild sets the flags later from the inventory and catalogue
                // tables.
                objParams[2].Value = "None";
                objParams[3].Value = 0;
                objParams[4].Value = 0;

                // Set data paramters for header
                ObjectComponent objComp = objDef.GetComponent("header");

                if (objComp != null)
	            {                             
                     objParams[2].Value = objComp.GetData("name");

                     // Header data for object
                     headerCommand.Parameters[0].Value = objHeaderPK++;
                     headerCommand.Parameters[1].Value = objComp.GetData("name");
                     headerCommand.Parameters[2].Value = objComp.GetData("description");
                     headerCommand.Parameters[3].Value = objComp.GetData("author"); ;
                     headerCommand.Parameters[4].Value = objComp.GetData("object_version");
                     // The header's ObjectID is the same objPK already set for this definition's
                     // Object row, which ties the header to that row.
                     headerCommand.Parameters[5].Value = objPK;

                     //Execute header insert
                     headerCommand.ExecuteNonQuery();
	            }

                //Increment primary key
                objPK++;

                //Execute object insert
                objectCommand.ExecuteNonQuery();
            }                

        } // InsertAllObjectRecords

        /// <summary>
        /// Uses the same prepared UPDATE for each matched ID. Only flags are set to 1; no flag is
        /// cleared here.
        /// </summary>
        private void UpdateObjectRecordsWithInventory(SQLiteConnection conn)
        {
            
            SQLiteCommand command = new SQLiteCommand(conn);

            //UPdate Inventory Flag Object table
            command.CommandText = "UPDATE Object SET InInventory=? WHERE ID = ?";
            command.Parameters.Add(new SQLiteParameter());
            command.Parameters.Add(new SQLiteParameter());

            // The join turns inventory UUIDs into Object IDs. A UUID with no matching Object row
            // produces no row and so no update.
            string SQLQueryText = "SELECT Object.ID FROM DefaultInventory INNER JOIN Object ON DefaultInventory.UUID = Object.UID";
            
            // RunQuery reads on a separate connection, which sees only committed rows. It finds
            // the inventory and object rows because Rebuild commits them before calling this
            // method.
            List<DbDataRecord> recordSet = RunQuery(SQLQueryText, null);

            //Update all records
            foreach (DbDataRecord r in recordSet)
            {
                command.Parameters[0].Value = 1;
                command.Parameters[1].Value = (int)r["ID"];

                try
                {
                    //Execute update
                    command.ExecuteNonQuery();

                }
                catch (Exception err)
                {
                    throw err;
                }
            
            } 
        
        } // UpdateObjectRecordsWithInventory

        /// <summary>
        /// Sets InCatalogue to 1 for each object whose UID appears in ObjectCatalogue, in the same
        /// way as the inventory version.
        /// </summary>
        private void UpdateObjectRecordsWithCatalogue(SQLiteConnection conn)
        {
            SQLiteCommand command = new SQLiteCommand(conn);

            //UPdate Catalogue Flag Object table
            command.CommandText = "UPDATE Object SET InCatalogue =? WHERE ID = ?";
            command.Parameters.Add(new SQLiteParameter());
            command.Parameters.Add(new SQLiteParameter());

            string SQLQueryText = "SELECT Object.ID FROM ObjectCatalogue INNER JOIN Object ON ObjectCatalogue.UUID = Object.UID";
            
            List<DbDataRecord> recordSet = RunQuery(SQLQueryText, null);

            //Update all records
            foreach (DbDataRecord r in recordSet)
            {
                command.Parameters[0].Value = 1;
                command.Parameters[1].Value = (int)r["ID"];

                try
                {
                    //Execute update
                    command.ExecuteNonQuery();
                }
                catch (Exception err)
                {
                    throw err;
                }
            }
        
        } // UpdateObjectRecordsWithCatalogue

        /// <summary>
        /// Adds one ODC row per definition that has data for the current culture, with IDs
        /// continuing from MAX(ID)+1. Definitions without an ODC or without data for that culture
        /// get no row.
        /// </summary>
        private void InsertAllODCRecords(List<IObjectDef> objDefs, SQLiteConnection conn)
        {
            //Get the current culture
            string currCulture = System.Globalization.CultureInfo.CurrentCulture.Name;

            SQLiteCommand command = new SQLiteCommand(conn);
            // The positional values follow the ODC column order: ID, UID, Name, Description,
            // Maker, MakerImage, SmallImage, LargeImage and Language.
            command.CommandText = "INSERT INTO ODC VALUES(?,?,?,?,?,?,?,?,?)";

            for (int i = 0; i <= 8; i++)
            {
                command.Parameters.Add(new SQLiteParameter());
            }

            command.Parameters.Add(new SQLiteParameter());
            command.Parameters.Add(new SQLiteParameter());

            //Get the next pk start
            SQLiteCommand command1 = new SQLiteCommand(conn);
            int pk = 0;

            //Get the next pk start
            command1.CommandText = "SELECT MAX(ID) FROM ODC";
            object v1 = command1.ExecuteScalar();
            if (v1 != System.DBNull.Value)
            {
                pk = Convert.ToInt32(v1) + 1;
            }

            foreach (IObjectDef objDef in objDefs)
            {
                //Get Uid for object
                Uuid objUid = objDef.Uuid;

                //Get Odc data for object
                Odc odc = objDef.Odc;
                if (odc != null)
                { 

                    OdcData odcData = odc.GetLanguageData(currCulture);

                    if (odcData != null)
                    {

                        command.Parameters[0].Value = pk++;
                        command.Parameters[1].Value = objUid.ToString();
                        command.Parameters[2].Value = odcData.Name;
                        command.Parameters[3].Value = odcData.Description;
                        command.Parameters[4].Value = odcData.Maker;
                        command.Parameters[5].Value = odcData.MakerImage;
                        command.Parameters[6].Value = odcData.SmallImage;
                        command.Parameters[7].Value = odcData.LargeImage;
                        command.Parameters[8].Value = odcData.Language;

                        command.ExecuteNonQuery();
                    }
                }
            }

        } // InsertAllODCRecords

        /// <summary>
        /// For each object, every local resource is matched to an existing Resource row by Name and
        /// Path, or inserted with the next ID, and then linked to the object if no link exists.
        /// Afterwards any link for that object to a resource it no longer lists is deleted.
        /// </summary>
        private void InsertAllResourceRecords(List<Home.ObjEd.IObjectDef> objectDefList, SQLiteConnection conn, InsertMode insertMode)
        {

            // Create query commands
            SQLiteCommand command = new SQLiteCommand(conn);

            SQLiteParameter resourceID = new SQLiteParameter();
            SQLiteParameter resourceName = new SQLiteParameter();
            SQLiteParameter resourcePath = new SQLiteParameter();
            SQLiteParameter resourceType = new SQLiteParameter();

            command.CommandText = "INSERT INTO Resource VALUES(?,?,?,?)";

            //Add parameters for inserting 
            command.Parameters.Add(resourceID);
            command.Parameters.Add(resourceName);
            command.Parameters.Add(resourcePath);
            command.Parameters.Add(resourceType);

            // Flags
            int i = 0;
            int rId = 0;

            //If INSERTMODE.Append "SELECT MAX()" to provide appending pk ID
            Object result;
            // Only Append mode reads MAX(ID). In Overwrite mode rId starts at 0, which depends on
            // the caller having emptied Resource. For example, with MAX 9, the first new resource
            // gets ID 10.
            if (insertMode == InsertMode.Append)
            {
                result = new SQLiteCommand(conn) { CommandText = "SELECT MAX(ID) FROM Resource" }.ExecuteScalar();

                if (result.GetType() != typeof(System.DBNull))
                {
                    rId = Convert.ToInt32(result) + 1;
                }
                else
                {
                    rId = 0;
                }
            }

            //Handle unique relational table, resource_2_object
            SQLiteCommand rObjCommand = new SQLiteCommand(conn);
            SQLiteCommand rScanCommand = new SQLiteCommand(conn);
            rObjCommand.Parameters.Add(new SQLiteParameter());
            rObjCommand.Parameters.Add(new SQLiteParameter());
            rObjCommand.CommandText = "INSERT INTO Resource_2_Object VALUES(?,?)";

            // Iterate over the object definitions
            foreach (IObjectDef objDef in objectDefList)
            {
                // An objID of -1, meaning no Object row for the UID, still lets Resource rows be
                // created. Only the link step below is skipped.
                int objID = GetObjectID(objDef.Uuid, conn);

                //Create a list of Resource IDs
                List<int> resourceIDList = new List<int>();

                // Iterate over each resource
                foreach (ObjectLocalResource objResource in objDef.LocalResources)
                {
                    //Test if resource exists
                    rScanCommand.CommandText = "SELECT * FROM Resource WHERE Name = @name AND Path = @path";
                    // Parameters are cleared because this command alternates between the
                    // named-parameter lookup and the formatted link check, and old parameters
                    // would otherwise pile up.
                    rScanCommand.Parameters.Clear();
                    rScanCommand.Parameters.AddWithValue("@name", objResource.Name);
                    rScanCommand.Parameters.AddWithValue("@path", objResource.File);

                    SQLiteDataReader reader = rScanCommand.ExecuteReader();
                    
                    // Type is not part of the match. A second resource with the same Name and Path
                    // but another Type reuses the first row's ID.
                    if (!reader.HasRows)
                    {
                        //Does not exist
                        i = rId;

                        resourceID.Value = i;
                        resourceName.Value = objResource.Name;
                        resourceType.Value = objResource.Type;
                        resourcePath.Value = objResource.File;

                        command.ExecuteNonQuery(); 

                        //Increment by one for Primary Key
                        rId += 1;
                    }
                    else
                    { 
                        //Exists so retrieve the ID lovely!
                        i = (int)reader["ID"];
                    }

                    //Dispose reader
                    reader.Close();

                    //Add i to resource list for removal of stale links
                    if (!resourceIDList.Contains(i))
                    {                    
                        // The list collects every ID the object references in this pass. Listing
                        // the same resource twice yields a single entry and a single link.
                        resourceIDList.Add(i);
                    }

                    //Now handling unique relational table for resources and objects
                    //But we need the object ID too so must call here and if successful ..
                    if (objID >= 0)
                    {
                        //Check for existance
                        rScanCommand.CommandText = string.Format("SELECT * FROM Resource_2_Object WHERE ObjectID = \"{0}\" AND ResourceID ='{1}'",objID,i);
                        reader = rScanCommand.ExecuteReader();

                        if (!reader.HasRows)
                        {

                            rObjCommand.Parameters[0].Value = objID;
                            rObjCommand.Parameters[1].Value = i;

                            rObjCommand.ExecuteNonQuery();

                        }

                        //Dispose reader
                        reader.Close();
                    }

                }//Now clean up links

                //Find all existing that correspond to this object id
                List<HomeObjectResource> currRecordsForObjectId = FindResourcesForObject(objID);

                // Deletes only this object's links, by ObjectID and ResourceID.
                SQLiteCommand deleteCommand = new SQLiteCommand(conn);
                deleteCommand.Parameters.AddWithValue("@objectID", objID);

                foreach (HomeObjectResource resource in currRecordsForObjectId)
                {
                    //If resource is no longer in list since last import then delete record from ref table
                    if(resourceIDList.Contains(resource.ID) == false)
                    {
                        // Only the pair with this object is deleted, so other objects that share
                        // the resource keep their links.
                        deleteCommand.CommandText = string.Format("DELETE FROM Resource_2_Object WHERE ObjectID = @objectID AND ResourceID = '{0}'", resource.ID);
                        deleteCommand.ExecuteNonQuery();
                    }
                }

            }
                        
        } // InsertAllResourceRecords

        /// <summary>
        /// Stores each metadata item with its value in Metadata.Name and its item name in
        /// Metadata.Type. Rows are reused when both match, and links are kept in step with the
        /// object's current items in the same way as resources.
        /// </summary>
        private void InsertAllMetadataRecords(List<IObjectDef> objectDefList, SQLiteConnection conn, InsertMode insertMode)
        {
            //Create command
            SQLiteCommand command = new SQLiteCommand(conn);
            SQLiteCommand rObjCommand = new SQLiteCommand(conn);
            SQLiteCommand compCommand = new SQLiteCommand(conn);

            command.CommandText = "INSERT INTO MetaData VALUES(?,?,?)";
            command.Parameters.Add(new SQLiteParameter());
            command.Parameters.Add(new SQLiteParameter());
            command.Parameters.Add(new SQLiteParameter());

            rObjCommand.Parameters.Add(new SQLiteParameter());
            rObjCommand.Parameters.Add(new SQLiteParameter());
            rObjCommand.CommandText = "INSERT INTO MetaData_2_Object VALUES(?,?)";

            //Flags
            int i = 0;
            int md_id = 0;

            //If INSERTMODE.Append "SELECT MAX()" to provide appending pk ID
            Object result;
            // As for resources, only Append mode continues from MAX(ID)+1; Overwrite mode starts
            // from 0.
            if (insertMode == InsertMode.Append)
            {
                result = new SQLiteCommand(conn) { CommandText = "SELECT MAX(ID) FROM Metadata" }.ExecuteScalar();
                if (result.GetType() != typeof(System.DBNull))
                {
                    md_id = Convert.ToInt32(result) + 1;
                }
                else
                {
                    md_id = 0;
                }
            }

            // Iterate over the object definitions
            foreach (IObjectDef objDef in objectDefList)
            {
                int objID = GetObjectID(objDef.Uuid, conn);

                //Create a list of Metadata IDs
                List<int> metaIDList = new List<int>();

                foreach (ObjectMetadataItem metaItem in objDef.Metadata.All)
                {
                    //double quotes not allowed
                    if (metaItem.Value.Contains("\""))
                    {
                        // The replacement is written back into metaItem.Value, so the in-memory
                        // definition keeps the changed text too. For example, 12" becomes 12''
                        // (two single quotes).
                        metaItem.Value = metaItem.Value.Replace("\"", "''");
                    }

                    //Test if metadata exists
                    compCommand.CommandText = "SELECT * FROM Metadata WHERE Name = @name AND Type = @type";
                    compCommand.Parameters.Clear();
                    compCommand.Parameters.AddWithValue("@name", metaItem.Value);
                    compCommand.Parameters.AddWithValue("@type", metaItem.Name);
                    SQLiteDataReader reader = compCommand.ExecuteReader();

                    if (!reader.HasRows)
                    {
                        //Does not exist
                        i = md_id;

                        command.Parameters[0].Value = i;
                        command.Parameters[1].Value = metaItem.Value;
                        command.Parameters[2].Value = metaItem.Name;

                        command.ExecuteNonQuery();

                        //Increment by one
                        md_id += 1;
                    }
                    else
                    {
                        //Exists so retrieve the ID lovely!
                        i = (int)reader["ID"];
                    }

                    //Dispose reader
                    reader.Close();

                    //Add to list of IDs for deleting stale links
                    if (!metaIDList.Contains(i))
                    {
                        metaIDList.Add(i);
                    }

                    //Check for existance in relational table
                    compCommand.CommandText = string.Format("SELECT * FROM Metadata_2_Object WHERE ObjectID = \"{0}\" AND MetadataID ='{1}'", objID, i);

                    reader = compCommand.ExecuteReader();

                    if (!reader.HasRows)
                    {
                        rObjCommand.Parameters[0].Value = objID;
                        rObjCommand.Parameters[1].Value = i;

                        rObjCommand.ExecuteNonQuery();
                    }

                    //Dispose reader
                    reader.Close();
                }
                //Now remove all references that are no longer valid. This keeps our ref table in DB sync
                List<HomeMetadata> currRecordsForObjectId = FindMetadataForObject(objID);

                // The delete is limited to this object's ID, so metadata shared with other objects
                // keeps their links.
                SQLiteCommand deleteCommand = new SQLiteCommand(conn);
                deleteCommand.Parameters.AddWithValue("@objectID", objID);

                foreach (HomeMetadata metadata in currRecordsForObjectId)
                {
                    //If metadata is no longer in list since last import then delete record from ref table
                    if(metaIDList.Contains(metadata.ID) == false)
                    {
                        deleteCommand.CommandText = string.Format("DELETE FROM Metadata_2_Object WHERE ObjectID = @objectID AND MetadataID = '{0}'", metadata.ID);
                        deleteCommand.ExecuteNonQuery();
                    }
                }
            }
            
        } // InsertAllMetadataRecords

        /// <summary>
        /// Loads the local character-type inventory and writes one row per item with IDs from 0.
        /// Those IDs only fit an emptied table, which is how Rebuild calls it.
        /// </summary>
        private void InsertAllDefaultInventoryRecords(SQLiteConnection conn)
        {

            // Create query commands
            SQLiteCommand command = new SQLiteCommand(conn);

            command.CommandText = "INSERT INTO DefaultInventory VALUES(?,?)";
            command.Parameters.Add(new SQLiteParameter());
            command.Parameters.Add(new SQLiteParameter());

            // Open the Inventory manager for local default items
            Home.Inventory.Inventory inv = Home.Inventory.Inventory.CreateFromLocalType(m_LocalResourceRoot, Home.Inventory.LocalInventoryType.Character);

            //loop through to get uupid
            int i = 0;
            foreach (Home.Inventory.InventoryItem objItem in inv.Items)
            {
                command.Parameters[0].Value = i++;
                command.Parameters[1].Value = objItem.UUID;
                command.ExecuteNonQuery();
            } 
        
        } // InsertAllDefaultInventoryRecords

        /// <summary>
        /// Loads the local object catalogue and writes each entry's Uuid text with IDs from 0, for
        /// the same emptied-table case as the inventory.
        /// </summary>
        private void InsertAllCatalogueRecords(SQLiteConnection conn)
        {
            // Create query commands
            SQLiteCommand command = new SQLiteCommand(conn);

            command.CommandText = "INSERT INTO ObjectCatalogue VALUES(?,?)";
            command.Parameters.Add(new SQLiteParameter());
            command.Parameters.Add(new SQLiteParameter());

            // Open the local object catalogue
            ObjectCatalogue catalogue = ObjectCatalogue.CreateFromLocalType(m_LocalResourceRoot);

            //loop through to get uupid
            int i = 0;
            foreach (Uuid objItem in catalogue.Entries)
            {
                command.Parameters[0].Value = i++;
                command.Parameters[1].Value = objItem.ToString();
                command.ExecuteNonQuery(); 
            } 
        
        } // InsertAllCatalogueRecords

        /// <summary>
        /// Empties all nine tables in one transaction and commits before returning. No foreign keys
        /// are declared, so the order of the deletes does not matter.
        /// </summary>
        private void DeleteAllRecords(SQLiteConnection conn)
        {
            //Start object insert to allow for 
            SQLiteTransaction deleteTrans = conn.BeginTransaction();

            //Save a round trip to db
            SQLiteCommand command = new SQLiteCommand(conn);

            //Object
            command.CommandText = "DELETE  FROM Object";
            command.ExecuteNonQuery();

            //Resource
            command.CommandText = "DELETE FROM Resource";
            command.ExecuteNonQuery();

            //Metadata
            command.CommandText = "DELETE FROM Metadata";
            command.ExecuteNonQuery();

            //Relational Tables
            command.CommandText = "DELETE FROM Resource_2_Object";
            command.ExecuteNonQuery();

            command.CommandText = "DELETE FROM Metadata_2_Object";
            command.ExecuteNonQuery();

            //Components And Sub Tables
            command.CommandText = "DELETE FROM HeaderComponent";
            command.ExecuteNonQuery();

            //Inventory Table
            command.CommandText = "DELETE FROM DefaultInventory";
            command.ExecuteNonQuery();

            //Catalogue Table
            command.CommandText = "DELETE FROM ObjectCatalogue";
            command.ExecuteNonQuery();

            //ODC
            command.CommandText = "DELETE FROM ODC";
            command.ExecuteNonQuery();

            deleteTrans.Commit();
                
        } // DeleteAllRecords

        /// <summary>
        /// The ID columns are declared int, not INTEGER, so in SQLite they are not aliases for the
        /// rowid and are never assigned automatically. This is why every insert computes IDs
        /// itself.
        /// </summary>
        private void CreateObjectDBTables(SQLiteConnection connection)
        { 
            List<string> objectDBStatements = new List<string>();

            //Create Object Table
            objectDBStatements.Add("CREATE TABLE IF NOT EXISTS Object(ID int CONSTRAINT pkey PRIMARY KEY, UID text, Name text, InInventory int, InCatalogue int)");

            //Create Resource Table
            objectDBStatements.Add("CREATE TABLE IF NOT EXISTS Resource(ID int  CONSTRAINT pkey PRIMARY KEY,Name text, Path text, Type text)");

            //Create Resource_2_Object relational
            objectDBStatements.Add("CREATE TABLE IF NOT EXISTS Resource_2_Object(ObjectID int,ResourceID int)");

            //Create  Metadata Table
            objectDBStatements.Add("CREATE TABLE IF NOT EXISTS Metadata(ID int CONSTRAINT pkey PRIMARY KEY,Name text,Type text)");

            //Create Metadata_2_Object relational
            objectDBStatements.Add("CREATE TABLE IF NOT EXISTS Metadata_2_Object(ObjectID int, MetadataID int)");

            //Create Header Component Sub Table
            objectDBStatements.Add("CREATE TABLE IF NOT EXISTS HeaderComponent(ID int CONSTRAINT pkey PRIMARY KEY, Name text, Description text, Author text, Object_Version text, ObjectID int)");

            //Create Default Inventory Sub Table
            objectDBStatements.Add("CREATE TABLE IF NOT EXISTS DefaultInventory(ID int CONSTRAINT pkey PRIMARY KEY, UUID text)");

            //Create Catalogue Sub Table
            objectDBStatements.Add("CREATE TABLE IF NOT EXISTS ObjectCatalogue(ID int CONSTRAINT pkey PRIMARY KEY, UUID text)");
            
            //Create ODC Table
            StringBuilder sb = new StringBuilder();
            sb.Append("CREATE TABLE IF NOT EXISTS ODC(");
            sb.Append("ID int CONSTRAINT pkey PRIMARY KEY,");
            sb.Append("UID text");
            sb.Append(",Name text,");
            sb.Append("Description text,");
            sb.Append("Maker text,");
            sb.Append("MakerImage text,");
            sb.Append("SmallImage text,");
            sb.Append("LargeImage text,");
            sb.Append("Language text)");
            objectDBStatements.Add(sb.ToString());

            SQLiteTransaction exeTrans = connection.BeginTransaction();

            SQLiteCommand command = new SQLiteCommand(connection);
            

            foreach (string sql in objectDBStatements)
            {
                command.CommandText = sql;

                // A failing statement is skipped silently and the rest still run; all the
                // statements are committed together afterwards.
                try
                {
                    command.ExecuteNonQuery();
                }
                catch { }
            }

            exeTrans.Commit();

        } // CreateOBJDB

        /// <summary>
        /// EndInvoke rethrows any exception thrown by Rebuild on the callback thread. In that case
        /// the exception is caught and the completion event is posted with a failure message.
        /// </summary>
        private void DBRebuildComplete(IAsyncResult ar)
        {
            //Get the delegate
            MethodInvokeDelegate dlgt = (MethodInvokeDelegate)ar.AsyncState;

            //End the call
            string completeMsg = "DB Rebuild Complete";
            try
            {
                dlgt.EndInvoke(ar);
            }
            catch (Exception err)
            {
                completeMsg = "DB Rebuild Failed: " + err.Message;
            }

            //Lack of eloquence in this block is extreme shame ->
            SendOrPostCallback sendCallback = ((state) =>
            {
                if (OnDBRebuildComplete != null)
                {
                    this.OnDBRebuildComplete(this, new HomeObjectDBRebuildEventArgs(completeMsg));
                }
            });

            //Go out with bang!
            m_AsyncOp.PostOperationCompleted(sendCallback, null);

            return;

        } // DBRebuildComplete

        /// <summary>
        /// Raised synchronously on whatever thread runs Rebuild, without marshalling. In an async
        /// rebuild, handlers run on the worker thread.
        /// </summary>
        private void FireProgressMessage(string msg)
        {
            if (OnDBRebuildProgress != null)
            {
                OnDBRebuildProgress(this, new HomeObjectDBRebuildEventArgs(msg));
            }
        }

        #region Create Helpers


        /// <summary>
        /// The catalogue argument is taken from the row's InCatalogue column.
        /// </summary>
        private HomeObject CreateObjectFromRecord(DbDataRecord record)
        {
            //UID, Name, Lang
            HomeObject obj = new HomeObject((int)record["ID"], (string)record["UID"], (string)record["Name"], (int)record["InInventory"], (int)record["InCatalogue"]);
            
            // The (int) casts depend on the ID and flag columns being declared int, which the
            // provider returns as Int32.
            return obj;
        }

        /// <summary>
        /// Description is not copied here; GetOdcDataForObject is the reader that fills it.
        /// </summary>
        private HomeOdcData CreateOdcFromRecord(DbDataRecord record)
        {
            HomeOdcData obj = new HomeOdcData((int)record["ID"], (string)record["UID"], (string)record["Name"], (string)record["Language"]);
            obj.SmallImagePath = record["SmallImage"].ToString();
            obj.LargeImagePath = record["LargeImage"].ToString();
            obj.MakerImagePath = record["MakerImage"].ToString();
            obj.Maker = record["Maker"].ToString();
            
            return obj;
        }

        /// <summary>
        /// Keeps the order of recordSet, so the result follows the row order SQLite returned.
        /// </summary>
        private List<HomeObject> CreateObjectListFromRecords(List<DbDataRecord> recordSet)
        {
            List<HomeObject> theObject = new List<HomeObject>();

            foreach (DbDataRecord r in recordSet)
            {
                theObject.Add(CreateObjectFromRecord(r));
            }

            //Get THE object you bault!
            return theObject;

        } // CreateObjectListFRomRecords

        private List<HomeOdcData> CreateOdcListFromRecords(List<DbDataRecord> recordSet)
        {
            List<HomeOdcData> theOdc = new List<HomeOdcData>();

            foreach (DbDataRecord r in recordSet)
            {
                theOdc.Add(CreateOdcFromRecord(r));
            }

            //Get THE object you bault!
            return theOdc;

        } // CreateOdcListFromRecords

        #endregion Helpers

        #region Private Fields
        
        /// <summary>
        /// Signature of the optional per-row callback that RunQuery calls before storing each
        /// record.
        /// </summary>
        private delegate void IterateQueryResultDelegate(DbDataRecord record);
        /// <summary>
        /// Parameterless signature that lets Rebuild be started with BeginInvoke in RebuildAsync.
        /// </summary>
        private delegate void MethodInvokeDelegate();

        private string m_DBPath;
        /// <summary>
        /// Built once in the constructor and used to open every connection in this class.
        /// </summary>
        private string m_ConnectionString;
        private string m_LocalResourceRoot;

        /// <summary>
        /// Used by GetAllObjectsOnDisk and UpdateObjectRecords; InsertAndUpdateObjectRecords builds
        /// its own manager instead.
        /// </summary>
        private ObjectManager m_ObjectMgr;

        /// <summary>
        /// Null until RebuildAsync first runs; it is replaced on every call and used only by
        /// DBRebuildComplete.
        /// </summary>
        private AsyncOperation m_AsyncOp;
         
        #endregion

        #region Public Interface

        /// <summary>
        /// Raised by RunQuery after each successful query, including those made internally during a
        /// rebuild, with the row count.
        /// </summary>
        public event SearchCompleteDelegate OnSearchComplete;
        public event RebuildProgressDelegate OnDBRebuildProgress;
        /// <summary>
        /// Raised once per RebuildAsync on the captured context, with "DB Rebuild Complete" or a
        /// failure message holding the exception text.
        /// </summary>
        public event RebuildProgressDelegate OnDBRebuildComplete;
        public delegate void SearchCompleteDelegate(object sender, HomeObjectDBEventArgs e);
        public delegate void RebuildProgressDelegate(object sender, HomeObjectDBRebuildEventArgs e);

        internal HomeObjectDB(string DBPath, string LocalResourceRoot)
        {
            m_DBPath = DBPath;
            // The useutf16encoding option makes the provider create a new database file with
            // UTF-16 text encoding. No file or connection is opened here.
            m_ConnectionString = string.Format("data source={0};useutf16encoding=True", DBPath);
            m_LocalResourceRoot = LocalResourceRoot;
            m_ObjectMgr = new ObjectManager();
       
        } // HomeObjectDB

        /// <summary>
        /// True when the database file is missing or zero bytes long. A file that has tables but no
        /// rows is not reported as Empty.
        /// </summary>
        public Boolean Empty
        {
            get
            {
                Boolean r = false;
                
                //Empty if file does not exist
                if (File.Exists(m_DBPath) == false)
                {
                    r = true;
                }
                else
                {
                    //Otherwise test for file length
                    FileInfo info = new FileInfo(m_DBPath);
                    if (info.Length == 0)
                    {
                        r = true;
                    }
                }

                return r;

            }   // Get
        
        }   //Empty

        /// <summary>
        /// Returns the database path exactly as passed to the constructor.
        /// </summary>
        public string Path
        {
            get { return m_DBPath; }
        
        }   //Path

        #endregion

    } // HomeObjectDB

} // Home.ObjectDB
