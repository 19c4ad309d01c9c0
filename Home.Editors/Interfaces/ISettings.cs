namespace Home.Editors.Interfaces
{
    /// <summary>
    /// A view's user settings: the diff program and its arguments (%1 the file on disk, %2 the
    /// file from the package).
    /// </summary>
    public interface ISettings
    {
        string DiffProgram { get; set; }
        string DiffParameters { get; set; }
    }
}
