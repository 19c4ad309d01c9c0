namespace Pridaren.Editors.Services
{
    /// <summary>Commands whose menu, group, text and shortcut the command service knows.</summary>
    public enum StandardCommand
    {
        FileSave,
        FileSaveAs,
        FileSaveAll,
        EditUndo,
        EditRedo,
        EditCut,
        EditCopy,
        EditPaste,
        EditDelete,
        EditSelectAll,
        EditLock,
        EditUnlock,
        WindowTileHorizontal,
        WindowTileVertical,
        WindowTileOverlapping,
        Help,
        Help_About,
    }
}
