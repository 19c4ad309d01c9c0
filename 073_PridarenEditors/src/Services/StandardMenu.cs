namespace Pridaren.Editors.Services
{
    /// <summary>The main menus every host has, in menu bar order.</summary>
    public enum StandardMenu
    {
        File,
        Edit,
        View,
        Modify,
        Add,
        Game,
        Window,
        Help,
        Context,
    }
}
