namespace Home.Editors.Interfaces
{
    /// <summary>
    /// A save-file dialog handed to a view (SaveFileDialog in a host).
    /// </summary>
    public interface IFileSaveDialog : IFileDialog
    {
        bool ValidateNames { get; set; }
        int FilterIndex { get; set; }
    }
}
