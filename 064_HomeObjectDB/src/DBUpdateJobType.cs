/*
 * Kinds of queued database update; None yields no job.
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
