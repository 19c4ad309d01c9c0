/*
 * Flags for where a registered command is offered, with several alias names.
 */
using System;

namespace Pridaren.Editors.Services
{
    /// <summary>Where a registered command is offered; flags combine.</summary>
    [Flags]
    public enum CommandVisibility
    {
        None = 0,
        Menu = 1,
        Toolbar = 2,
        /// <summary>
        /// ToolBar, Buttons and ApplicationMenu are aliases; Default equals ToolbarAndMenu (3), and
        /// All is 7.
        /// </summary>
        ToolBar = Toolbar,
        Buttons = Toolbar,
        ContextMenu = 4,
        ToolbarAndMenu = Menu | Toolbar,
        Default = Menu | Toolbar,
        ApplicationMenu = Menu,
        All = Menu | Toolbar | ContextMenu,
    }
}
