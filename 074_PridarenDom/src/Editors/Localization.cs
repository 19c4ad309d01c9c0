/*
 * Serves the editors' user-visible text as static read-only properties. Each getter asks the
 * shared Resources.Instance for the entry whose key is the property's own name; when that lookup
 * yields null, the ?? operator returns the English text written after it. Nothing is cached, so
 * every read repeats the lookup and returns whatever the resource source gives at that moment. A
 * new string needs a property with a key literal that matches a resource entry, and a fallback for
 * when the lookup comes back null.
 */
namespace Pridaren.Dom.Editors
{
    // The editors' strings, read from the Strings resource (Strings.resx) like those of PrototypeLister.
    public partial class Localization
    {
        /// <summary>
        /// The key literal and the property name are the same text in each getter. Renaming one
        /// without the other makes the lookup ask for a different entry, and if it then yields null
        /// the fallback is all that shows. The properties run in ordinal key order, which puts
        /// capitals before lower case, so AFileWithThatNameIsAlreadyOpen comes ahead of Add.
        /// </summary>
        public static string AFileWithThatNameIsAlreadyOpen { get { return Resources.Instance.GetString("AFileWithThatNameIsAlreadyOpen") ?? "A file with that name is already open"; } }
        public static string Add { get { return Resources.Instance.GetString("Add") ?? "Add"; } }
        public static string AddAnAsset { get { return Resources.Instance.GetString("AddAnAsset") ?? "Add an asset"; } }
        public static string AddToSourceControl { get { return Resources.Instance.GetString("AddToSourceControl") ?? "Add to source control"; } }
        public static string Alignment { get { return Resources.Instance.GetString("Alignment") ?? "Alignment"; } }
        public static string AllDocumentsSaved { get { return Resources.Instance.GetString("AllDocumentsSaved") ?? "All documents saved"; } }
        public static string AllFiles { get { return Resources.Instance.GetString("AllFiles") ?? "All Files"; } }
        public static string Assets { get { return Resources.Instance.GetString("Assets") ?? "Assets"; } }
        public static string Attribute { get { return Resources.Instance.GetString("Attribute") ?? "Attribute"; } }
        /// <summary>
        /// The backup and startup settings from here on come in pairs: a label key and the same key
        /// with Desc appended, whose fallback is a sentence describing the setting. The two are
        /// tied only by their names, so a setting's label and its description are translated only
        /// when both entries exist.
        /// </summary>
        public static string AutoBackup { get { return Resources.Instance.GetString("AutoBackup") ?? "Auto Backup"; } }
        public static string AutoNewDocument { get { return Resources.Instance.GetString("AutoNewDocument") ?? "Auto new document"; } }
        public static string AutoNewDocumentDesc { get { return Resources.Instance.GetString("AutoNewDocumentDesc") ?? "Whether a new document is made when the application starts"; } }
        public static string BackupDirectory { get { return Resources.Instance.GetString("BackupDirectory") ?? "Backup directory"; } }
        public static string BackupDirectoryDesc { get { return Resources.Instance.GetString("BackupDirectoryDesc") ?? "Folder that backups are written to"; } }
        public static string BackupEnabled { get { return Resources.Instance.GetString("BackupEnabled") ?? "Backup enabled"; } }
        public static string BackupEnabledDesc { get { return Resources.Instance.GetString("BackupEnabledDesc") ?? "Whether documents are backed up automatically"; } }
        public static string BackupInterval { get { return Resources.Instance.GetString("BackupInterval") ?? "Backup interval"; } }
        /// <summary>
        /// The fallback states a unit, minutes. A translated entry should keep that unit so the
        /// described setting still matches its label BackupInterval.
        /// </summary>
        public static string BackupIntervalDesc { get { return Resources.Instance.GetString("BackupIntervalDesc") ?? "Minutes between backups"; } }
        public static string BackupToSameDirectory { get { return Resources.Instance.GetString("BackupToSameDirectory") ?? "Backup to same directory"; } }
        public static string BackupToSameDirectoryDesc { get { return Resources.Instance.GetString("BackupToSameDirectoryDesc") ?? "Whether backups are written beside the documents"; } }
        public static string CheckIn { get { return Resources.Instance.GetString("CheckIn") ?? "Check in"; } }
        public static string CheckOut { get { return Resources.Instance.GetString("CheckOut") ?? "Check out"; } }
        public static string Child { get { return Resources.Instance.GetString("Child") ?? "Child"; } }
        public static string CopyProperty { get { return Resources.Instance.GetString("CopyProperty") ?? "Copy property"; } }
        public static string CopySelection { get { return Resources.Instance.GetString("CopySelection") ?? "Copy selection"; } }
        public static string CouldntSaveAllDocuments { get { return Resources.Instance.GetString("CouldntSaveAllDocuments") ?? "Couldn't save all documents"; } }
        /// <summary>
        /// The {0} in this text is a composite-format placeholder. Passed through string.Format
        /// with "Text File", it reads "Create a new Text File"; shown without formatting, the
        /// braces appear literally. A translated entry needs the same {0} so such a format call
        /// still fills it, and a format call on text with a stray or unmatched brace throws
        /// FormatException.
        /// </summary>
        public static string CreateNew { get { return Resources.Instance.GetString("CreateNew") ?? "Create a new {0}"; } }
        public static string CutSelection { get { return Resources.Instance.GetString("CutSelection") ?? "Cut selection"; } }
        public static string DeleteSelection { get { return Resources.Instance.GetString("DeleteSelection") ?? "Delete selection"; } }
        public static string DeselectAll { get { return Resources.Instance.GetString("DeselectAll") ?? "Deselect all"; } }
        public static string DocumentSaved { get { return Resources.Instance.GetString("DocumentSaved") ?? "Document saved"; } }
        public static string DocumentSavedAs { get { return Resources.Instance.GetString("DocumentSavedAs") ?? "Document saved as"; } }
        public static string DragAndDrop { get { return Resources.Instance.GetString("DragAndDrop") ?? "Drag and drop"; } }
        public static string DragAndDropError { get { return Resources.Instance.GetString("DragAndDropError") ?? "Drag and drop error"; } }
        public static string Editors { get { return Resources.Instance.GetString("Editors") ?? "Editors"; } }
        public static string Error { get { return Resources.Instance.GetString("Error") ?? "Error"; } }
        public static string ExistingAsset { get { return Resources.Instance.GetString("ExistingAsset") ?? "Existing asset"; } }
        public static string Export { get { return Resources.Instance.GetString("Export") ?? "Export"; } }
        public static string FileCommands { get { return Resources.Instance.GetString("FileCommands") ?? "File commands"; } }
        public static string FileExtensionNotSupported { get { return Resources.Instance.GetString("FileExtensionNotSupported") ?? "File extension not supported"; } }
        public static string FormatCommands { get { return Resources.Instance.GetString("FormatCommands") ?? "Format commands"; } }
        public static string GetLatestVersion { get { return Resources.Instance.GetString("GetLatestVersion") ?? "Get Latest Version"; } }
        public static string GridX { get { return Resources.Instance.GetString("GridX") ?? "Grid X"; } }
        public static string GridY { get { return Resources.Instance.GetString("GridY") ?? "Grid Y"; } }
        public static string HorizontalGridStepSize { get { return Resources.Instance.GetString("HorizontalGridStepSize") ?? "Horizontal grid step size"; } }
        /// <summary>
        /// This pair's description key ends in the full word Description, not the Desc suffix the
        /// backup settings use. A lookup that builds the key by appending Desc would miss this
        /// entry.
        /// </summary>
        public static string Indentation { get { return Resources.Instance.GetString("Indentation") ?? "Indentation"; } }
        public static string IndentationDescription { get { return Resources.Instance.GetString("IndentationDescription") ?? "Indentation of the written files"; } }
        public static string InvertSelection { get { return Resources.Instance.GetString("InvertSelection") ?? "Invert selection"; } }
        public static string Layer { get { return Resources.Instance.GetString("Layer") ?? "Layer"; } }
        public static string Layers { get { return Resources.Instance.GetString("Layers") ?? "Layers"; } }
        public static string LockSelection { get { return Resources.Instance.GetString("LockSelection") ?? "Lock selection"; } }
        public static string LuaScript { get { return Resources.Instance.GetString("LuaScript") ?? "Lua Script"; } }
        /// <summary>
        /// MaximumCopies and MaximumCopiesDesc follow the same label and description pairing as the
        /// backup settings above. MaximumCopies sorts ahead of MaximumCopiesDesc because a key is
        /// ordered before any longer key that begins with it.
        /// </summary>
        public static string MaximumCopies { get { return Resources.Instance.GetString("MaximumCopies") ?? "Maximum copies"; } }
        public static string MaximumCopiesDesc { get { return Resources.Instance.GetString("MaximumCopiesDesc") ?? "Maximum number of backup copies kept"; } }
        public static string New { get { return Resources.Instance.GetString("New") ?? "New"; } }
        public static string Open { get { return Resources.Instance.GetString("Open") ?? "Open"; } }
        /// <summary>
        /// Like CreateNew, this is a composite format string with one placeholder, so translations
        /// must keep {0}. Formatting it with "XML File" gives "Open an existing XML File".
        /// </summary>
        public static string OpenAnExisting { get { return Resources.Instance.GetString("OpenAnExisting") ?? "Open an existing {0}"; } }
        public static string Palette { get { return Resources.Instance.GetString("Palette") ?? "Palette"; } }
        public static string PasteClipboard { get { return Resources.Instance.GetString("PasteClipboard") ?? "Paste clipboard"; } }
        public static string PasteProperty { get { return Resources.Instance.GetString("PasteProperty") ?? "Paste property"; } }
        public static string ProceedWithRevert { get { return Resources.Instance.GetString("ProceedWithRevert") ?? "Proceed with revert?"; } }
        public static string Project { get { return Resources.Instance.GetString("Project") ?? "Project"; } }
        public static string Properties { get { return Resources.Instance.GetString("Properties") ?? "Properties"; } }
        public static string PropertyGridEditor { get { return Resources.Instance.GetString("PropertyGridEditor") ?? "Property Grid Editor"; } }
        public static string PythonScript { get { return Resources.Instance.GetString("PythonScript") ?? "Python Script"; } }
        public static string Redo { get { return Resources.Instance.GetString("Redo") ?? "Redo"; } }
        public static string RefreshStatus { get { return Resources.Instance.GetString("RefreshStatus") ?? "Refresh status"; } }
        public static string RemoveChild { get { return Resources.Instance.GetString("RemoveChild") ?? "Remove child"; } }
        /// <summary>
        /// The reset strings come in short and long forms: ResetAll next to ResetAllProperties, and
        /// ResetCurrent next to ResetCurrentProperty. They are separate keys, so each form can be
        /// translated on its own.
        /// </summary>
        public static string ResetAll { get { return Resources.Instance.GetString("ResetAll") ?? "Reset all"; } }
        public static string ResetAllProperties { get { return Resources.Instance.GetString("ResetAllProperties") ?? "Reset all properties"; } }
        public static string ResetCurrent { get { return Resources.Instance.GetString("ResetCurrent") ?? "Reset current"; } }
        public static string ResetCurrentProperty { get { return Resources.Instance.GetString("ResetCurrentProperty") ?? "Reset current property"; } }
        public static string ResetProperty { get { return Resources.Instance.GetString("ResetProperty") ?? "Reset property"; } }
        public static string Revert { get { return Resources.Instance.GetString("Revert") ?? "Revert"; } }
        public static string RevertAddOrCheckOut { get { return Resources.Instance.GetString("RevertAddOrCheckOut") ?? "Revert add or check out"; } }
        /// <summary>
        /// The longest fallback here is a full sentence with its own ending period. It sits next to
        /// ProceedWithRevert, whose fallback is a question, so the two texts read as a statement
        /// and a yes/no question.
        /// </summary>
        public static string RevertWarning { get { return Resources.Instance.GetString("RevertWarning") ?? "Reverting discards all changes made since the file was checked out."; } }
        public static string SelectAll { get { return Resources.Instance.GetString("SelectAll") ?? "Select all"; } }
        public static string SelectByExpression { get { return Resources.Instance.GetString("SelectByExpression") ?? "Select by Expression"; } }
        public static string SetAttribute { get { return Resources.Instance.GetString("SetAttribute") ?? "Set attribute"; } }
        public static string SetValue { get { return Resources.Instance.GetString("SetValue") ?? "Set value"; } }
        public static string Sizing { get { return Resources.Instance.GetString("Sizing") ?? "Sizing"; } }
        public static string SourceControl { get { return Resources.Instance.GetString("SourceControl") ?? "Source control"; } }
        public static string TextFile { get { return Resources.Instance.GetString("TextFile") ?? "Text File"; } }
        /// <summary>
        /// The opening and saving failure messages differ only in one word and use separate keys.
        /// Changing the fallback text changes only what appears when the lookup yields null; a
        /// resource entry with the same key still takes precedence.
        /// </summary>
        public static string ThereWasAProblemOpeningAFile { get { return Resources.Instance.GetString("ThereWasAProblemOpeningAFile") ?? "There was A problem opening A file"; } }
        public static string ThereWasAProblemSavingAFile { get { return Resources.Instance.GetString("ThereWasAProblemSavingAFile") ?? "There was A problem saving A file"; } }
        public static string Undo { get { return Resources.Instance.GetString("Undo") ?? "Undo"; } }
        public static string UnlockSelection { get { return Resources.Instance.GetString("UnlockSelection") ?? "Unlock selection"; } }
        /// <summary>
        /// This key differs from FileExtensionNotSupported even though the fallbacks say nearly the
        /// same thing. The two are independent entries, and changing one leaves the other as it is.
        /// </summary>
        public static string UnsupportedExtension { get { return Resources.Instance.GetString("UnsupportedExtension") ?? "unsupported extension"; } }
        public static string Untitled { get { return Resources.Instance.GetString("Untitled") ?? "Untitled"; } }
        public static string Value { get { return Resources.Instance.GetString("Value") ?? "Value"; } }
        public static string VerticalGridStepSize { get { return Resources.Instance.GetString("VerticalGridStepSize") ?? "Vertical grid step size"; } }
        /// <summary>
        /// The last entry, like every getter above, returns a non-null string whenever the lookup
        /// yields null, because the fallback literal is never null. An empty resource entry is not
        /// null, though, so ?? passes it through as is.
        /// </summary>
        public static string XmlFile { get { return Resources.Instance.GetString("XmlFile") ?? "XML File"; } }
    }
}
