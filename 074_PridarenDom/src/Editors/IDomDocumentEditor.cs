using System;
using Sce.Atf.Applications;

namespace Pridaren.Dom.Editors
{
    /// <summary>An editor plug-in that makes, opens and closes documents of one file type</summary>
    public interface IDomDocumentEditor
    {
        /// <summary>Gets the file type, extensions and options of the documents</summary>
        DocumentClientInfo EditorInfo { get; }

        /// <summary>Makes the collection of a new (isNew) or existing document</summary>
        DomCollection CreateCollection(Uri uri, bool isNew);

        /// <summary>Opens a document on the collection (reading it first if read is set)</summary>
        IDomDocument OpenDocument(DomCollection collection, bool read);

        /// <summary>Raised when a document of the editor is asked to close</summary>
        event EventHandler<DocumentClosingEventArgs> DocumentClosing;

        /// <summary>Closes the document</summary>
        void CloseDocument(IDomDocument document);
    }
}
