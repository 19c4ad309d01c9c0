using System.Windows.Forms;

namespace Home.Editors.Interfaces
{
    /// <summary>
    /// What the open and save dialogs handed to a view share (a FileDialog in a host).
    /// </summary>
    public interface IFileDialog
    {
        bool RestoreDirectory { get; set; }
        string Filter { get; set; }
        string FileName { get; set; }
        DialogResult ShowDialog();
    }
}
