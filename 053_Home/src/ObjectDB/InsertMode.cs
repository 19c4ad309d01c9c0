namespace Home.ObjectDB
{
    /// <summary>
    /// Three insert modes, visible only inside this assembly.
    /// </summary>
    internal enum InsertMode { None, Append, Overwrite }
}
