/*
 * Fixed English display names for the statechart control's commands and undo steps, each returned
 * by a read-only static property so every caller gets the same text for the same action.
 */
namespace Pridaren.Controls.Statecharts
{
    /// <summary>
    /// The statechart commands' and undo steps' names</summary>
    internal static class Localization
    {
        public static string DragStates { get { return "Drag States"; } }
        public static string ResizeState { get { return "Resize State"; } }
        public static string ResizeStatechart { get { return "Resize Statechart"; } }
        public static string DragConnection { get { return "Drag Connection"; } }
        public static string AddStatechart { get { return "Add Statechart"; } }
        public static string Statechart { get { return "Statechart"; } }
        public static string Statecharts { get { return "Statecharts"; } }
        public static string DeletesAllEmptyStatecharts { get { return "Deletes all empty statecharts"; } }
    }
}
