using System.Collections.Generic;
using Pridaren.Editors.Services;

namespace Home.Editors
{
    /// <summary>
    /// The editors' command client for commands that scripts register (menu items of the script
    /// APIs): each command tag is forwarded to its EditorScriptCommand. The scene editor's
    /// SceneEditor.ScriptCommandClient is the same client for its own SceneScriptCommand.
    /// </summary>
    public class ScriptCommandClient : CommandPlugin
    {
        private readonly Dictionary<object, EditorScriptCommand> m_scriptCommands = new Dictionary<object, EditorScriptCommand>();

        /// <summary>The first registration of a tag wins.</summary>
        public void RegisterCommand(object commandTag, EditorScriptCommand scriptCommand)
        {
            if (!m_scriptCommands.ContainsKey(commandTag))
                m_scriptCommands.Add(commandTag, scriptCommand);
        }

        public override bool CanDoCommand(object commandTag)
        {
            EditorScriptCommand scriptCommand;
            return !m_scriptCommands.TryGetValue(commandTag, out scriptCommand) || scriptCommand.CanExecuteCommand();
        }

        public override void DoCommand(object commandTag)
        {
            EditorScriptCommand scriptCommand;
            if (m_scriptCommands.TryGetValue(commandTag, out scriptCommand))
                scriptCommand.ExecuteCommand();
        }
    }
}
