using System.Collections.Generic;

using Pridaren.Collections;
using Pridaren.Editors.Models;
using Pridaren.Editors.Services;

using Pridaren.Editors.Plugins;

using Pridaren.Editors.Selection;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Plugin that defines commands to select All, none, or inverted selection of items in an editor</summary>
    public class StandardSelectionCommands : EditorCommandPlugin
    {
        #region IInitializable Interface Overrides
        /// <summary>
        /// Registers the "Select All", "Deselect All", and "Invert Selection" standard commands
        /// as editor commands</summary>
        /// <param name="plugins">PluginDictionary that contains services that plugin can use</param>
        /// <returns>True iff initialization succeeded</returns>
        protected override bool Init(PluginDictionary plugins)
        {
            if (!base.Init(plugins))
                return false;

            CommandServices.RegisterCommand(CommandService, StandardCommand.EditSelectAll, CommandVisibility.Menu, this);
            CommandServices.RegisterCommand(CommandService, StandardCommand.EditDeselectAll, CommandVisibility.Menu, this);
            CommandServices.RegisterCommand(CommandService, StandardCommand.EditInvertSelection, CommandVisibility.Menu, this);
            return true;
        }
        #endregion

        #region EdtiorCommandPlugin Overrides
        /// <summary>
        /// Gets name/description of command for UI display</summary>
        /// <param name="commandTag">Standard command identifier; it will be one of EditSelectAll,
        /// EditDeselectAll, EditInvertSelection</param>
        /// <param name="editor">Document editor in which command will take effect</param>
        /// <returns>Name of command, such as "Select all selections"</returns>
        protected override string GetCommandName(object commandTag, DomEditor editor)
        {
            switch ((StandardCommand)commandTag)
            {
                case StandardCommand.EditSelectAll:
                    return Localization.SelectAll;
                case StandardCommand.EditDeselectAll:
                    return Localization.DeselectAll;
                case StandardCommand.EditInvertSelection:
                    return Localization.InvertSelection;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Applies a command invoked on the given editor
        /// Should never be called for commands that do not modify the document.</summary>
        /// <param name="commandTag">Standard command identifier; it will be one of EditSelectAll,
        /// EditDeselectAll, EditInvertSelection</param>
        /// <param name="editor">The current document editor</param>
        /// <param name="doing">If true, do the command. If false, query whether item is enabled.</param>
        /// <returns>True iff command was successful</returns>
        protected override bool DoCommand(object commandTag, DomEditor editor, bool doing)
        {
            // We only support selection of objects in an object editor not on a tab page; An example
            // editor that wouldn't work here is the ProjectLister view, which shows all opened projects
            if (editor is ProjectLister)
                return false;

            // In query mode, SelectAll tests IsEmpty. In do mode, it tests the actual count of
            // AllObjects.
            bool success = false;
            if (commandTag is StandardCommand)
            {
                Multiselection<Path<DomObject>> mainSelection = editor.Context.Selection;
                switch ((StandardCommand)commandTag)
                {
                    case StandardCommand.EditSelectAll:
                        if (!doing)
                        {
                            success = !editor.IsEmpty;
                        }
                        else
                        {
                            ICollection<Path<DomObject>> allObjects = editor.AllObjects;
                            success = allObjects.Count > 0;
                            if (success)
                            {
                                // Set selection based on all objects in current view
                                mainSelection.SetRange(allObjects);
                            }
                        }
                        break;
                    case StandardCommand.EditDeselectAll:
                        // Enabled only when something is already selected, in both query and do
                        // mode.
                        success = editor.LogicalSelection.Count > 0;
                        if (success && doing)
                        {
                            // Deselect everything and return
                            mainSelection.Clear();
                        }
                        break;
                    case StandardCommand.EditInvertSelection:
                        if (!doing)
                        {
                            success = !editor.IsEmpty && editor.LogicalSelection.Count > 0;
                        }
                        else
                        {
                            ICollection<Path<DomObject>> logicalSelection = editor.LogicalSelection;
                            ICollection<Path<DomObject>> allObjects = editor.AllObjects;
                            success = allObjects.Count > 0 && logicalSelection.Count > 0;
                            if (success)
                            {
                                // The selection is copied into a set so each membership test is a
                                // hash lookup. Without it, each test would be a linear scan of the
                                // selection.
                                Set<Path<DomObject>> setLogicalSelection = new Set<Path<DomObject>>(logicalSelection);
                                List<Path<DomObject>> allObjectsCopy = new List<Path<DomObject>>(allObjects);
                                // remove all elements of 'logicalSelection' from 'allObjectsCopy', creating
                                // the inverse selection
                                for (int i = 0; i < allObjectsCopy.Count; )
                                {
                                    if (setLogicalSelection.Contains(allObjectsCopy[i]))
                                        allObjectsCopy.RemoveAt(i);
                                    else
                                        ++i;
                                }

                                // This replaces the whole selection with the complement, keeping
                                // the order of AllObjects.
                                mainSelection.SetRange(allObjectsCopy);
                            }
                        }
                        break;
                }
            }
            return success;
        }
        #endregion
    }
}
