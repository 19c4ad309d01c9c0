/*
 * Two search matching modes; ExactMatch, listed first, is the default value.
 */
namespace Home.ObjectDB
{
	public enum HomeDBSearchOptions
	{
		ExactMatch,
		LikeMatch
	}
}
