namespace Home.Object.Attributes
{
    /// <summary>What a user may do with the objects an editor lists (033's ObjectListEditor holds one).</summary>
    public enum Permissions
    {
        None
    }
}
