namespace Pridaren.Editors.Services
{
    public partial interface IDocumentService
    {
        /// <summary>Reads a document from a file and opens it; false when it can't be read.</summary>
        bool OpenFile(IDocument document, string pathName, IDocumentClient client);

        /// <summary>Writes a document to its file; false when that fails.</summary>
        bool Save(IDocument document, string filter, IDocumentClient client);

        /// <summary>Asks for a file (of the filter's types) and writes the document there; false when cancelled.</summary>
        bool SaveAs(IDocument document, string filter, IDocumentClient client);

        /// <summary>Closes a document, offering to save it if changed; false when the user cancels.</summary>
        bool Close(IDocument document, string filter, IDocumentClient client);
    }
}
