using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Pridaren.Collections;
using Pridaren.Editors.Models;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// A Dom document</summary>
    public class DomDocument : DomEditorContext, IDomDocument, Pridaren.Editors.Services.IDocument
    {
        /// <summary>
        /// Constructor</summary>
        /// <param name="masterCollection">DOM collection with document data</param>
        /// <param name="editor">DOM editor for this document</param>
        public DomDocument(DomCollection masterCollection, DomDocumentEditor editor) : base(masterCollection)
        {
            m_editor = editor;
        }

        /// <summary>
        /// Gets and sets the active document</summary>
        public static DomDocument ActiveDocument
        {
            get 
            {
                // Returns the first open document in OpenContexts order, so the getter depends on
                // that ordering and the setter only changes the active context; null when no
                // document is open.
                foreach (DomDocument doc in OpenDocuments)
                    return doc;
                return null;
            }
            set { ActiveContext = value; }
        }

        /// <summary>
        /// Gets an enumeration of all open documents</summary>
        public static IEnumerable<DomDocument> OpenDocuments
        {
            get
            {
                // Filters the shared context list down to documents, so contexts of other kinds
                // are skipped rather than cast.
                foreach (DomEditorContext context in DomEditorContext.OpenContexts)
                {
                    DomDocument document = context as DomDocument;
                    if (document != null)
                        yield return document;
                }
            }
        }

        /// <summary>
        /// Gets the editor for this document</summary>
        public DomDocumentEditor Editor
        {
            get { return m_editor; }
        }

        #region IDomDocument Members

        /// <summary>
        /// Explicit interface implementation that returns the same editor as the public Editor
        /// property.
        /// </summary>
        IDomDocumentEditor IDomDocument.Editor
        {
            get { return m_editor; }
        }

        /// <summary>
        /// Gets the control containing the document contents</summary>
        public virtual Control Control
        {
            // Null by default, meaning the document has no hosted control; SetControlText and
            // control registration then do nothing.
            get { return null; }
        }

        /// <summary>
        /// Gets the document type, which is same as the editor file type</summary>
        public string Type
        {
            get { return m_editor.EditorInfo.FileType;}
        }
        
        /// <summary>
        /// Gets and sets the path name of the underlying document DOM collection.
        /// Setting this property marks the document as dirty.</summary>
        public virtual string PathName
        {
            get { return MasterCollection.Uri.LocalPath; }
            set
            {
                // Assigning the current path again does nothing, so it neither dirties the
                // document nor raises PathNameChanged.
                if (value != PathName)
                {
                    // RelativeOrAbsolute accepts a relative path here, while UpdateUri later
                    // rebuilds the URI as absolute before reading or writing.
                    MasterCollection.Uri = new Uri(value, UriKind.RelativeOrAbsolute);
                    Dirty = true;
                    OnPathNameChanged(EventArgs.Empty);
                }
            }
        }
                                                                     
        public event EventHandler PathNameChanged;

        /// <summary>Gets or sets what the opener keeps with the document</summary>
        public object Tag { get; set; }
        protected virtual void OnPathNameChanged(EventArgs e)
        {
            // The caption is refreshed before handlers run, so listeners see the control already
            // showing the new path.
            SetControlText();
            EventHandler handler = PathNameChanged;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Keeps the caption's trailing asterisk in step with the dirty flag.
        /// </summary>
        protected override void OnDirtyChanged(EventArgs e)
        {
            SetControlText();
            base.OnDirtyChanged(e);
        }

        public virtual PropertyDescriptorCollection Settings
        {
            get { return PropertyDescriptorCollection.Empty; }
        }

        public event EventHandler DocumentReading;
        protected virtual void OnReading(EventArgs e)
        {
            EventHandler handler = DocumentReading;
            if (handler != null)
                handler(this, e);
        }

        public event EventHandler DocumentRead;
        protected virtual void OnRead(EventArgs e)
        {
            EventHandler handler = DocumentRead;
            if (handler != null)
                handler(this, e);
        }

        public event EventHandler DocumentWriting;
        protected virtual void OnWriting(EventArgs e)
        {
            EventHandler handler = DocumentWriting;
            if (handler != null)
                handler(this, e);
        }

        public event EventHandler DocumentWritten;
        protected virtual void OnWritten(EventArgs e)
        {
            EventHandler handler = DocumentWritten;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Reads the document's contents into the underlying DOM collection</summary>
        public bool Read()
        {
            OnReading(EventArgs.Empty);

            // The URI is normalized before dependent collections are removed and the master is
            // read, so both use the current path.
            UpdateUri();

            // Go through all collections and remove those that will be replaced by our DOM collections while reading.
            foreach (DomCollection collection in DependentCollections)
                DomEditor.Repository.Remove(collection);

            // On a failed read the dirty flag and command queue stay as they were and DocumentRead
            // is not raised.
            if (!MasterCollection.Read(null))
                return false;

            // Clearing undo history after a successful read stops undo from stepping back into
            // content from before the reload.
            SetDirty(MasterCollection, false);
            CommandQueue.Clear();

            OnRead(EventArgs.Empty);

            return true;
        }


        /// <summary>
        /// Writes the document contents to a file/storage at path</summary>
        public virtual bool Write()
        {
            // Locking on the persister type serializes writes from every document, including
            // writes made during a backup.
            lock (typeof(DomPersister))
            {
                OnWriting(EventArgs.Empty);
                UpdateUri();

                // The master is written before its dependents; each write skips collections that
                // are read-only or clean.
                Write(MasterCollection);
                foreach (DomCollection collection in DependentCollections)
                    Write(collection);

                // Don't clear the dirty flag if backing up as we will never want to restore to the backup
                if (!AutoBackupService.CurrentlyBackingUp)
                    CommandQueue.Dirty = false;

                // Always returns true; failures inside Write(collection) surface as exceptions,
                // not as a false result.
                OnWritten(EventArgs.Empty);

                return true;
            }
        }

        private void Write(DomCollection collection)
        {
            // Read-only or clean collections are neither written nor backed up, and their watch
            // state is left untouched.
            if (!collection.IsReadOnly && IsCollectionDirty(collection))
            {
                try
                {
                    // Don't have the file watcher service notify us that
                    // the file changed; we know already since we're writing it.
                    Editor.StopWatchingCollection(collection);

                    // During a backup the data goes to the backup service instead of the
                    // collection's own file.
                    if (AutoBackupService.CurrentlyBackingUp)
                        AutoBackupService.Backup(collection);
                    else
                        collection.Write(null);

                    // The collection is marked clean even after a backup, although the command
                    // queue's dirty flag stays set during backups.
                    SetDirty(collection, false);
                }
                finally
                {
                    // Watching resumes in finally, so a failed write does not leave the file
                    // unwatched.
                    Editor.StartWatchingCollection(collection);
                }
            }
        }
        #endregion

        internal void SetControlText()
        {
            if (Control != null)
            {
                string pathName = PathName;
                // For example, a dirty document at C:\a.xml is shown as "C:\a.xml*".
                if (Dirty)
                    pathName += "*";
                Control.Text = pathName;
            }
        }

        protected virtual void UpdateUri()
        {
            // Only a relative URI is replaced, rebuilt here as absolute from its full path.
            if (!MasterCollection.Uri.IsAbsoluteUri)
                MasterCollection.Uri = new Uri(System.IO.Path.GetFullPath(MasterCollection.Uri.OriginalString));
        }

        private DomDocumentEditor m_editor;
    }

    /// <summary>
    /// Document closing event args</summary>
    public class DocumentClosingEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Closing document</summary>
        public readonly IDomDocument Document;

        /// <summary>
        /// Constructor</summary>
        /// <param name="document">Closing document</param>
        public DocumentClosingEventArgs(IDomDocument document)
        {
            Document = document;
        }
    }
}
