/*
 * Defines jobs that each bring one object's database records up to date from its UID string, with
 * Run as the single entry point.
 */
using System;

using Home.Object;

namespace Home.ObjectDB
{
    internal abstract class DBObjectJob
    {
        internal abstract void Run(HomeObjectDB db, String objUID);
    }

    internal class DBObjectAddJob : DBObjectJob
    {
        internal override void Run(HomeObjectDB db, String objUID)
        {
            // A negative ID means the object has no record yet, so it is inserted; otherwise the
            // add job only updates, like the update job.
            if (db.GetIDForObject(objUID) < 0)
            {
                db.InsertAndUpdateObjectRecords(objUID);
            }
            else
            {
                db.UpdateObjectRecords(new Uuid(objUID));
            }
        }
    }

    internal class DBObjectUpdateJob : DBObjectJob
    {
        internal override void Run(HomeObjectDB db, String objUID)
        {
            db.UpdateObjectRecords(new Uuid(objUID));
        }
    }

}
