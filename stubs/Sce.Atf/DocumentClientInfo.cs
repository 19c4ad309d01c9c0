// Stand-in for Sce.Atf.Applications.DocumentClientInfo of the Authoring Tools Framework (outside
// code that no registry serves): what an editor says about the documents it opens.
namespace Sce.Atf.Applications
{
    /// <summary>File type, extensions and options of the documents an editor handles</summary>
    public class DocumentClientInfo
    {
        /// <summary>Gets or sets the file type's name, as shown in menus and file dialogs</summary>
        public string FileType { get; set; }

        /// <summary>Gets or sets the extensions, without dots</summary>
        public string[] Extensions { get; set; }

        /// <summary>Gets or sets the folder the file dialogs start in</summary>
        public string InitialDirectory { get; set; }

        /// <summary>Gets or sets whether several documents may be open at once</summary>
        public bool MultiDocument { get; set; }

        /// <summary>Gets or sets the image name of the New command</summary>
        public string NewIconName { get; set; }

        /// <summary>Gets or sets the image name of the Open command</summary>
        public string OpenIconName { get; set; }
    }
}
