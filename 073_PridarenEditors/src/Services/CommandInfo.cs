/*
 * Records what a command was registered with, so callers keep its tags, text, description,
 * shortcut and visibility afterwards. The constructor sets each value once, and MenuItem may be
 * filled in later by code that can find the menu item.
 */
using System.Windows.Forms;

namespace Pridaren.Editors.Services
{
    /// <summary>A command as it was registered.</summary>
    public class CommandInfo
    {
        public CommandInfo(object commandTag, object menuTag, object groupTag, string menuText,
            string description, Keys shortcut, CommandVisibility visibility)
        {
            CommandTag = commandTag;
            MenuTag = menuTag;
            GroupTag = groupTag;
            MenuText = menuText;
            Description = description;
            Shortcut = shortcut;
            Visibility = visibility;
        }

        /// <summary>
        /// Private setters keep these values as they were registered; only MenuItem can be changed
        /// afterwards.
        /// </summary>
        public object CommandTag { get; private set; }
        public object MenuTag { get; private set; }
        public object GroupTag { get; private set; }
        public string MenuText { get; private set; }
        public string Description { get; private set; }
        public Keys Shortcut { get; private set; }
        public CommandVisibility Visibility { get; private set; }

        /// <summary>The command's menu item, null when it shows on no menu.</summary>
        public ToolStripMenuItem MenuItem { get; set; }
    }
}
