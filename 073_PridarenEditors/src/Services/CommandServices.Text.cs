namespace Pridaren.Editors.Services
{
    public static partial class CommandServices
    {
        /// <summary>Registers a menu command with its text and description only (no shortcut or image; in the menu)</summary>
        public static CommandInfo RegisterCommand(ICommandService service, object commandTag, object menuTag, object groupTag,
            string menuText, string description, ICommandClient client)
        {
            service.RegisterCommand(commandTag, menuTag, groupTag, menuText, description, client);
            return new CommandInfo(commandTag, menuTag, groupTag, menuText, description, System.Windows.Forms.Keys.None, CommandVisibility.Menu);
        }
    }
}
