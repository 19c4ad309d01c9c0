/*
 * Wraps ICommandService registration so that callers get back a CommandInfo or MenuInfo describing
 * what they registered.
 */
using System.Windows.Forms;

namespace Pridaren.Editors.Services
{
    /// <summary>Registration through an ICommandService that hands back what was registered.</summary>
    public static partial class CommandServices
    {
        public static void RegisterCommand(ICommandService service, object commandTag, CommandVisibility visibility, ICommandClient client)
        {
            // Returns nothing, since a standard command's menu, text and shortcut come from the
            // service.
            service.RegisterCommand(commandTag, visibility, client);
        }

        public static CommandInfo RegisterCommand(ICommandService service, object commandTag, object menuTag, object groupTag,
            string menuText, string description, Keys shortcut, object image, CommandVisibility visibility, ICommandClient client)
        {
            service.RegisterCommand(commandTag, menuTag, groupTag, menuText, description, shortcut, image, visibility, client);
            // Only the host's own CommandService can hand back the created menu item; with any
            // other service MenuItem stays null.
            var host = service as Host.CommandService;
            return new CommandInfo(commandTag, menuTag, groupTag, menuText, description, shortcut, visibility)
            {
                MenuItem = host != null ? host.GetMenuItem(commandTag) : null
            };
        }

        public static MenuInfo RegisterMenu(ICommandService service, object menuTag, string menuText, string description)
        {
            service.RegisterMenu(menuTag, menuText, description);
            // The returned MenuInfo carries a new ToolStrip of its own.
            return new MenuInfo(menuTag, menuText, description);
        }
    }
}
