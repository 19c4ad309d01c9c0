namespace Pridaren.Games.Editors.Internal
{
    using System;
    using System.Collections.Generic;
    using Pridaren.Dom;
    using Pridaren.Dom.Editors;
    using Pridaren.Editors.Models;

    /// <summary>
    /// Implements the reference type.
    /// </summary>
    public class ObjectRef : DomObjectReference<IDomObjectInterface>, IListable
    {
        [DomComplexType("objectRefType", "gap")]
        public static DomComplexType Type;

        [DomMetaAttribute("ref", "objectRefType", "gap")]
        public static DomMetaAttribute RefAttribute;

        #region IListable Members

        /// <summary>
        /// Retrieves information for the listable item from the underlying object reference
        /// </summary>
        /// <param name="info">The item information collection</param>
        public void GetInfo(ItemInfo info)
        {
            // Every listable interface on the referenced object fills info first, so the row shows
            // that object's state; the image index set below replaces any image index they chose.
            DomObject reference = this.InternalReference;
            if (reference != null)
            {
                IEnumerable<IListable> listables = reference.CreateInterfaces<IListable>();
                foreach (IListable l in listables)
                {
                    l.GetInfo(info);
                }
            }

            // Set the appropriate image index for the object reference item in the hierarchy
            if (this.InternalObject.Parent != null
                && this.InternalObject.Parent.CanCreateInterface<IPrefab>()
                && this.InternalObject.Parent.Parent.CanCreateInterface<PrefabOverride>())
            {
                // A reference held by a prefab that sits directly under a prefab override gets the
                // override icon and bold text.
                info.ImageIndex = info.ImageList.Images.IndexOfKey("Pridaren.Games.Editors.Resources.assetRef_override.png");
                info.FontStyle = System.Drawing.FontStyle.Bold;
            }
            else
            {
                // Every other reference gets the plain icon; the font style is left as the
                // referenced object's interfaces set it.
                info.ImageIndex = info.ImageList.Images.IndexOfKey("Pridaren.Games.Editors.Resources.assetRef.png");
            }
        }

        #endregion
    }
}
