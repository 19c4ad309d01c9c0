/*
 * Serves as a thumbnail source for image assets: CanResolve accepts an asset only when its DOM
 * object belongs to a collection that has a repository and its source URI ends in one of five
 * image extensions, and Resolve turns that URI into a file path and returns an in-memory bitmap
 * copy.
 */
using System;

using Pridaren.Editors.Services;
using Pridaren.Dom;
using System.Drawing;

namespace Pridaren.Games.Editors
{
    public class ImageThumbnailResolver : IThumbnailResolver
    {
        public ImageThumbnailResolver()
        {

        }

        public bool CanResolve(IAsset asset)
        {
            DomUri uri = asset.SourceUri; //Get URI
            string path = uri.InternalUri.OriginalString;
            DomRepository repository = GetRepository(asset);
            if (repository == null)
            {
                return false;
            }

            // The test runs on the end of the URI's original string and is case-sensitive, so
            // "a.PNG" or "a.jpeg" gives false.
            return path.EndsWith("jpg") || path.EndsWith("bmp") || path.EndsWith("png") || path.EndsWith("tif") || path.EndsWith("gif");
        }

        public Image Resolve(IAsset asset)
        {
            string path = string.Empty;
            DomUri uri = asset.SourceUri;

            path = XmlResourceResolver.ResolvePath(uri);
            // The image is copied into memory and its file closed at once, so the asset's file can
            // still be written while the thumbnail is shown.
            using (Bitmap loaded = new Bitmap(path))
            {
                return new Bitmap(loaded);
            }
        }

        /// <summary>
        /// Returns null when the asset's object belongs to no collection, and CanResolve then
        /// rejects the asset.
        /// </summary>
        private DomRepository GetRepository(IAsset asset)
        {
            DomRepository repository = null;
            DomCollection collection = asset.InternalObject.Collection;
            if (collection != null)
            {
                repository = collection.Repository;
            }

            return repository;
        }
    }
}
