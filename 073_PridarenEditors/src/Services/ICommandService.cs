using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Pridaren.Editors.Services
{
    /// <summary>
    /// Holds the application's commands and shows them in its menus, toolbar and context menus.
    /// A command's image is an Image or the name of one registered with IImageService.
    /// </summary>
    public partial interface ICommandService
    {
        void RegisterMenu(object menuTag, string menuText, string description);

        /// <summary>Registers a StandardCommand, whose menu, text and shortcut are known.</summary>
        void RegisterCommand(object commandTag, CommandVisibility visibility, ICommandClient client);

        void RegisterCommand(object commandTag, object menuTag, object groupTag, string menuText,
            string description, ICommandClient client);

        /// <summary>A "/" in menuText makes a submenu: "Source Control/Check In".</summary>
        void RegisterCommand(object commandTag, object menuTag, object groupTag, string menuText,
            string description, Keys shortcut, object image, CommandVisibility visibility, ICommandClient client);

        /// <summary>
        /// Shows a context menu of the given registered commands at a screen point; null tags and
        /// CommandContext.PopupControlTags.PopupSeparator make separators.
        /// </summary>
        /// <summary>Withdraws the client from the command; the command and its menu and toolbar items go with its last client</summary>
        void UnregisterCommand(object commandTag, ICommandClient client);

        void RunContextMenu(IEnumerable<object> commandTags, Point screenPoint);

        /// <summary>The client asked first for commands that several clients registered.</summary>
        void SetActiveClient(ICommandClient client);
    }
}
