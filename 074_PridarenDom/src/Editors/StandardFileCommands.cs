using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Xml;

using Pridaren.Collections;
using Pridaren.Editors.Models;
using Pridaren.Editors.PropertyEditing;
using Pridaren.Editors.Services;
using Pridaren.Utilities;
using Sce.Atf;

using IDocument = Pridaren.Editors.Services.IDocument;
using IDocumentClient = Pridaren.Editors.Services.IDocumentClient;
using IDocumentService = Pridaren.Editors.Services.IDocumentService;
using IFileDialogService = Pridaren.Editors.Services.IFileDialogService;
using ISettingsService = Pridaren.Editors.Services.ISettingsService;
using ICommandClient = Pridaren.Editors.Services.ICommandClient;
using ISourceControlService = Pridaren.Dom.Editors.ISourceControlService;
using SourceControlStatus = Pridaren.Dom.Editors.SourceControlStatus;

namespace Pridaren.Dom.Editors
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "m_primarySdiEditor")]
    public class StandardFileCommands : CommandPlugin, ICommandClient, IDocumentClient
    {
        #region Initialization
        protected override bool Init(Pridaren.Editors.Plugins.PluginDictionary plugins)
        {
            if (!base.Init(plugins))
                 return false;

            // make list of plugins that are a DomDocumentEditor
            IEnumerable<IDomDocumentEditor> editors = plugins.GetPlugins<IDomDocumentEditor>();
            foreach (IDomDocumentEditor editor in editors)
            {
                // If several editors are single-document, the last one enumerated becomes the
                // primary.
                if(!editor.EditorInfo.MultiDocument)
                    m_primarySdiEditor = editor;
                // Every close request from an editor goes through Close here, so unsaved work is
                // always offered for saving.
                editor.DocumentClosing += editor_DocumentClosing;
            }

            RegisterCommands(plugins, editors);

            ISettingsService settingsService = plugins.GetPlugin<ISettingsService>();
            // Subscribed before settings are registered, so the first reload can decide whether to
            // create the startup document.
            settingsService.Reloaded += settingsService_Reloaded;
            PropertyDescriptorCollection properties = new PropertyDescriptorCollection(new PropertyDescriptor[] 
            {
                new BoundPropertyDescriptor(this, "AutoNewDocument", Localization.AutoNewDocument, null, Localization.AutoNewDocumentDesc ),
                }
            );
            // The fixed GUID keeps the stored value of this setting under the same key from run to
            // run.
            settingsService.RegisterSettings(new Guid("{90A10510-E230-4914-AACE-E39971BF7425}"), properties);
            settingsService.RegisterUserSettings(Localization.FileCommands, properties);


            m_fileDialogService = plugins.GetPlugin<IFileDialogService>();
            m_documentService = plugins.GetPlugin<IDocumentService>();

            return true;
        }

        /// <summary>
        /// Registers commands for the plugins that implement the IDomDocumentEditor interface</summary>
        protected virtual void RegisterCommands(Pridaren.Editors.Plugins.PluginDictionary plugins, IEnumerable<IDomDocumentEditor> editors)
        {
            bool needToAddCloseAll = false;
            int editorCount = 0;
            foreach (IDomDocumentEditor editor in editors)
            {
                if (editor.EditorInfo.MultiDocument)
                    needToAddCloseAll = true;
                editorCount++;
            }

            CommandService.RegisterCommand(StandardCommand.FileClose, CommandVisibility.Menu, this);

            CommandService.RegisterCommand(StandardCommand.FileSave, CommandVisibility.Default, this);

            CommandService.RegisterCommand(StandardCommand.FileSaveAs, CommandVisibility.Menu, this);

            // Save All is only offered when more than one document can be open at once: several
            // editors, or any editor that holds multiple documents.
            if (needToAddCloseAll || editorCount > 1)
                CommandService.RegisterCommand(StandardCommand.FileSaveAll, CommandVisibility.Default, this);

            int editorIndex = 0;
            foreach (IDomDocumentEditor editor in editors)
            {
                Keys newShortcutKey = Keys.None;
                Keys openShortcutKey = Keys.None;
                // Only the first editor gets Ctrl+N and Ctrl+O, so two editors never claim the
                // same shortcut.
                if (editorIndex == 0) // hook up the usual shortcuts for the first editor
                {
                    newShortcutKey = Keys.N | Keys.Control;
                    openShortcutKey = Keys.O | Keys.Control;
                }
                
                string newIconFile = editor.EditorInfo.NewIconName;
                // With several editors the slash turns "New" into a submenu holding one entry per
                // file type; with one editor the text reads as a plain label.
                string separator = (editorCount > 1) ? "/" : " "; // if there are multiple editors in the application, use this separator to show that the new/open menu items will affect that editor

                CommandService.RegisterCommand(new FileCommandTag(Command.FileNew, editor),
                    StandardMenu.File,
                    StandardCommandGroup.FileNew,
                    Localization.New + separator + editor.EditorInfo.FileType, string.Format(Localization.CreateNew, editor.EditorInfo.FileType),
                    newShortcutKey, newIconFile,
                    (newIconFile != null) ? CommandVisibility.Default : CommandVisibility.Menu, this);
                
                string openIconFile = editor.EditorInfo.OpenIconName;
                CommandService.RegisterCommand(new FileCommandTag(Command.FileOpen, editor),
                    StandardMenu.File,
                    StandardCommandGroup.FileNew, // just goes next to the FileNew commands
                    Localization.Open + " ...", string.Format(Localization.OpenAnExisting, editor.EditorInfo.FileType),
                    openShortcutKey, openIconFile,
                    (openIconFile != null)? CommandVisibility.Default:CommandVisibility.Menu, this);

                editorIndex++;
            }
        }
        #endregion
        #region public properties
        /// <summary>
        /// If true and the very first document did not open any DomDocument, then a new document will be created.
        /// False leaves a blank project.</summary>
        [DefaultValue(true)]
        public bool AutoNewDocument
        {
            get { return m_autoNewDocument; }
            set { m_autoNewDocument = value; }
        }

        /// <summary>
        /// Gets the active DomDocument, or null if none is active</summary>
        public IDomDocument ActiveDocument
        {
            get { return m_documentService.ActiveDocument as IDomDocument; }
        }

        /// <summary>
        /// Gets enumeration of all open DomDocuments</summary>
        public IEnumerable<IDomDocument> OpenDocuments
        {
            get
            {
                // Copies the open list first so callers can close documents while enumerating, as
                // CloseAll does, without changing the service's collection underneath the
                // iterator.
                foreach (IDocument document in new List<IDocument>(m_documentService.OpenDocuments))
                {
                    IDomDocument domDocument = document as IDomDocument;
                    if (domDocument != null)
                        yield return domDocument;
                }
            }
        }
        #endregion
        #region Public methods
        /// <summary>
        /// Open a new document. Creates a new one not associated with a file until the first Save.</summary>
        /// <param name="editor">editor to open new file for</param>
        /// <returns>new file or null if none opened</returns>
        public virtual IDomDocument OpenNewDocument(IDomDocumentEditor editor)
        {
            IDomDocument result = null;
            Uri uri = GetNewDocumentName(editor);
            if (uri != null)
            {
                DomCollection collection = editor.CreateCollection(uri, true);
                if (collection != null)
                {
                    string filePath = PathUtil.SimplifyPath(collection.Uri.OriginalString);
                    // Recorded as untitled so the first Save goes through SaveAs and the user
                    // picks a real name.
                    m_untitledPaths.Add(filePath);
                    result = OpenDocument(filePath, editor, collection, false);
                    if (result != null)
                        RemoveFromRecentDocument(filePath, result.Type);
                }
            }

            return result;
        }

        /// <summary>
        /// Open exist file(s). Opens a file associated with the document pane plugin.</summary>
        /// <param name="editor">editor to open new file for</param>
        /// <returns>true iff at least one document was opened</returns>
        public virtual bool OpenExistingDocument(IDomDocumentEditor editor)
        {
            // set filter string for the file dialog
            string filter = DomDocumentEditor.GetFilterString(editor);

            string[] fileNames = null;
            bool opened = false;

            // if there's a open document use its path
            if (DomDocument.ActiveDocument != null && !IsUntitled(DomDocument.ActiveDocument))
            {
                m_fileDialogService.InitialDirectory = 
                    Path.GetDirectoryName(DomDocument.ActiveDocument.MasterCollection.Uri.LocalPath);
            }
            else if (editor.EditorInfo.InitialDirectory != null)
                m_fileDialogService.InitialDirectory = editor.EditorInfo.InitialDirectory;

            if (m_fileDialogService.OpenFileNames(ref fileNames, filter) == DialogResult.OK)
            {
                foreach (string fileName in fileNames)
                {
                    try
                    {
                        // Done per file, so the next dialog opens in the folder of the last file
                        // chosen; a name with no usable directory is skipped and not opened.
                        m_fileDialogService.InitialDirectory = Path.GetDirectoryName(fileName);
                    }
                    catch (ArgumentException) // if file name doesn't contain a valid directory
                    {
                        continue;
                    }
                    catch (IOException)
                    {
                        continue;
                    }
                    Uri uri = new Uri(fileName, UriKind.RelativeOrAbsolute);
                    DomCollection collection = editor.CreateCollection(uri, false);
                    if (collection != null)
                    {
                        OpenDocument(fileName, editor, collection, true);
                        // Set even when OpenDocument returns null after a failed load, so this
                        // reports that an attempt was made for at least one file.
                        opened = true;
                    }
                }
            }
            return opened;
        }

        /// <summary>
        /// Save a document. Runs Write.</summary>
        /// <param name="document">Target document</param>
        /// <returns>true if the file was saved</returns>
        public virtual bool Save(IDomDocument document)
        {
            if (IsUntitled(document))
            {
                return SaveAs(document);
            }
            // A clean document skips the write and the source-control checkout but still reaches
            // OnDocumentSaved.
            if (document.Dirty)
            {
                if (!OnDocumentSaving(document))
                    return false;
                document.Write();
            }

            return OnDocumentSaved(document);
        }

        /// <summary>
        /// Save a document with a new filename</summary>
        /// <param name="document">document to save new filename for</param> 
        /// <returns>true if saved</returns>
        public bool SaveAs(IDomDocument document)
        {
            string oldPathName = document.PathName;

            string newDocFilename = oldPathName; // use old name as a default

            string filter = GetFilterString(document);

            // if there's a open document use its path
            if (DomDocument.ActiveDocument != null && !IsUntitled(DomDocument.ActiveDocument))
            {
                m_fileDialogService.InitialDirectory =
                    Path.GetDirectoryName(DomDocument.ActiveDocument.MasterCollection.Uri.LocalPath);
            }
            else if (document.Editor.EditorInfo.InitialDirectory != null)
                m_fileDialogService.InitialDirectory = document.Editor.EditorInfo.InitialDirectory;

            // invoke file dialog
            if (m_fileDialogService.SaveFileName(ref newDocFilename, filter) == DialogResult.OK)
            {
                m_fileDialogService.InitialDirectory = Path.GetDirectoryName(newDocFilename);
                if (!DomDocumentEditor.CanHandleUri(document.Editor, newDocFilename))
                {
                    ShowError(Localization.FileExtensionNotSupported);
                    return false;
                }

                Uri uri = new Uri(newDocFilename);
                DomCollection collection = DomEditor.Repository[uri];
                // Another open collection with the same URI blocks the rename; saving over its own
                // current file is still allowed.
                if (collection != null && collection != document.MasterCollection)
                {
                    ShowError(Localization.AFileWithThatNameIsAlreadyOpen);
                    return false;
                }
                else
                {
                    // The document is removed from the service before its path changes and only
                    // re-added after a successful save; SafeSave re-adds it under the old path
                    // when saving throws.
                    m_documentService.Remove(document);
                    // Must run before PathName is reassigned, since the set is keyed by the old
                    // untitled path; afterwards IsUntitled is false and Save writes instead of
                    // recursing into SaveAs.
                    m_untitledPaths.Remove(document.PathName);

                    bool dirty = document.Dirty;

                    document.PathName = newDocFilename;
                    document.MasterCollection.IsReadOnly = false;
                    // The old path and dirty flag are passed so a failed write restores the
                    // document to how it was before the dialog.
                    bool wasSaved = SafeSave(document, oldPathName, dirty);

                    if (wasSaved)
                        m_documentService.Add(document);

                    return wasSaved;
                }
            }
            return false;
        }

        /// <summary>
        /// Save all dirty files</summary>
        /// <returns>true if all of the dirty files were saved. Return value will be false if there were any
        /// errors, or if the user canceled out of saving any file</returns> 
        public bool SaveAll()
        {
            SaveAllNonPrimary();
            // note: returns true if m_primarySdiEditor is null, otherwise run SaveAll(m_primarySdiEditor)
            return m_primarySdiEditor == null || SaveAll(m_primarySdiEditor);
        }

        /// <summary>
        /// Close a document. If the document is dirty, this will ask the user if they'd like to save.</summary>
        /// <param name="document">Document to close</param> 
        /// <returns>true if the document was closed. Also returns true if the document was never opened or is already closed.</returns>
        public bool Close(IDomDocument document)
        {
            if (document == null)
                return true;

            bool result = true;
            if (document.Dirty)
            {
                // prompt user
                string text = "File closing, would you like to save " + document.PathName + "?";
                DialogResult r = m_fileDialogService.ConfirmFileClose(text);
                if (r == DialogResult.Yes)
                {
                    // if closing the primary SDI document, close all documents of the other editors first
                    if (document.Editor == m_primarySdiEditor)
                        result = CloseAllNonPrimary() && SafeSave(document);
                    else
                        result = SafeSave(document);
                }
                else if (r == DialogResult.No)
                {
                    // Discarding still requires the other editors to close first; the dirty flag
                    // is only cleared once they all have, so a cancel leaves this document as it
                    // was.
                    if (document.Editor == m_primarySdiEditor)
                        result = CloseAllNonPrimary();

                    if (result)
                        document.Dirty = false;
                }
                else if (r == DialogResult.Cancel)
                    result = false;
            }

            if (result)
            {
                try
                {
                    // Set before CloseDocument so the DocumentClosing event it raises is ignored
                    // here; the finally clears it even if closing throws.
                    m_closing = true;
                    document.Editor.CloseDocument(document);
                    m_documentService.RemoveFromOpen(document);
                    m_untitledPaths.Remove(document.PathName);
                }
                finally
                {
                    m_closing = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true if the document has not yet been saved under a name chosen by the user</summary>
        /// <param name="document">Document to check</param>
        /// <returns>true if the document is untitled</returns>
        public virtual bool IsUntitled(IDocument document)
        {
            return m_untitledPaths.Contains(document.PathName);
        }
        #endregion

        #region ICommandClient
        /// <summary>
        /// Returns true if the passed command tag can be handled</summary>
        /// <param name="commandTag">Command tag</param>
        /// <returns>False if the command tag is not handled</returns>
        public override bool CanDoCommand(object commandTag)
        {
            bool result = false;

            if (commandTag is StandardCommand)
            {
                switch ((StandardCommand)commandTag)
                {
                    case StandardCommand.FileClose:
                    case StandardCommand.FileSave:
                    case StandardCommand.FileSaveAs:
                    case StandardCommand.FileSaveAll:
                        // Save All is also disabled when there is no active document, even if
                        // other documents are open.
                        result = ActiveDocument != null;
                        break;
                }
            }
            if (commandTag is FileCommandTag)
            {
                // New and Open are always available, even with no documents open.
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Does the command specified</summary>
        /// <param name="commandTag">Command tag</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
        public override void DoCommand(object commandTag)
        {
            if (commandTag is StandardCommand)
            {
                IDomDocument document = ActiveDocument;
                bool ok;

                switch ((StandardCommand) commandTag)
                {
                    case StandardCommand.FileClose:
                        Close(document);
                        break;
                    case StandardCommand.FileSave:
                        ok = SafeSave(document);
                        if(ok)
                            ShowStatus(Localization.DocumentSaved);
                        break;
                    case StandardCommand.FileSaveAs:
                        ok = SaveAs(document);
                        if (ok)
                            ShowStatus(Localization.DocumentSavedAs+ " " + document.PathName);
                        break;
                    case StandardCommand.FileSaveAll:
                        ok = SaveAll();
                        ShowStatus(ok ? Localization.AllDocumentsSaved : Localization.CouldntSaveAllDocuments);
                        break;
                }
            }else
            if (commandTag is FileCommandTag)
            {
                FileCommandTag fct = commandTag as FileCommandTag;
                IDomDocumentEditor editor = fct.Editor;
                // A startup document that was never edited is closed before another document is
                // created or opened, so it does not linger as an empty extra.
                CloseCleanAutoDocument();
                if (fct.Command == Command.FileNew)
                    OpenNewDocument(editor);
                else if (fct.Command == Command.FileOpen)
                    OpenExistingDocument(editor);
            }
        }
        #endregion
        #region IDocumentClient
        /// <summary>
        /// opens a DomDocument from the specified file name, if the type is the same as one of the supported Editors</summary>
        /// <param name="pathName">file path to document in Uri format</param>
        /// <param name="type">expected file type, if not the same as one of the supported Editors nothing is opened</param>
        /// <returns>the document opened or null if a document was not opened</returns>
        public IDocument OpenDocument(string pathName, string type)
        {
            // Same rule as for New and Open: an untouched startup document makes way for the one
            // being opened.
            CloseCleanAutoDocument();
            IDomDocument result = null;

            Uri uri = new Uri(pathName, UriKind.RelativeOrAbsolute);
            // try to match the type with one of the supporting editors
            IEnumerable<IDomDocumentEditor> editors = Plugins.GetPlugins<IDomDocumentEditor>();
            foreach (IDomDocumentEditor editor in editors)
            {
                if (editor.EditorInfo.FileType == type)
                {
                    // Only the first editor whose file type matches is tried; if it cannot handle
                    // the URI, no other editor is tried.
                    if (!DomDocumentEditor.CanHandleUri(editor, uri))
                        break;
                    DomCollection collection = editor.CreateCollection(uri, false);
                    if (collection != null)
                        result = OpenDocument(pathName, editor, collection, true);
                    break;
                }
            }
            return result;
        }
        #endregion

        #region virtual methods

        /// <summary>
        /// Called when document is about to load</summary>
        /// <param name="filePath">document file path</param>
        /// <returns>true, continue loading</returns>
        protected virtual bool OnDocumentLoading(string filePath)
        {
            return true;
        }

        /// <summary>
        /// Called when document is loaded</summary>
        /// <param name="document">loaded document</param>
        protected virtual void OnDocumentLoaded(IDomDocument document)
        {
        }

        /// <summary>
        /// Called when document is about to save</summary>
        /// <param name="document">document about to save</param>
        /// <returns>true, continue saving</returns>
        protected virtual bool OnDocumentSaving(IDomDocument document)
        {
            IEnumerable<ISourceControlService> sourceControlServices = Plugins.GetPlugins<ISourceControlService>();

            // iterate over DomCollections, adding DirtyCollections to the list
            List<DomCollection> dirtyCollections = new List<DomCollection>();

            List<DomCollection> collections = new List<DomCollection>();
            // Works on the active context rather than on the passed document, so the dependent
            // collections and master collection checked are the active ones.
            foreach (DomCollection collection in DomEditorContext.ActiveContext.DependentCollections)
                collections.Add(collection);
            collections.Add(DomEditorContext.ActiveContext.MasterCollection);

            foreach (DomCollection collection in collections)
            {
                if (DomEditorContext.IsCollectionDirty(collection))
                    dirtyCollections.Add(collection);
            }

            // notify all source-control systems that the dirty Dom
            //  files are about to be saved
            foreach (ISourceControlService sourceControlService in sourceControlServices)
            {
                foreach(DomCollection dirtyCollection in dirtyCollections)
                {
                    Uri dirtyDocumentUri = dirtyCollection.Uri;
                    sourceControlService.RefreshStatus(dirtyDocumentUri); 
                    // only checked-in files need to be checked out before saving
                    if (sourceControlService.GetStatus(dirtyDocumentUri) == SourceControlStatus.CheckedIn) 
                        sourceControlService.CheckOut(dirtyDocumentUri);
                }
            }

            return true;
        }

        /// <summary>
        /// Called when document is saved</summary>
        /// <param name="document">saved document</param>
        protected virtual bool OnDocumentSaved(IDomDocument document)
        {
            return true;
        }

        /// <summary>
        /// Called when saving the document fails</summary>
        /// <param name="ex">exception caught while saving document</param>
        protected virtual void OnSaveException(Exception ex)
        {
            ShowError(Localization.ThereWasAProblemSavingAFile + ex.Message);
        }

        /// <summary>
        /// Called when opening the document fails</summary>
        /// <param name="ex">exception caught while saving document</param>
        protected virtual void OnOpenException(Exception ex)
        {
            ShowError(Localization.ThereWasAProblemOpeningAFile + ex.Message);
        }

        /// <summary>
        /// Gets new file name. Can be overridden to use a specific file name scheme, etc.</summary>
        /// <param name="editor">editor to open new file for</param>
        /// <returns>new, unique file name (valid Uri)</returns>
        protected virtual Uri GetNewDocumentName(IDomDocumentEditor editor)
        {
            Uri uri = null;
            string text = null;

            // Assumes every editor declares at least one extension; an empty list throws here.
            string ext = editor.EditorInfo.Extensions[0];
            // Non-primary editors ask for a file name at once with a save dialog; if the user
            // cancels, text stays null and no document is created.
            if (m_primarySdiEditor != null && editor != m_primarySdiEditor)
            {
                // do a save to let user set the name
                string filter = DomDocumentEditor.GetFilterString(editor);
                m_fileDialogService.SaveFileName(ref text, filter);
            }
            else
            {
                // create generic name
                string numberAsString = "";
                // The counter only grows, so names are Untitled, Untitled1, Untitled2 and so on;
                // the first one gets no number.
                int value = m_untitledCount++;
                if (value > 0)
                    numberAsString = value.ToString();

                if (editor.EditorInfo.InitialDirectory != null)
                    text = Path.Combine(editor.EditorInfo.InitialDirectory, ( Localization.Untitled + numberAsString + "." + ext));
                else
                    text = Directory.GetCurrentDirectory() + @"\" + Localization.Untitled + numberAsString + "." + ext;
            }
            if (text != null)
                uri = new Uri(text, UriKind.RelativeOrAbsolute);

            return uri;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Opens new document</summary>
        /// <param name="filePath">document pathname</param>
        /// <param name="editor">editor to open new file for</param> 
        /// <returns>new file or null if none opened</returns>
        // Called by OpenNewDocument, OpenExistingDocument, and OpenDocument.
        private IDomDocument OpenDocument(string filePath, IDomDocumentEditor editor, DomCollection collection, bool read)
        {
            IDomDocument result = null;
            try
            {
                if (OnDocumentLoading(filePath))
                {
                    result = editor.OpenDocument(collection, read);
                    if (result != null)
                    {
                        OnDocumentLoaded(result);
                        m_documentService.Add(result);
                    }
                }
            }
            catch (Exception ex)
            {
                result = null;
                // Failed. Make sure this doesn't leave behind a phantom
                // collection
                DomEditor.Repository.Remove(collection);
                OnOpenException(ex);
            }
            return result;
        }

        private bool SaveAllNonPrimary()
        {
            // save all documents of all other types
            IEnumerable<IDomDocumentEditor> editors = Plugins.GetPlugins<IDomDocumentEditor>();
            foreach (IDomDocumentEditor editor in editors)
            {
                if (editor != m_primarySdiEditor)
                {
                    bool ok = SaveAll(editor);
                    if (!ok)
                        return false;
                }
            }
            return true;
        }

        private bool CloseAllNonPrimary()
        {
            // close all documents of all other types
            IEnumerable<IDomDocumentEditor> editors = Plugins.GetPlugins<IDomDocumentEditor>();
            foreach (IDomDocumentEditor editor in editors)
            {
                if (editor != m_primarySdiEditor)
                {
                    bool ok = CloseAll(editor);
                    if (!ok)
                        return false;
                }
            }
            return true;
        }

        // Saves all dirty documents
        private bool SaveAll(IDomDocumentEditor editor)
        {
            foreach (IDomDocument domDocument in OpenDocuments)
            {
                if (domDocument.Editor == editor)
                {
                    bool ok = SafeSave(domDocument);
                    if (!ok)
                        return false;
                }
            }
            return true;
        }

        // closes all documents of the editor
        private bool CloseAll(IDomDocumentEditor editor)
        {
            foreach (IDomDocument domDocument in OpenDocuments)
            {
                if (domDocument.Editor == editor)
                {
                    bool ok = Close(domDocument);
                    if (!ok)
                        return false;
                }
            }
            return true;
        }

        private bool SafeSave(IDomDocument document)
        {
            return SafeSave(document, document.PathName, document.Dirty);
        }

        private bool SafeSave(IDomDocument document, string pathName, bool dirty)
        {
            bool result = false;
            try
            {
                // Save itself may call SaveAs for untitled documents, which in turn calls
                // SafeSave; the nested call handles its own exceptions.
                result = Save(document);
            }
            catch (Exception ex)
            {
                // A null path means there was no earlier name to go back to, so the document is
                // left out of the service and only the dirty flag and error are restored.
                if (pathName != null)
                {
                    document.PathName = pathName;
                    m_documentService.Add(document);
                }
                document.Dirty = dirty;
                OnSaveException(ex);
            }
            return result;
        }

        private void CloseCleanAutoDocument()
        {
            if (m_autoDocument != null && !m_autoDocument.Dirty)
            {
                Close(m_autoDocument);
                m_autoDocument = null;
            }
        }

        // Helper method for showing errors
        private static void ShowError(string errorMessage)
        {
            // The focused control is the dialog owner, so the message box sits over the window the
            // user is working in.
            Control control = User32.GetFocusedControl();
            MessageBox.Show(control, errorMessage, Localization.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        // Helper method for getting filter string for a document
        private static string GetFilterString(IDomDocument document)
        {
            return DomDocumentEditor.GetFilterString(document.Editor);
        }

        #endregion

        /// <summary>
        /// Command enumeration to distinguish command client commands</summary>
        protected enum Command
        {
            FileNew,
            FileOpen,
        }

        /// <summary>
        /// FileCommandTag which holds a command and a pointer to the editor</summary>
        protected class FileCommandTag
        {
            public Command Command;
            public IDomDocumentEditor Editor;
            public FileCommandTag(Command command, IDomDocumentEditor editor)
            {
                Command = command;
                Editor = editor;
            }
        }

        // Editor event handlers
        private void editor_DocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            // Close raises DocumentClosing itself through CloseDocument, so the flag keeps this
            // handler from prompting a second time for the same document.
            if (!m_closing)
                e.Cancel = !Close(e.Document);
        }

        private void settingsService_Reloaded(object sender, EventArgs e)
        {
            // the first time settings load we'll have an auto-document if settings permit and we have a primary sdi editor.
            if (!m_startedUp)
            {
                bool haveDocument = false; // assume no documents open

                IDomDocumentEditor editor;
                // if there is a document already open
                foreach (IDocument ext in m_documentService.OpenDocuments)
                {
                    // a document was opened last time
                    haveDocument = true;
                    break;
                }

                // only create a document on start up if the setting is true and no document was open previously
                if (m_autoNewDocument && !haveDocument)
                {
                    editor = m_primarySdiEditor; // get a default editor
                    // With no single-document editor, the first registered editor is used instead.
                    if (editor == null)
                        foreach (IDomDocumentEditor currentEditor in Plugins.GetPlugins<IDomDocumentEditor>())
                        {
                            editor = currentEditor;
                            break;
                        }

                    if (editor != null)
                    {
                        m_autoDocument = OpenNewDocument(editor);
                        if (m_autoDocument != null)
                            m_autoDocument.DirtyChanged += autoDocument_DirtyChanged; // so the document goes away as soon as changes are made
                    }
                }
                // Set after the check so later settings reloads never create another startup
                // document.
                m_startedUp = true;
            }
        }

        private void autoDocument_DirtyChanged(object sender, EventArgs e)
        {
            // The first change makes the startup document count as real work, so it stops being
            // tracked and is never closed automatically.
            m_autoDocument.DirtyChanged -= autoDocument_DirtyChanged;
            m_autoDocument = null; // allow it to be gc'd
        }

        private void RemoveFromRecentDocument(string filePath, string type)
        {
            filePath = PathUtil.SimplifyPath(filePath);
            Pridaren.Editors.Host.Internal.DocumentService documentService = m_documentService as Pridaren.Editors.Host.Internal.DocumentService;
            if (documentService != null && documentService.RecentDocumentCount > 0)
            {
                string xmlString = documentService.RecentDocuments;
                XmlDocument xmlDocument = new XmlDocument();
                // No resolver, so loading the recent-documents XML never fetches external entities
                // or DTDs.
                xmlDocument.XmlResolver = null;
                XmlElement rootElement;
                try
                {
                    xmlDocument.LoadXml(xmlString);
                    rootElement = xmlDocument.DocumentElement;
                }
                catch (XmlException)
                {
                    rootElement = null;
                }   
			    
                if (rootElement != null)
                {
                    //Delete
                    XmlNode node = null;
                    XmlNodeList xmlNodeList = rootElement.GetElementsByTagName("info");
                    foreach (XmlNode issue in xmlNodeList)
				    {
					    // Both sides are simplified so the same file written in different forms
					    // still matches; only the first match for the path and type is removed.
					    string s = PathUtil.SimplifyPath(issue.Attributes["path"].Value);
                        string t = issue.Attributes["type"].Value;
                        if (s == filePath && t == type)
                        {
                            node = issue;
                            break;
                        }
				    }
				    if (node != null)
				    {
					    rootElement.RemoveChild(node);
				    }
				    documentService.RecentDocuments = xmlDocument.InnerXml;
                }
            }
        }

        IFileDialogService m_fileDialogService;
        IDocumentService m_documentService;

        int m_untitledCount;

        // Used to prevent recursive call to OnEditorDocumentClosing
        bool m_closing;

        private IDomDocumentEditor m_primarySdiEditor; // needed to be able to save; all non-primary editors will be saved; other primary sdi editors will not be saved

        private Pridaren.Collections.Set<string> m_untitledPaths = new Pridaren.Collections.Set<string>(); // paths of untitled documents

        private bool m_autoNewDocument = true; // configurable setting for newDocument at start; defaults to true

        private bool m_startedUp;
        private IDomDocument m_autoDocument; // auto document, which shouldn't count as "open" if its dirty flag hasn't yet been set.
    }
}
