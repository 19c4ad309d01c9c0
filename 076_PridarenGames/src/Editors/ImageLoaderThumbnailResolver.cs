using System.Drawing;
using System.IO;

using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;
using Pridaren.Collections;
using Pridaren.Dom;
using Pridaren.Dom.Editors;

namespace Pridaren.Games.Editors
{
    ///<summary>
    /// Class for displaying Asset thumbnail images.</summary>
    public class ImageLoaderThumbnailResolver : IThumbnailResolver
    {
        /// <summary>Files that a texture image loader reads, DDS files aside, are decoded here.</summary>
        public bool CanResolve(IAsset asset)
        {
            string extension = ThumbnailService.GetExtension(asset);
            return extension != null && !ThumbnailService.HasExtension(asset, ".dds") &&
                Singleton<TextureManager>.Instance.ImageLoaderRegistry.TryGetLoader(extension) != null;
        }

        /// <summary>
        /// Return an thumbnail image from an IAsset object.</summary>
        /// <param name="asset">IAsset object from which to get path name of asset and attempt to create thumbnail.</param>
        /// <returns>Thumbnail Image</returns>
        public System.Drawing.Image Resolve(IAsset asset)
        {
            DomRepository repo = asset.InternalObject.Repository;
            // Assets not held in a repository get no thumbnail.
            if (repo == null)
            {
                return null;
            }
            string path = ThumbnailService.GetAssetPath(asset);
            if (path == null)
            {
                return null;
            }
            string extension = System.IO.Path.GetExtension(path);
            // The extension includes its leading dot, so the check matches ".dds" in any letter
            // case; such files get no thumbnail here.
            if (extension.EndsWith("dds", System.StringComparison.InvariantCultureIgnoreCase))
            {
                return null;
            }
            // The loader is chosen by file extension; with no registered loader there is no
            // thumbnail.
            IImageLoader loader = Singleton<TextureManager>.Instance.ImageLoaderRegistry.TryGetLoader(extension);
            if (loader == null)
            {
                return null;
            }
            Bitmap image = null;
            // Only the reader's underlying stream is used; disposing the reader closes the file
            // once decoding is done.
            using (StreamReader sr = new StreamReader(path))
            {
                Pridaren.Graphics.Image img = loader.LoadImage(sr.BaseStream);
                if (img != null)
                {
                    image = img.CreateBitmap();
                }
            }

            return image;
        }
    }
}
