/*
 * Internal insert modes; None, value zero, is what an unset field holds.
 */
namespace Home.ObjectDB
{
	internal enum InsertMode
	{
		None,
		Append,
		Overwrite
	}
}
