/*
 * Describes how a control draws one item: an adaptor fills in an ItemInfo from GetInfo, and this
 * holds the label, images, font, indicator and edit, select and check flags.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Pridaren.Editors.Models
{
    /// <summary>
    /// How a control shows one item; an adaptor fills it in GetInfo. Images index into
    /// ImageList.
    /// </summary>
    public partial class ItemInfo
    {
        /// <summary>
        /// Without an image list, ImageList stays null until the adaptor sets one.
        /// </summary>
        public ItemInfo() : this(null) { }

        public ItemInfo(ImageList imageList)
        {
            ImageList = imageList;
            // Both image indexes start at -1, outside any image list, until the adaptor sets them.
            ImageIndex = StateImageIndex = -1;
            Label = string.Empty;
            FontStyle = FontStyle.Regular;
            // Items are selectable unless the adaptor turns AllowSelect off; the other flags start
            // false.
            AllowSelect = true;
        }

        public ImageList ImageList { get; set; }
        public ImageList StateImageList { get; set; }
        public string Label { get; set; }
        public string Description { get; set; }
        public int ImageIndex { get; set; }
        public int StateImageIndex { get; set; }
        public FontStyle FontStyle { get; set; }
        public Indicator Indicator { get; set; }
        public bool IsLeaf { get; set; }
        public bool AllowLabelEdit { get; set; }
        public bool AllowSelect { get; set; }
        public bool HasCheck { get; set; }
        public bool Checked { get; set; }
    }
}
