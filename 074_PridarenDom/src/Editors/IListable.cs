using Pridaren.Editors.Models;

namespace Pridaren.Dom.Editors
{
    /// <summary>An object that fills in how tree and list controls show it</summary>
    public interface IListable
    {
        /// <summary>Fills in the label, image and other display settings of the item</summary>
        void GetInfo(ItemInfo info);
    }
}
