using System;

namespace Pridaren.Editors.Services
{
    /// <summary>The main window's status bar.</summary>
    public interface IStatusService
    {
        /// <summary>A new text field of the given width; 0 takes the space left.</summary>
        IStatusText AddText(int width);

        /// <summary>Shows the message with a progress bar counting to total, and a Cancel button when canCancel.</summary>
        void BeginProgress(string message, long total, bool canCancel);

        /// <summary>Hides the progress shown, with its message and Cancel button.</summary>
        void EndProgress();

        /// <summary>Raised when the user cancels the progress shown.</summary>
        event EventHandler ProgressCancelled;
    }
}
