using System.Windows.Forms;

namespace Pridaren.Editors.Services
{
    /// <summary>The file dialogs; filters are in OpenFileDialog form ("Text (*.txt)|*.txt").</summary>
    public interface IFileDialogService
    {
        /// <summary>The folder a dialog opens in when the file name has none.</summary>
        string InitialDirectory { get; set; }

        DialogResult OpenFileName(ref string fileName, string filter);
        DialogResult OpenFileNames(ref string[] fileNames, string filter);
        DialogResult SaveFileName(ref string fileName, string filter);

        /// <summary>Asks whether to save a changed file before closing it: Yes, No or Cancel.</summary>
        DialogResult ConfirmFileClose(string message);
    }
}
