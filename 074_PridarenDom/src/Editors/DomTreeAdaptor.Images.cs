using System.Windows.Forms;

namespace Pridaren.Dom.Editors
{
    public partial class DomTreeAdaptor
    {
        /// <summary>An adaptor whose items' images are in the given list</summary>
        public DomTreeAdaptor(ImageList imageList)
        {
            m_images = imageList;
        }

        /// <summary>Gets or sets the images that items' ItemInfo.ImageIndex refers to (the shared 16 pixel list unless set)</summary>
        public ImageList Images
        {
            get { return m_images ?? Pridaren.Controls.ResourceUtil.GetImageList16(); }
            set { m_images = value; }
        }

        private ImageList m_images;
    }
}
