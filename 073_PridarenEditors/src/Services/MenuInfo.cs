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
    }
}
