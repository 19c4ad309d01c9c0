using System;
using System.Drawing;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Event arguments for a thumbnail image that is ready for an asset.</summary>
    public class ThumbnailReadyEventArgs : EventArgs
    {
        /// <summary>
        /// Constructs the ThumbnailReadyEventArgs class.</summary>
        /// <param name="asset">Asset to create image for.</param>
        /// <param name="image">The image generated.</param>
        public ThumbnailReadyEventArgs(IAsset asset, Image image)
        {
            // Neither argument is checked, so handlers may receive a null asset or image. Both
            // fields are readonly and set only here.
            Asset = asset;
            Image = image;
        }

        /// <summary>
        /// Gets the asset to create image for.</summary>
        public readonly IAsset Asset;
        /// <summary>
        /// Gets the image generated.</summary>
        public readonly Image Image;
    }

}
