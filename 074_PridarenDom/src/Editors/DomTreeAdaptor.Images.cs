using System.Windows.Forms;

namespace Pridaren.Dom.Editors
{
    public partial class DomTreeAdaptor
    {
        /// <summary>Gets or sets the images that items' ItemInfo.ImageIndex refers to (null: none)</summary>
        public ImageList Images { get; set; }
    }
}
