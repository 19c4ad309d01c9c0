using System.Collections.Generic;

namespace Pridaren.Editors.Services
{
    /// <summary>The open documents, the active one and the recently used ones.</summary>
    public partial interface IDocumentService
    {
        IEnumerable<IDocument> OpenDocuments { get; }
        IDocument ActiveDocument { get; set; }

        /// <summary>Adds an opened or saved document to the open and the recent documents; it becomes active.</summary>
        void Add(IDocument document);

        /// <summary>Forgets the document: it is neither open nor recent.</summary>
        void Remove(IDocument document);

        /// <summary>Closes the document: it stays among the recent documents.</summary>
        void RemoveFromOpen(IDocument document);

        /// <summary>A client that can open documents again, from the recent list.</summary>
        void Register(IDocumentClient client);
    }
}
