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

        /// <summary>Raised when the document's path changes</summary>
        event EventHandler PathNameChanged;

        /// <summary>Raised when Dirty changes</summary>
        event EventHandler DirtyChanged;
    }
}
