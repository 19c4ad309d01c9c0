namespace Home.ObjectDB
{
	/// <summary>
	/// This job will DELETE the records of the object identified by its UID.
	/// </summary>
	internal class DBObjectDeleteJob : DBObjectJob
	{
		internal override void Run(HomeObjectDB db, string objUID)
		{
			// Removes every record stored under this UID.
			db.DeleteObjectRecords(objUID);
		}
	}
}
