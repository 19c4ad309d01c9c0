using System.Windows.Forms;

namespace Pridaren.Editors.Services
{
    /// <summary>A menu as it was registered.</summary>
    public class MenuInfo
    {
        public MenuInfo(object menuTag, string menuText, string description)
        {
            MenuTag = menuTag;
            MenuText = menuText;
            Description = description;
        }

        public object MenuTag { get; private set; }
        public string MenuText { get; private set; }
        public string Description { get; private set; }

        /// <summary>The toolbar that shows the menu's controls; the Edit menu's is the command service's toolbar.</summary>
        public ToolStrip ToolStrip { get; set; } = new ToolStrip();

        /// <summary>The standard Edit menu.</summary>
        public static readonly MenuInfo Edit = new MenuInfo(StandardMenu.Edit, "Edit", "Editing commands");
    }
}
