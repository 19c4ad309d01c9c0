/*
 * Lists the kinds of database update job; None, being first, is the default.
 */
namespace Home.ObjectDB
{
	public enum DBUpdateJobType
	{
		None,
		Add,
		Remove,
		Update,
		Rename
	}
}
