namespace Home.Editors.Interfaces
{
    /// <summary>
    /// The file system as a view asks it (File.Exists in a host).
    /// </summary>
    public interface IFile
    {
        bool Exists(string path);
    }
}
