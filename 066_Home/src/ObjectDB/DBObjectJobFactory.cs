/*
 * Maps each job type to a fresh job object, so Remove yields a delete job.
 */
namespace Home.ObjectDB
{
	internal class DBObjectJobFactory
	{
		internal static DBObjectJob Create(DBUpdateJobType jobAction)
		{
			DBObjectJob retJob = null;

			switch (jobAction)
			{
				case DBUpdateJobType.Add:
					{
						retJob = new DBObjectAddJob();
						break;
					}
				case DBUpdateJobType.Update:
					{
						retJob = new DBObjectUpdateJob();
						break;
					}
				case DBUpdateJobType.Remove:
					{
						retJob = new DBObjectDeleteJob();
						break;
					}
				case DBUpdateJobType.Rename:
					{
						retJob = new DBObjectRenameJob();
						break;
					}
			}
			// Any unlisted job type leaves retJob null, so callers must check before calling Run.
			return retJob;
		}
	}
}
