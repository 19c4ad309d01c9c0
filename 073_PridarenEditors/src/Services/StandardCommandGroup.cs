namespace Pridaren.Editors.Services
{
    /// <summary>Groups of commands within the standard menus, in the order they are shown.</summary>
    public enum StandardCommandGroup
    {
        FileNew,
        File,
        FileAdd,
        FileOther,
        Edit,
        EditInsert,
        EditAdd,
        EditSelectAll,
        EditOther,
        EditPreferences,
        GameInsert,
        LayerElement,
        Build,
        PlugIn,
        Window,
        Help,
        ContextOther,
    }
}
