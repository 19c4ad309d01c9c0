namespace Pridaren.Editors.Services
{
    /// <summary>Opens documents of the types it edits.</summary>
    public interface IDocumentClient
    {
        /// <summary>The opened document, or null when the file is not one it opens.</summary>
        IDocument OpenDocument(string pathName, string type);
    }
}
