namespace Pridaren.Editors.Services
{
    /// <summary>Commands whose menu, group, text and shortcut the command service knows.</summary>
    public enum StandardCommand
    {
        FileSave,
        FileSaveAs,
        FileSaveAll,
        FileClose,
        EditUndo,
        EditRedo,
        EditCut,
        EditCopy,
        EditPaste,
        EditDelete,
        EditSelectAll,
        EditDeselectAll,
        EditInvertSelection,
        EditLock,
        EditUnlock,
        WindowTileHorizontal,
        WindowTileVertical,
        WindowTileOverlapping,
        Help,
        Help_About,
    }
}
