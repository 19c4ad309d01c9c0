/*
 * Keeps images by name and mirrors each one in a 16 by 16 image list under the same key. GetImage
 * looks for a registered name first, then searches the embedded resources of the loaded assemblies
 * and registers what it finds, so later calls are served from the dictionary.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;

namespace Pridaren.Editors.Host
{
    /// <summary>Images by name, with a shared 16 pixel image list keyed by the same names.</summary>
    public class ImageService : PluginBase, IImageService
    {
        public void RegisterImage(string name, Image image)
        {
            RegisterImage(name, image, null, null);
        }

        public void RegisterImage(string name, Image image16, Image image24, Image image32)
        {
            // One image is kept per name, the smallest size given, and a call with no image at all
            // does nothing.
            Image image = image16 ?? image24 ?? image32;
            if (image == null)
                return;
            m_images[name] = image;
            // Removing the old entry first keeps one entry per key, so registering a name again
            // replaces its image in the list.
            if (m_imageList.Images.ContainsKey(name))
                m_imageList.Images.RemoveByKey(name);
            m_imageList.Images.Add(name, image);
        }

        /// <summary>A registered image; else an image embedded in a loaded assembly under that name, registered on first use.</summary>
        public Image GetImage(string name)
        {
            Image image;
            if (name == null)
                return null;
            if (m_images.TryGetValue(name, out image))
                return image;
            foreach (System.Reflection.Assembly assembly in System.AppDomain.CurrentDomain.GetAssemblies())
            {
                // Dynamic assemblies do not support manifest resources, so they are skipped.
                if (assembly.IsDynamic)
                    continue;
                using (System.IO.Stream stream = assembly.GetManifestResourceStream(name))
                {
                    if (stream == null)
                        continue;
                    // Copying into a new bitmap frees it from the stream, which GDI+ needs kept
                    // open for a bitmap loaded from it, and the stream is disposed right after.
                    using (Bitmap loaded = new Bitmap(stream))
                        image = new Bitmap(loaded);
                    RegisterImage(name, image);
                    return image;
                }
            }
            return null;
        }

        public ImageList GetImageList16()
        {
            return m_imageList;
        }

        private readonly Dictionary<string, Image> m_images = new Dictionary<string, Image>();
        private readonly ImageList m_imageList = new ImageList { ImageSize = new Size(16, 16), ColorDepth = ColorDepth.Depth32Bit };
    }
}
