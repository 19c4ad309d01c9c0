using System.IO;

namespace Pridaren.Editors.Services
{
    /// <summary>A service that reports changes to the files registered with it</summary>
    public interface IFileWatcherService
    {
        /// <summary>Raised when a registered file changes on disk</summary>
        event FileSystemEventHandler FileChanged;

        /// <summary>Starts watching the file</summary>
        void Register(string filePath);

        /// <summary>Stops watching the file</summary>
        void Unregister(string filePath);
    }
}
