using System.Windows.Forms;

namespace Pridaren.Editors.Services
{
    /// <summary>Docks controls in the main window, each in a group, titled by its Text.</summary>
    public interface IControlHostService
    {
        Form MainForm { get; }

        void RegisterControl(Control control, StandardControlGroup group, IControlHostClient client);

        /// <summary>The image is an Image or the name of one registered with IImageService.</summary>
        void RegisterControl(Control control, StandardControlGroup group, object image, IControlHostClient client);

        void UnregisterControl(Control control);

        /// <summary>Brings the control's tab to the front and focuses it.</summary>
        void Show(Control control);

        /// <summary>Raised when something is dragged over, or dropped on, the main window outside the controls.</summary>
        event DragEventHandler DragOver;
        event DragEventHandler DragDrop;
    }
}
