/*
 * Toolbar commands that choose which manipulator the design view uses on linear objects. Init
 * registers two toggle commands and subscribes to repository child insertions. DoCommand registers
 * either InsertPointManipulator or EditTangentManipulator with the design view. UpdateCommand
 * checks a button only when its manipulator type equals the design view's active one. Inserting
 * any object that can provide ILinear also registers InsertPointManipulator, just as choosing
 * EditLinears does.
 */
using System.ComponentModel.Design;
using System.Windows.Forms;

using Sce.Atf;
using Sce.Atf.Applications;

using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;

namespace Pridaren.Games.Editors.Linears
{
    /// <summary>
    /// Exposes commands to switch between layout construction modes and an editing one.
    /// </summary>
    public class LinearManipulatorCommands : CommandPlugin
    {
        /// <summary>
        /// These values are the command tags; CanDoCommand, DoCommand and UpdateCommand ignore any
        /// tag that is not of this enum type.
        /// </summary>
        protected enum Command
        {            
            EditLinears,
            EditTangent
        }        
        private static string CommandGroup = "LinearManipulators";

        #region ICommandClient Members

        protected override bool Init(PluginDictionary plugins)
        {
            bool success = base.Init(plugins);

            // If base initialization fails, nothing is subscribed or registered, m_designView
            // stays null, and the false result is passed back.
            if (success == true)
            {                
                // The handler checks m_designView for null, so a child inserted before the design
                // view lookup below causes no registration.
                DomEditor.Repository.ChildInserted += repository_ChildInserted;

                // register command (used to bring up menu item)
                CommandService.RegisterCommand(
                    Command.EditLinears,
                    StandardMenu.View,
                    CommandGroup,
                    Localization.EditLinear,
                    Localization.EditLinear,
                    Keys.None, 
                    Resources.EditLinearImage,                     
                    CommandVisibility.Toolbar,
                    this);

                // register command (used to bring up menu item)
                CommandService.RegisterCommand(
                    Command.EditTangent,
                    StandardMenu.View,
                    CommandGroup,
                    Localization.EditTangent,
                    Localization.EditTangent,
                    Keys.None,
                    Resources.EditTangentImage,            
                    CommandVisibility.Toolbar,
                    this);
                
                // If no DesignView plugin is found, m_designView stays null. CanDoCommand then
                // returns false for every tag, and DoCommand and UpdateCommand do nothing.
                m_designView = plugins.GetPlugin<DesignView>();
            }

            return success;
        }

        public override void ActivateTarget(CommandContext target)
        {                
        }

        public override bool CanDoCommand(object commandTag)
        {            
            // Only the design view and the tag type are tested, not the enum value, so both
            // commands are enabled or disabled together.
            if (m_designView != null && commandTag is Command)
            {                                
                return true;
            }
            return false;
        }

        public override void DoCommand(object commandTag)
        {
            if (m_designView != null && commandTag is Command)
            {             
                // No mode is stored here; the registered type becomes the state that UpdateCommand
                // later reads back through ActiveManipulator.
                switch ((Command)commandTag)
                {                    
                    case Command.EditLinears:                        
                        // register manipulator as a plugin                        
                        m_designView.RegisterManipulator(typeof(InsertPointManipulator));
                        break;
                    case Command.EditTangent:
                        m_designView.RegisterManipulator(typeof(EditTangentManipulator));                        
                        break;                    
                };
            }
        }

        public override void UpdateCommand(object commandTag, CommandState state)
        {
            if (m_designView != null && commandTag is Command)
            {                                
                switch ((Command)commandTag)
                {                    
                    // The check comes from comparing types. For example, while ActiveManipulator
                    // is EditTangentManipulator, EditLinears is unchecked and EditTangent is
                    // checked.
                    case Command.EditLinears:                                                
                        // update command check properties based on determined values
                        state.Check = m_designView.ActiveManipulator == typeof(InsertPointManipulator);
                        break;                    
                    case Command.EditTangent:
                        state.Check = m_designView.ActiveManipulator == typeof(EditTangentManipulator);
                        break;
                };
            }
        }

        /// <summary>
        /// Handle ChildInserted event when objets are brought into the game. 
        /// Registers the InsertPointManipulator with the design view given the object supports ILinear
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void repository_ChildInserted(object sender, ChildEventArgs e)
        {
            // Only whether the ILinear interface can be created is tested, so every such insertion
            // registers InsertPointManipulator again.
            if (e.NewChild.CanCreateInterface<ILinear>())
            {
                if (m_designView != null)
                {                                        
                    m_designView.RegisterManipulator(typeof(InsertPointManipulator));
                }                
            }
        }

        #endregion

        /// <summary>
        /// Assigned only in Init. A null value turns off both the commands and the insertion
        /// handler.
        /// </summary>
        DesignView m_designView = null;
    }
}
