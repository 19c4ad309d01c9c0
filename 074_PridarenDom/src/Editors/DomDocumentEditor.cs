using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing.Design;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Pridaren.Editors;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Collections;
using Pridaren.Editors.Models;
using Sce.Atf.Applications;
using IControlHostService = Pridaren.Editors.Services.IControlHostService;
using IDocumentService = Pridaren.Editors.Services.IDocumentService;
using IDocument = Pridaren.Editors.Services.IDocument;

using Pridaren.Editors.Selection;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// DOM document editor</summary>
    public abstract class DomDocumentEditor : DomEditor, IDomDocumentEditor
    {
        /// <summary>
        /// Event to fire when a document is about to close, in case document needs to be saved before closing</summary>
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;

        /// <summary>
        /// Gets the document editor's extension file type</summary>
        public abstract DocumentClientInfo EditorInfo { get; }

        /// <summary>
        /// Creates a previously unused DOM collection for the given URI and 'isNew' state</summary>
        /// <param name="uri">Document URI</param>
        /// <param name="isNew">True if the document should be new; False if to be read from URI</param>
        public abstract DomCollection CreateCollection(Uri uri, bool isNew);

        /// <summary>
        /// Creates a document from a collection</summary>
        /// <param name="collection">Collection with the document data</param>
        protected abstract DomDocument CreateDocument(DomCollection collection);

        /// <summary>
        /// When overridden in a derived class, gets the Type of this document editor's IDomDocuments</summary>
        protected abstract Type DocumentType { get; }

        /// <summary>
        /// Called to initialize the editor resources. You should acquire any references to
        /// PlugInEditor's in this method.</summary>
        protected override bool Init(PluginDictionary plugins)
        {
            // GetPlugin is used, unlike the optional TryGetPlugin calls below, because controls
            // are registered and shown through this service unconditionally.
            m_controlHostService = plugins.GetPlugin<IControlHostService>();

            ContentTypeService contentTypeService = plugins.TryGetPlugin<ContentTypeService>();
            if (contentTypeService != null)
            {
                foreach (string extension in EditorInfo.Extensions)
                    contentTypeService.SetContentType(extension, EditorInfo.FileType);
            }

            // The static field keeps the first document service found by any editor instance; the
            // instance field is set on every Init.
            s_documentService = s_documentService ?? plugins.TryGetPlugin<IDocumentService>();
            m_documentService = plugins.TryGetPlugin<IDocumentService>();

            m_fileWatcherService = plugins.TryGetPlugin<IFileWatcherService>();
            // Without a file watcher service, the start and stop watching calls do nothing.
            if (m_fileWatcherService != null)
                m_fileWatcherService.FileChanged += fileWatcherService_FileChanged;

            // Closes any document whose collection is removed from the repository by other code.
            Repository.CollectionRemoved += repository_CollectionRemoved;

            RegisterPersisters();

            return base.Init(plugins);
        }

        /// <summary>
        /// Invoked when the active document changes, to select which document from the given
        /// list should become active. Can be overridden to provide custom resolution logic.</summary>
        /// <param name="openContexts">Enumeration of open contexts with this plugin as their editor and Equals returning false</param>
        protected override DomEditorContext SelectContext(IEnumerable<DomEditorContext> openContexts)
        {
            foreach (DomEditorContext context in openContexts)
            {
                // Picks the first open context whose runtime type is this editor's document type
                // or a subtype of it.
                if (DocumentType.IsAssignableFrom(context.GetType()))
                    return context;
            }
            return null;
        }


        public IDomDocument OpenDocument(DomCollection collection, bool read)
        {
            // Unsupported extensions return null before any open document is closed.
            if (!CanHandleUri(this, collection.Uri))
                return null;

            // A single-document editor must close every open document first; if any close is
            // refused, the open is abandoned and returns null.
            if (!EditorInfo.MultiDocument)
            {
                // Try to close any open documents.
                List<DomDocument> openDocuments = new List<DomDocument>(DomDocument.OpenDocuments);
                foreach (IDomDocument openDocument in openDocuments)
                {
                    if (!TryCloseDocument(openDocument))
                        return null;
                }
            }

            bool readResult = true;
            // Documents are matched by URI, so opening the same file again activates the existing
            // document instead of creating a second one.
            DomDocument document = FindDocument(collection);
            if (document == null)
            {
                document = CreateDocument(collection);
                // The context is opened before Read so that a failed read can still be cleaned up
                // through CloseDocument below.
                DomEditorContext.OpenContext(document);
                
                if (read)
                    readResult = document.Read();

                // The Tag links the control back to its document; Activate and Close look the
                // document up through it.
                if (document.Control != null)
                    document.Control.Tag = document;

                document.PathNameChanged += document_PathNameChanged;
                RegisterDocumentControl(document);
            }
            else
            {
                DomEditorContext.ActiveContext = document;

                if (document.Control != null)
                    m_controlHostService.Show(document.Control);
            }

            OnDocumentOpened(document, read);

            // Watching starts even when the read fails; CloseDocument then stops it straight away.
            StartWatchingCollection(document.MasterCollection);

            // A failed read closes the document, but it is still returned, so callers get a closed
            // document rather than null.
            if (!readResult)
                CloseDocument(document);

            return document;
        }


        public void CloseDocument(IDomDocument document)
        {
            // Throws if the document is not a DomDocument.
            DomDocument domDocument = (DomDocument)document;
            domDocument.PathNameChanged -= document_PathNameChanged;
            StopWatchingCollection(domDocument.MasterCollection);

            UnregisterDocumentControl(domDocument);

            // Closed first: removing the master collection raises CollectionRemoved, which then
            // finds no open document for it and so does not close this one again.
            DomEditorContext.CloseContext(domDocument);

            // Remove collection from repository
            DomCollection masterCollection = domDocument.MasterCollection;
            if (masterCollection.Repository != null)
                masterCollection.Repository.Remove(masterCollection);

            OnDocumentClosed(domDocument);
        }

        public override void Activate(Control control)
        {
            DomDocument document = control.Tag as DomDocument;
            if (document != null)
            {
                DomDocument.ActiveDocument = document;

                if (m_documentService != null)
                    m_documentService.ActiveDocument = document;
            }
            base.Activate(control);
        }

        /// <summary>
        /// Called when the active control is about to be closed</summary>
        /// <param name="control">ControlInfo of active control</param>
        /// <returns>True iff control can be closed; false to cancel</returns>
        public override bool Close(Control control)
        {
            DomDocument document = control.Tag as DomDocument;
            // Controls that are not documents can always close.
            if (document == null)
                return true;

            bool canClose;
            canClose = TryCloseDocument(document);
            
            // The base Close only runs once the document has agreed to close.
            return canClose && base.Close(control);
        }

        /// <summary>
        /// Returns the editor's file filter string</summary>
        /// <param name="editor">editor</param>
        /// <returns>File filter string, suitable for common dialog</returns>
        public static string GetFilterString(IDomDocumentEditor editor)
        {
            string[] extensions = editor.EditorInfo.Extensions;
            StringBuilder fileFilter = new StringBuilder();
            // With several extensions a combined filter comes first. For FileType "Level" and
            // extensions xml and lvl it gives "Level files (*.xml;*.lvl)|*.xml;*.lvl;|", then one
            // entry per extension.
            if (extensions.Length > 1)
            {
                fileFilter.Append(editor.EditorInfo.FileType);
                fileFilter.Append(" files (");
                foreach (string ext in extensions)
                {
                    fileFilter.Append("*.");
                    fileFilter.Append(ext);
                    fileFilter.Append(";");
                }
                // Drops the trailing ";" from the description part only; the pattern part keeps
                // its trailing ";".
                fileFilter.Length -= 1;
                fileFilter.Append(")|");
                foreach (string ext in extensions)
                {
                    fileFilter.Append("*.");
                    fileFilter.Append(ext);
                    fileFilter.Append(";");
                }
                fileFilter.Append("|");
            }

            foreach (string ext in extensions)
            {
                fileFilter.Append(editor.EditorInfo.FileType);
                fileFilter.Append(" files (*.");
                fileFilter.Append(ext);
                fileFilter.Append(")|");
                fileFilter.Append("*.");
                fileFilter.Append(ext);
                fileFilter.Append("|");
            }
            // Drops the final "|". An empty Extensions array leaves an empty builder, and this
            // line then throws.
            fileFilter.Length -= 1;
            return fileFilter.ToString();
        }

        public static bool CanHandleUri(IDomDocumentEditor editor, string uri)
        {
            string extension = Path.GetExtension(uri);
            // Path.GetExtension returns ".xml"; the dot is trimmed and the comparison ignores
            // case, so "XML" matches "xml".
            extension = extension.TrimStart(new char[] { '.' });
            foreach (string ext in editor.EditorInfo.Extensions)
            {
                if (String.Compare(ext, extension, true) == 0)
                    return true;
            }
            return false;
        }

        public static bool CanHandleUri(IDomDocumentEditor editor, Uri uri)
        {
            // The path is unescaped so encoded characters such as %20 turn into what the file name
            // actually contains.
            string path = Uri.UnescapeDataString(uri.AbsolutePath);
            return CanHandleUri(editor, path);
        }

        #region PlugInEditor Properties and Methods

        /// <summary>
        /// Register each XML file persister for each extension in this editor's info</summary>
        protected virtual void RegisterPersisters()
        {
            foreach (string ext in EditorInfo.Extensions)
            {
                var persister = new DomXmlPersister(ext);
                // One XML persister is registered for each extension whenever Init runs.
                DomPersister.RegisterPersister(persister);
            }
        }

        /// <summary>
        /// Invoked after a document is opened</summary>
        /// <param name="document">Opened document</param>
        /// <param name="read">True if the document was to be read from its file</param>
        protected virtual void OnDocumentOpened(DomDocument document, bool read)
        {
        }

        #endregion

        /// <summary>
        /// Try to cancel the document closing request from a save dialog.
        /// If cancelled, document will not close</summary>
        /// <param name="document">Document to close</param>
        /// <remarks>If there is no document closing listener, the document is closed</remarks>
        protected bool TryCloseDocument(IDomDocument document)
        {
            bool canClose = true;

            // if there's someone listening for document closing events
            EventHandler<DocumentClosingEventArgs> handler = DocumentClosing;
            if (handler != null)
            {
                var documentClosingEventArgs = new DocumentClosingEventArgs(document);
                handler(this, documentClosingEventArgs);
                // When a listener cancels, the document stays open and the caller has to abort
                // whatever it was doing.
                canClose = !documentClosingEventArgs.Cancel;
            }

            if (canClose)
                CloseDocument(document);
            
            return canClose;
        }

        /// <summary>
        /// Invoked after a document is closed</summary>
        /// <param name="document">Closed document</param>
        protected virtual void OnDocumentClosed(DomDocument document)
        {
        }

        /// <summary>
        /// Called when collections in DomNodeRepository are removed</summary>
        /// <param name="sender">Event sender object</param>
        /// <param name="e">Event arguments</param>
        private void repository_CollectionRemoved(object sender, CollectionEventArgs e)
        {
            IDomDocument document = FindDocument(e.OldCollection);
            if (document != null)
                CloseDocument(document);
        }

        /// <summary>
        /// Handle file change from file watching service. If the file that changed
        /// corresponds to an open document, prompt user to reload the document</summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">File change event args</param>
        /// <remarks>We only handle file change events if this editor can handle the given file type</remarks>
        private void fileWatcherService_FileChanged(object sender, FileSystemEventArgs e)
        {
            // if this editor can't handle this file type, ignore the event
            if (!CanHandleUri(this, e.FullPath))
                return;

            DialogResult result;
            foreach (DomDocument document in DomDocument.OpenDocuments)
            {
                // Only the first document with a matching full path is handled; the loop breaks
                // whether the user answers Yes or No.
                if (e.FullPath == Path.GetFullPath(document.PathName))
                {
                    result = MessageBox.Show(m_controlHostService.MainForm,
                        e.FullPath + Environment.NewLine +
                        Environment.NewLine +
                        "The file above was changed outside the editor." + Environment.NewLine +
                        "Reload, and lose all changes made in the editor?",
                        "File Changed, Reload?",
                        MessageBoxButtons.YesNo);

                    if (result != DialogResult.Yes)
                        break;

                    // Reverting discards the in-memory edits before reloading from disk.
                    DomEditorContext.Revert(document.MasterCollection);

                    // Copied first, because clearing a selection while enumerating AllSelections
                    // could change that sequence.
                    List<Multiselection<Path<DomObject>>> selections = new List<Multiselection<Path<DomObject>>>();
                    foreach (Multiselection<Path<DomObject>> selection in document.AllSelections)
                        selections.Add(selection);

                    foreach (Multiselection<Path<DomObject>> selection in selections)
                        selection.Clear();

                    // Read also clears the dirty flag and the undo history.
                    document.Read();
                    break;
                }
            }
        }

        /// <summary>
        /// Called when the docment's path name changed</summary>
        /// <param name="sender">Event sender object</param>
        /// <param name="e">Event arguments</param>
        private void document_PathNameChanged(object sender, EventArgs e)
        {
            DomDocument document = sender as DomDocument;
            // Re-registering makes the control host take up the new path and caption.
            UnregisterDocumentControl(document);
            RegisterDocumentControl(document);
        }

        /// <summary>
        /// Find the open document with the collection passed in</summary>
        /// <param name="collection">Collection to look for</param>
        private DomDocument FindDocument(DomCollection collection)
        {
            foreach (DomDocument document in DomDocument.OpenDocuments)
            {
                if (document.MasterCollection.Uri == collection.Uri)
                    return document;
            }
            return null;
        }

        private void RegisterDocumentControl(DomDocument document)
        {
            Control control = document.Control;
            if (control != null)
            {
                document.SetControlText();
                m_controlHostService.RegisterControl(control, StandardControlGroup.Center, this);
            }
        }

        private void UnregisterDocumentControl(DomDocument document)
        {
            Control control = document.Control;
            if (control != null)
                m_controlHostService.UnregisterControl(control);
        }

        /// <summary>
        /// Start watching the underlying file which the collection was opened from, if any</summary>
        /// <param name="collection">Collection whose file to watch</param>
        internal void StartWatchingCollection(DomCollection collection)
        {
            string file = collection.Uri.LocalPath;
            // Paths whose folder does not exist, such as unsaved new documents, are never watched
            // or unwatched.
            if (m_fileWatcherService != null && Directory.Exists(Path.GetDirectoryName(file)))
                m_fileWatcherService.Register(file);
        }

        /// <summary>
        /// Stop watching the underlying file which the collection was opened from, if any</summary>
        /// <param name="collection">Collection whose file to stop watching</param>
        internal void StopWatchingCollection(DomCollection collection)
        {
            string file = collection.Uri.LocalPath;
            if (m_fileWatcherService != null && Directory.Exists(Path.GetDirectoryName(file)))
                m_fileWatcherService.Unregister(file);
        }

        private IControlHostService m_controlHostService;
        private IDocumentService m_documentService;
        private IFileWatcherService m_fileWatcherService;
        private static IDocumentService s_documentService;
    }
}
