namespace Home.Editors.Interfaces
{
    /// <summary>
    /// An open-file dialog handed to a view (OpenFileDialog in a host).
    /// </summary>
    public interface IFileOpenDialog : IFileDialog
    {
        string Title { get; set; }
    }
}
