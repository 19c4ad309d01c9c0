using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Pridaren.Graphics.OpenGL
{
    /// <summary>Decodes one kind of image file.</summary>
    public interface IImageLoader
    {
        Image LoadImage(Stream stream);
    }

    /// <summary>The image loaders by file extension (".png", with its dot; any letter case).</summary>
    public class ImageLoaderRegistry
    {
        public ImageLoaderRegistry()
        {
            IImageLoader gdi = new GdiImageLoader();
            foreach (string extension in new[] { ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".tif", ".tiff" })
                Register(extension, gdi);
            Register(".dds", new DdsImageLoader());
            Register(".tga", new DdsImageLoader());
        }

        public void Register(string extension, IImageLoader loader)
        {
            m_loaders[extension] = loader;
        }

        public IImageLoader TryGetLoader(string extension)
        {
            IImageLoader loader;
            m_loaders.TryGetValue(extension ?? string.Empty, out loader);
            return loader;
        }

        public IImageLoader GetLoader(string extension)
        {
            IImageLoader loader = TryGetLoader(extension);
            if (loader == null)
                throw new NotSupportedException("No image loader for " + extension);
            return loader;
        }

        private readonly Dictionary<string, IImageLoader> m_loaders = new Dictionary<string, IImageLoader>(StringComparer.OrdinalIgnoreCase);

        private class GdiImageLoader : IImageLoader
        {
            public Image LoadImage(Stream stream)
            {
                using (Bitmap bitmap = new Bitmap(stream))
                    return Image.FromBitmap(bitmap);
            }
        }

        private class DdsImageLoader : IImageLoader
        {
            public Image LoadImage(Stream stream)
            {
                using (Bitmap bitmap = DDSUtils.ImageConverter.Decompress(stream))
                    return Image.FromBitmap(bitmap);
            }
        }
    }
}
