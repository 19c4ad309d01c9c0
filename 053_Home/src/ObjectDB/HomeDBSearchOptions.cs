/*
 * Chooses exact or like matching; Finder passes LikeMatch for names and paths.
 */
namespace Home.ObjectDB
{
    public enum HomeDBSearchOptions
    {
        ExactMatch,
        LikeMatch
    }
}
