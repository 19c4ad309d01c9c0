/*
 * Names the IDE's commands, its own menus and the groups its commands are shown in, plus the
 * document languages. The Languages names matter at run time: SledDocument passes a member's
 * ToString() to its editor and returns it as the document's Type.
 */
namespace Pridaren.Sled.Shared
{
    /// <summary>The IDE's command tags.</summary>
    public enum SledCommand
    {
        ProjectNew,
        ProjectOpen,
        ProjectSave,
        ProjectClose,
        ProjectAddFile,
        /// <summary>
        /// Four slots for recently used projects; adding a fifth slot needs a new member here.
        /// </summary>
        ProjectMru1,
        ProjectMru2,
        ProjectMru3,
        ProjectMru4,
        ProjectToggleBreakpoint,
        ProjectClearOutputWindow,
        ProjectChangeAssetDir,
        ProjectViewProjectPaths,
        FileNewText,
        FileOpen,
        FileClose,
        FindReplace,
        Goto,
        DebugStart,
        DebugStep,
        DebugStepOver,
        DebugStepOut,
        DebugStop,
        DebugConnect,
        DebugDisconnect,
        TargetTargets,
        TargetTargetsComboBox,
        TargetTTYFilter,
        TargetDeci3Relay,
        TargetDeci3RelayForm,
        BreakpointAdd,
        BreakpointRemove,
        BreakpointEnable,
        BreakpointDisable,
        BreakpointCondition,
        BreakpointRemoveAll,
        /// <summary>
        /// Unlike the Breakpoint group above, the BreakpointWindow members are tagged as commands
        /// of the breakpoint window.
        /// </summary>
        BreakpointWindowRemove,
        BreakpointWindowRemoveAll,
        BreakpointWindowEnable,
        BreakpointWindowDisable,
        BreakpointWindowCondition,
        BreakpointWindowConditionEnable,
        BreakpointWindowConditionDisable,
    }

    /// <summary>The IDE's own menus.</summary>
    public enum SledMenu
    {
        Project,
        Debug,
        Target,
    }

    /// <summary>The groups the IDE's commands are shown in.</summary>
    public enum SledCommandGroup
    {
        ProjectRecentlyUsed,
        Project,
        Debug,
        Target,
    }

    /// <summary>The kinds of document the IDE makes.</summary>
    public enum Languages
    {
        /// <summary>
        /// The member names are used as strings for the editor's language and the document Type, so
        /// renaming Text or Lua changes both.
        /// </summary>
        Text,
        Lua,
    }
}
