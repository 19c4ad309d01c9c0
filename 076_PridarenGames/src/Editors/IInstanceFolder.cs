using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Editors;

namespace Pridaren.Games.Editors
{
    /// <summary>A folder whose objects can be referenced (instanced) from elsewhere, as a folder reference does.</summary>
    public interface IInstanceFolder : IDomObjectInterface
    {
        /// <summary>Gets the objects of the folder that can be instanced</summary>
        IList<IInstantiable> Instances { get; }

        /// <summary>Gets the sub-folders</summary>
        IList<IInstanceFolder> Folders { get; }

        /// <summary>Gets the references to folders of other documents</summary>
        IList<IInstanceFolderRef> FolderRefs { get; }
    }

    /// <summary>A folder's reference to the folder of another document (loaded when resolved)</summary>
    public interface IInstanceFolderRef : INameable, IDomObjectInterface
    {
        DomObject InternalReference { get; set; }

        IInstanceFolder Reference { get; }

        void Resolve();

        void Unresolve();
    }
}
