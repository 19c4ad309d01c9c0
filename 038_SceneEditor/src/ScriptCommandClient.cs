using System.Collections.Generic;
using System.Windows.Forms;
using Pridaren.Editors;
using Pridaren.Editors.PropertyEditing;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Games;

namespace SceneEditor
{
	/// <summary>
	/// Class to provide an interface for the ScriptCommand command line management and
	/// custom handling of commands initiated from the command line utility.
	/// </summary>
    public class ScriptCommandClient : CommandPlugin
    {
        /// <summary>
        /// Subroup per menu types
        /// </summary>
        public enum Group { Custom };

        /// <summary>
        /// Menu types
        /// </summary>
        public enum Menu { Custom };

        /// <summary>
        /// Intializes the plugin
        /// </summary>
        /// <param name="plugins">Plugin dictionary of all other available
        /// plugins</param>
        /// <returns>True if successful, false otherwise</returns>
        protected override bool Init(PluginDictionary plugins)
        {
            // Registration of script commands does not happen here; scripts add them later through
            // RegisterCommand.
            bool success = base.Init(plugins);

            return success;
        }

        /// <summary>
        /// Public method for registration of script commands
        /// </summary>
        /// <param name="commandTag">The unique tag for the command</param>
        /// <param name="scriptCommand">The script command system object</param>
        public void RegisterCommand(object commandTag, SceneScriptCommand scriptCommand)
        {
            // The first registration for a tag wins; a later call with the same tag is silently
            // ignored and its handlers are never reached. A null tag makes the dictionary throw.
            if (!m_scriptCommands.ContainsKey(commandTag))
            {
                m_scriptCommands.Add(commandTag, scriptCommand);
            }
        }

        /// <summary>
        /// Checks if the command is able to be executed
        /// </summary>
        /// <param name="commandTag">The command to test</param>
        public override bool CanDoCommand(object commandTag)
        {
            // Tags not registered here report available, so this never disables commands it
            // doesn't own.
            if (m_scriptCommands.ContainsKey(commandTag))
            {
                SceneScriptCommand scriptCommand = m_scriptCommands[commandTag];
                // Availability is asked of the script on every query, so the answer can change
                // between calls.
                return scriptCommand.CanExecuteCommand();
            }

            return true;
        }

        /// <summary>
        /// Forward a command to a command class
        /// </summary>
        /// <param name="commandTag">The tag identifying the command</param>
        public override void DoCommand(object commandTag)
        {
            // Unknown tags are ignored rather than raising an error.
            if (m_scriptCommands.ContainsKey(commandTag))
            {
                SceneScriptCommand scriptCommand = m_scriptCommands[commandTag];
                scriptCommand.ExecuteCommand();
            }
        }

        /// <summary>
        /// The registry of script commands
        /// </summary>
        private Dictionary<object, SceneScriptCommand> m_scriptCommands = new Dictionary<object,SceneScriptCommand>();
    }
}
