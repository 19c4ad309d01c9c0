using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Pridaren.Controls
{
    /// <summary>
    /// Images registered by name for the controls: each one is also put into shared 16 and 13
    /// pixel image lists under its name, so ItemInfo.ImageIndex can be looked up by key.</summary>
    public static class ResourceUtil
    {
        /// <summary>Registers an image under a name (a later registration of the name replaces it)</summary>
        public static void RegisterImage(string name, Image image)
        {
            s_images[name] = image;
            foreach (ImageList list in new[] { GetImageList16(), GetImageList13() })
            {
                if (list.Images.ContainsKey(name))
                    list.Images.RemoveByKey(name);
                list.Images.Add(name, image);
            }
        }

        /// <summary>Gets the image registered under the name, or null</summary>
        public static Image GetImage16(string name)
        {
            Image image;
            s_images.TryGetValue(name, out image);
            return image;
        }

        /// <summary>Gets the shared 16 pixel list of all registered images, keyed by name</summary>
        public static ImageList GetImageList16()
        {
            return s_imageList16 ?? (s_imageList16 = new ImageList { ImageSize = new Size(16, 16), ColorDepth = ColorDepth.Depth32Bit });
        }

        /// <summary>Gets the shared 13 pixel list of all registered images, keyed by name</summary>
        public static ImageList GetImageList13()
        {
            return s_imageList13 ?? (s_imageList13 = new ImageList { ImageSize = new Size(13, 13), ColorDepth = ColorDepth.Depth32Bit });
        }

        private static readonly Dictionary<string, Image> s_images = new Dictionary<string, Image>();
        private static ImageList s_imageList16;
        private static ImageList s_imageList13;
    }
}
