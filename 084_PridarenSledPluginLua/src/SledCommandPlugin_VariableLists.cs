/*
 * Adds a context menu to list tree views that hold Lua variables. Init registers three commands
 * and subscribes to every view's item menu. When a menu opens on a variable, the variable is kept
 * in m_variable, and the menu offers Add or Remove Watch, depending on whether it is already
 * watched, plus Go To Variable. DoCommand then acts on that kept variable and picks the global,
 * local or upvalue watch service by the variable's interface.
 */
using System.Collections.Generic;
using System.Drawing;
using Pridaren.Dom;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Sled.Controls;
using Pridaren.Sled.Shared;

namespace Pridaren.Sled.Plugin.Lua
{
    /// <summary>
    /// The context menu of the variable windows: add a variable to the watch list or take it
    /// off, and go to where it is used.
    /// </summary>
    class SledCommandPlugin_VariableLists : CommandPlugin
    {
        private enum Command
        {
            AddWatch,
            RemoveWatch,
            GotoVariable,
        }

        private readonly ISledIDE m_ide;
        private readonly ISledLuaWatchGlobal m_globals;
        private readonly ISledLuaWatchLocal m_locals;
        private readonly ISledLuaWatchUpvalue m_upvalues;
        /// <summary>
        /// The variable of the last menu opened on a variable item; null until then, and kept after
        /// the menu closes.
        /// </summary>
        private ISledLuaVarBaseType m_variable;

        public SledCommandPlugin_VariableLists(ISledIDE ide, ISledLuaWatchGlobal globals, ISledLuaWatchLocal locals, ISledLuaWatchUpvalue upvalues)
        {
            m_ide = ide;
            m_globals = globals;
            m_locals = locals;
            m_upvalues = upvalues;
        }

        protected override bool Init(PluginDictionary plugins)
        {
            bool result = base.Init(plugins);
            CommandService.RegisterCommand(Command.AddWatch, null, null, "Add Watch", "Add the variable to the watch list", this);
            CommandService.RegisterCommand(Command.RemoveWatch, null, null, "Remove Watch", "Take the variable off the watch list", this);
            CommandService.RegisterCommand(Command.GotoVariable, null, null, "Go To Variable", "Show where the variable is used", this);
            // ItemContextMenu is static, so menus from every list tree view reach this handler.
            SledListTreeView.ItemContextMenu += ShowContextMenu;
            return result;
        }

        private void ShowContextMenu(SledListTreeView view, DomObject item, Point screenPoint)
        {
            // Items that are not Lua variables get no menu and leave m_variable as it was.
            if (!item.CanCreateInterface<ISledLuaVarBaseType>())
                return;
            m_variable = item.CreateInterface<ISledLuaVarBaseType>();
            List<object> commands = new List<object>();
            // Only one of the two watch commands is offered, so the menu never shows both.
            commands.Add(IsWatched() ? Command.RemoveWatch : Command.AddWatch);
            commands.Add(Command.GotoVariable);
            CommandService.RunContextMenu(commands, screenPoint);
        }

        public override bool CanDoCommand(object commandTag)
        {
            // Every command is off until a variable has been kept.
            return commandTag is Command && m_variable != null;
        }

        public override void DoCommand(object commandTag)
        {
            // True only for AddWatch, so RemoveWatch reaches Watch with add false and takes the
            // removal branch.
            bool add = (Command)commandTag == Command.AddWatch;
            switch ((Command)commandTag)
            {
                case Command.AddWatch:
                case Command.RemoveWatch:
                    // Checked in the order global, local, upvalue; a variable of none of these
                    // types is left alone.
                    if (m_variable is ISledLuaVarGlobalType)
                        Watch(add, m_variable as ISledLuaVarGlobalType, m_globals.LuaWatch_AddGlobal, m_globals.LuaWatch_RemoveGlobal);
                    else if (m_variable is ISledLuaVarLocalType)
                        Watch(add, m_variable as ISledLuaVarLocalType, m_locals.LuaWatch_AddLocal, m_locals.LuaWatch_RemoveLocal);
                    else if (m_variable is ISledLuaVarUpvalueType)
                        Watch(add, m_variable as ISledLuaVarUpvalueType, m_upvalues.LuaWatch_AddUpvalue, m_upvalues.LuaWatch_RemoveUpvalue);
                    break;
                case Command.GotoVariable:
                    m_ide.GotoVariable(m_variable);
                    break;
            }
        }

        private bool IsWatched()
        {
            if (m_variable is ISledLuaVarGlobalType)
                return m_globals.LuaWatch_IsGlobalWatched(m_variable.UniqueName, (ISledLuaVarGlobalType)m_variable);
            if (m_variable is ISledLuaVarLocalType)
                return m_locals.LuaWatch_IsLocalWatched(m_variable.UniqueName, (ISledLuaVarLocalType)m_variable);
            // Any variable that is neither global nor local is treated as an upvalue here.
            return m_upvalues.LuaWatch_IsUpvalueWatched(m_variable.UniqueName, (ISledLuaVarUpvalueType)m_variable);
        }

        /// <summary>
        /// Passes the variable's UniqueName as the key along with the variable itself, so each
        /// watch service receives both.
        /// </summary>
        private void Watch<T>(bool add, T variable, System.Action<string, T> addWatch, System.Action<string, T> removeWatch) where T : ISledLuaVarBaseType
        {
            if (add)
                addWatch(variable.UniqueName, variable);
            else
                removeWatch(variable.UniqueName, variable);
        }
    }
}
