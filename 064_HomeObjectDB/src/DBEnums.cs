/*
 * Search match choices, and an internal None, Append or Overwrite insert mode.
 */
namespace Home.ObjectDB
{
    public enum HomeDBSearchOptions
    {
        ExactMatch,
        LikeMatch
    }

    internal enum InsertMode
    {
        None,
        Append,
        Overwrite
    }
}
