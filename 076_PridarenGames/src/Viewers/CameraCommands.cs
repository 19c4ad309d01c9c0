/*
 * Registers four camera-mode commands in the View menu and toolbar. DoCommand records the chosen
 * mode in m_mode. UpdateCommand checks only the command equal to m_mode, so the marks act as one
 * choice.
 */
using System.Windows.Forms;

using Pridaren.Dom.Editors;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;

namespace Pridaren.Games.Viewers
{
    /// <summary>
    /// The View menu's camera modes (arcball, Maya, fly, walk): one is checked at a time. The
    /// design controls' camera controller (Pridaren.Graphics) orbits, pans and dollies in every
    /// mode.</summary>
    public class CameraCommands : EditorCommandPlugin
    {
        protected enum Command
        {
            Arcball,
            Maya,
            Fly,
            Walk,
        }

        private enum CommandGroup
        {
            Camera
        }

        protected override bool Init(PluginDictionary plugins)
        {
            bool ok = base.Init(plugins);
            if (ok)
            {
                Register(Command.Arcball, Localization.CameraArcball, ViewerIcon.Arcball);
                Register(Command.Maya, Localization.CameraMaya, ViewerIcon.Maya);
                Register(Command.Fly, Localization.CameraFly, ViewerIcon.Fly);
                Register(Command.Walk, Localization.CameraWalk, ViewerIcon.Walk);
            }
            return ok;
        }

        private void Register(Command command, string text, string image)
        {
            CommandServices.RegisterCommand(CommandService, command, StandardMenu.View, CommandGroup.Camera, text, text, Keys.None, image, CommandVisibility.Menu | CommandVisibility.Toolbar, this);
        }

        protected override bool DoCommand(object commandTag, DomEditor editor, bool doing)
        {
            // Only Command tags are handled, and only while the editor is an IRenderableView;
            // other calls return false.
            if (!(commandTag is Command) || !(editor is IRenderableView))
                return false;
            // When doing is false, nothing changes and the call only reports true.
            if (doing)
                m_mode = (Command)commandTag;
            return true;
        }

        protected override void UpdateCommand(object commandTag, CommandState state, DomEditor editor)
        {
            if (commandTag is Command)
                state.Check = (Command)commandTag == m_mode;
        }

        /// <summary>
        /// Maya is checked until another mode is chosen.
        /// </summary>
        private Command m_mode = Command.Maya;
    }
}
