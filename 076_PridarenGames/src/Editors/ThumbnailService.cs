using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Pridaren.Dom;
using Pridaren.Editors.Plugins;

namespace Pridaren.Games.Editors
{
    /// <summary>
    /// Makes the thumbnails of assets: the first registered resolver that can resolve an asset
    /// makes its image; images are kept per asset file and handed out with ThumbnailReady.
    /// </summary>
    public class ThumbnailService : PluginBase
    {
        public event EventHandler<ThumbnailReadyEventArgs> ThumbnailReady;

        public void RegisterResolver(IThumbnailResolver resolver)
        {
            m_resolvers.Add(resolver);
        }

        /// <summary>The asset's thumbnail (made once per file), or null when no resolver makes one.</summary>
        public Image ResolveThumbnail(IAsset asset)
        {
            string path = GetAssetPath(asset);
            Image image;
            if (path != null && m_images.TryGetValue(path, out image))
                return image;
            image = null;
            foreach (IThumbnailResolver resolver in m_resolvers)
            {
                if (!resolver.CanResolve(asset))
                    continue;
                image = resolver.Resolve(asset);
                if (image != null)
                    break;
            }
            if (image == null)
                return null;
            if (path != null)
                m_images[path] = image;
            if (ThumbnailReady != null)
                ThumbnailReady(this, new ThumbnailReadyEventArgs(asset, image));
            return image;
        }

        /// <summary>The local path of the asset's file, or null when it has none or the file does not exist.</summary>
        public static string GetAssetPath(IAsset asset)
        {
            DomUri uri = asset.SourceUri;
            if (uri == null)
                return null;
            string path;
            try
            {
                path = uri.LocalPath;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
            return !string.IsNullOrEmpty(path) && File.Exists(path) ? path : null;
        }

        /// <summary>The extension (with its dot) of the asset's file name, or null.</summary>
        public static string GetExtension(IAsset asset)
        {
            DomUri uri = asset.SourceUri;
            if (uri == null || uri.InternalUri == null)
                return null;
            string extension = Path.GetExtension(uri.InternalUri.OriginalString);
            return string.IsNullOrEmpty(extension) ? null : extension;
        }

        public static bool HasExtension(IAsset asset, string extension)
        {
            return string.Equals(GetExtension(asset), extension, StringComparison.InvariantCultureIgnoreCase);
        }

        private readonly List<IThumbnailResolver> m_resolvers = new List<IThumbnailResolver>();
        private readonly Dictionary<string, Image> m_images = new Dictionary<string, Image>(StringComparer.OrdinalIgnoreCase);
    }
}
