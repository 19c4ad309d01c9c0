using Pridaren.Dom;

namespace Pridaren.Games.Editors
{
    /// <summary>
    /// IAsset IDomInterface
    /// </summary>
    public interface IAsset : IDomObjectInterface
    {
        #region Properties

        /// <summary>
        /// Gets or sets the name of the asset.
        /// </summary>                
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the type of the asset.
        /// </summary>
        /// <value>The type of the asset.</value>
        string ContentType { get; set; }

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        /// <value>The source.</value>
        DomObject Source { get; set; }

        /// <summary>
        /// Gets or sets the path to an external resource.
        /// </summary>
        /// <value>A string path to an external resource.</value>
        DomUri SourceUri { get; set; }

        #endregion
        #region Methods

        /// <summary>
        /// Destroys the thumbnail.
        /// </summary>
        void Unload();

        #endregion

    }
}
