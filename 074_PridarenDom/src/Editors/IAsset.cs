using System.Collections.Generic;

namespace Pridaren.Dom.Editors
{
    /// <summary>An asset of a project: a file (SourceUri) or a document's root object (Source)</summary>
    public interface IAsset : INameable, IDomObjectInterface
    {
        /// <summary>Gets or sets the URI of the asset's file</summary>
        DomUri SourceUri { get; set; }

        /// <summary>Gets or sets the Dom object the asset stands for</summary>
        DomObject Source { get; set; }
    }

    /// <summary>A folder of assets and further folders</summary>
    public interface IAssetFolder : INameable, IDomObjectInterface
    {
        IList<IAsset> Assets { get; }

        IList<IAssetFolder> Folders { get; }

        /// <summary>Makes a new asset (not yet added anywhere)</summary>
        IAsset CreateAsset();

        /// <summary>Makes a new folder (not yet added anywhere)</summary>
        IAssetFolder CreateFolder();
    }
}
