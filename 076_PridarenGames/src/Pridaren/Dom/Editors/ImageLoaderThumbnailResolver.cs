/*
 * Builds thumbnails for assets whose file extension has a registered image loader in the texture
 * manager. CanResolve accepts an asset only if it has a repository, is not a dds file and its
 * extension maps to a loader. Resolve expects that check to have passed, then loads the file
 * through that loader and converts it to a bitmap.
 */
using System;
using System.Drawing;
using System.IO;

using DOMAsset = Pridaren.Dom.IAsset;
using Pridaren.Dom;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;
using Pridaren.Collections;

namespace Pridaren.Dom.Editors
{
    public class ImageLoaderThumbnailResolver : IThumbnailResolver
    {
        public bool CanResolve(DOMAsset asset)
        {
            DomUri sourceURI = asset.SourceUri;
            string path = sourceURI.InternalUri.OriginalString;

            // The cast throws if the asset does not implement IDomObjectInterface.
            DomRepository repo = ((IDomObjectInterface)asset).InternalObject.Repository;
            if (repo == null)
            {
                return false;
            }

            // Let DDSThumbnailResolver handle dds
            if (path.EndsWith("dds", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // Path.GetExtension keeps the leading dot, so "tex/a.png" gives ".png".
            string extension = Path.GetExtension(path);
            IImageLoader loader = Singleton<TextureManager>.Instance.ImageLoaderRegistry.TryGetLoader(extension);

            return (loader != null);
        }

        public System.Drawing.Image Resolve(DOMAsset asset)
        {
            DomUri sourceURI = asset.SourceUri;
            string path = XmlResourceResolver.ResolvePath(sourceURI);
            string extension = Path.GetExtension(path);

            IImageLoader loader = Singleton<TextureManager>.Instance.ImageLoaderRegistry.GetLoader(extension);

            Pridaren.Graphics.Image scImage = null;
            // The stream closes when this block ends, so LoadImage must finish reading first.
            using (StreamReader sr = new StreamReader(path))
            {
                scImage = loader.LoadImage(sr.BaseStream);
            }

            // A null image from the loader yields a null thumbnail.
            if (scImage != null) return scImage.CreateBitmap();

            return null;
        }
    }
}
