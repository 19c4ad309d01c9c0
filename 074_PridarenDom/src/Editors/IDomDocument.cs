using System;
using Pridaren.Editors.Services;

namespace Pridaren.Dom.Editors
{
    /// <summary>A document whose contents are a Dom collection and the collections it depends on</summary>
    public interface IDomDocument : IDocument
    {
        /// <summary>Gets the editor that opened the document</summary>
        IDomDocumentEditor Editor { get; }

        /// <summary>Gets the document's own collection</summary>
        DomCollection MasterCollection { get; }

        /// <summary>Gets or sets what the opener keeps with the document (e.g. the asset it was opened for)</summary>
        object Tag { get; set; }

        /// <summary>Raised when the document's path changes</summary>
        event EventHandler PathNameChanged;

        /// <summary>Raised when Dirty changes</summary>
        event EventHandler DirtyChanged;
    }
}
