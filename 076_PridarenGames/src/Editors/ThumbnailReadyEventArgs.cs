using System;
using System.Drawing;

namespace Pridaren.Games.Editors
{
	/// <summary>
	/// Event data for a thumbnail that has become available for an asset
	/// </summary>
	public class ThumbnailReadyEventArgs : EventArgs
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="asset">The asset the thumbnail belongs to</param>
		/// <param name="image">The thumbnail image</param>
		public ThumbnailReadyEventArgs(IAsset asset, Image image)
		{
			// The arguments are stored as given; a null asset or image is not rejected here.
			Asset = asset;
			Image = image;
		}

		public readonly IAsset Asset;
		public readonly Image Image;
	}
}
