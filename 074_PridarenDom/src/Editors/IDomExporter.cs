namespace Pridaren.Dom.Editors
{
    /// <summary>A plug-in that exports a document's collection to another file format</summary>
    public interface IDomExporter
    {
        /// <summary>Gets the extension of the files it writes, without a dot</summary>
        string FileExtension { get; }

        /// <summary>Gets the name of the format, shown in the file dialog</summary>
        string Description { get; }

        /// <summary>Gets whether the collection can be exported</summary>
        bool CanExport(DomCollection collection);

        /// <summary>Writes the collection to the file</summary>
        void Export(string filePath, DomCollection collection);
    }
}
