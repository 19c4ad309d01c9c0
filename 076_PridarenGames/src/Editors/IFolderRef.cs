using Pridaren.Dom;
using Pridaren.Dom.Editors;

namespace Pridaren.Games.Editors
{
    /// <summary>
    /// Interface Definition for Folder Reference Clases
    /// </summary>
    public interface IFolderRef : IInstanceFolderRef
    {
        /// <summary>
        /// Gets or sets the ref.
        /// </summary>
        /// <value>The ref.</value>
        DomObject InternalReference { get; set; }

        /// <summary>
        /// Gets or sets the ref_object.
        /// </summary>
        /// <value>The ref_object.</value>
        new IGameObjectFolder Reference { get; set; }

        /// <summary>
        /// Resolves a FolderRef by seting the ref_object.
        /// </summary>
        void Resolve();

        /// <summary>
        /// Commits the deletion of a Folder Ref by settings its ref to null.
        /// </summary>
        void Unresolve();
    }

}
