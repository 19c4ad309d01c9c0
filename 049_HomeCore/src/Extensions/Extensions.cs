namespace Home.Core.Extensions
{
    /// <summary>
    /// The export wizard (018) imports this namespace; it calls no member of it.
    /// </summary>
    public static class Extensions
    {
    }
}
