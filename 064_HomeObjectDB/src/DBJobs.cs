/*
 * Turns a queued update type into an action on the object database. Each job subclass forwards the
 * object UID to one HomeObjectDB method, and the factory picks the subclass. Update and Rename
 * both call UpdateObjectRecords with the UID parsed into a Uuid, while Add and Remove pass the raw
 * string.
 */
using Home;
using Home.ObjEd;

namespace Home.ObjectDB
{
    /// <summary>
    /// Abstract class for defining a database update job.
    /// </summary>
    abstract class DBObjectJob
    {
        internal abstract void Run(HomeObjectDB db, string objUID);
    }

    class DBObjectAddJob : DBObjectJob
    {
        internal override void Run(HomeObjectDB db, string objUID)
        {
            db.InsertAndUpdateObjectRecords(objUID);
        }

    }

    class DBObjectUpdateJob : DBObjectJob
    {
        internal override void Run(HomeObjectDB db, string objUID)
        {
            db.UpdateObjectRecords(new Uuid(objUID));
        }
    }


    class DBObjectDeleteJob : DBObjectJob
    {
        internal override void Run(HomeObjectDB db, string objUID)
        {
            db.DeleteObjectRecords(objUID);
        }
    }

    class DBObjectRenameJob : DBObjectJob
    {
        internal override void Run(HomeObjectDB db, string objUID)
        {
            // Renaming reuses the update path: the records are refreshed for the UID taken from
            // the renamed path.
            db.UpdateObjectRecords(new Uuid(objUID));
        }
    }

    class DBObjectJobFactory
    {
        /// <summary>
        /// Returns null for DBUpdateJobType.None and for any value without a case; every other call
        /// returns a new job instance.
        /// </summary>
        internal static DBObjectJob Create(DBUpdateJobType jobAction)
        {
            DBObjectJob job = null;
            switch (jobAction)
            {
                case DBUpdateJobType.Add:
                    {
                        job = new DBObjectAddJob();
                        break;
                    }
                case DBUpdateJobType.Update:
                    {
                        job = new DBObjectUpdateJob();
                        break;
                    }
                case DBUpdateJobType.Remove:
                    {
                        job = new DBObjectDeleteJob();
                        break;
                    }
                case DBUpdateJobType.Rename:
                    {
                        job = new DBObjectRenameJob();
                        break;
                    }
                case DBUpdateJobType.None:
                    {
                        break;
                    }

            }
            return job;
        }
    }
    
}
