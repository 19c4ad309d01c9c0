using System.Drawing;
using System.Windows.Forms;

namespace Pridaren.Editors.Services
{
    /// <summary>Images registered once by name and shared by menus, toolbars and trees.</summary>
    public interface IImageService
    {
        void RegisterImage(string name, Image image);

        /// <summary>Registers an image given at 16, 24 and 32 pixels; null sizes are made from another.</summary>
        void RegisterImage(string name, Image image16, Image image24, Image image32);

        /// <summary>The 16 pixel image of that name, or null.</summary>
        Image GetImage(string name);

        /// <summary>An image list holding every 16 pixel image, keyed by name.</summary>
        ImageList GetImageList16();
    }
}
