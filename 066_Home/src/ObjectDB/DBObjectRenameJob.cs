/*
 * Rename refreshes the object's stored records, passing its UID wrapped as a Uuid.
 */
namespace Home.ObjectDB
{
	internal class DBObjectRenameJob : DBObjectJob
	{
		internal override void Run(HomeObjectDB db, string objUID)
		{
			db.UpdateObjectRecords(new Home.Object.Uuid( objUID ) );
		}
	}
}
