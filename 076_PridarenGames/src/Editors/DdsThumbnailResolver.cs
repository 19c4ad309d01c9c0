using System;
using System.Drawing;
using System.IO;
using Pridaren.Dom.Editors;
using DDSUtils;
using Pridaren.Dom;

namespace Pridaren.Games.Editors
{
	public class DdsThumbnailResolver : IThumbnailResolver
	{
		/// <summary>DDS files are decoded here.</summary>
		public bool CanResolve(IAsset asset)
		{
			return ThumbnailService.HasExtension(asset, ".dds");
		}

		public Image Resolve(IAsset asset)
		{
			// Now find the file in the repository
			DomRepository repository = asset.InternalObject.Repository;
			if (repository == null)
				return null;//Should never ever get here - 99% of the time this will return a valid Bitmap

			string pathName = ThumbnailService.GetAssetPath(asset);
			// A null path means the asset file cannot be located, so no thumbnail is produced.
			if (pathName == null) //resolve asset path to prevent bogus images for non-existent files
				return null;

			Bitmap image = null;
			string extension = Path.GetExtension(pathName);

			// decode DDS files into a bitmap
			if (extension.EndsWith("dds", StringComparison.InvariantCultureIgnoreCase))
			{
				using (FileStream fs = File.OpenRead(pathName))
				{
					image = DDSUtils.ImageConverter.Decompress(fs);
					fs.Close();
				}
			}
			
			return image;
		}
	}
}
