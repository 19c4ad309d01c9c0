/*
 * Exposes the prototype folder: a name and category children adapted to PrototypeCategory, which
 * are also the only children reported to the hierarchy.
 */
using System;
using System.Collections.Generic;
using Pridaren.Dom;

namespace Pridaren.Games.Editors
{
	/// <summary>
	/// PrototypeFolder lists the prototype categories of a game.
	/// </summary>
	public class PrototypeFolder : DomObjectInterface
	{
        [DomComplexTypeAttribute("prototypeFolderType", "gap")]
        public static DomComplexType Type;
        [DomMetaElementAttribute("category", "prototypeFolderType", "gap")]
        public static DomMetaElement CategoryElement;

        #region DomObjectInterface
        protected override bool CanAttach(DomObject domObject)
        {
            return Type.IsAssignableFrom(domObject.Type);
        }
        #endregion

        #region Properties
        public String Name
        {
            // The name is read and written through the attribute name "name" rather than a static
            // meta attribute.
            get { return InternalObject.GetAttribute("name") as String; }
            set { InternalObject.SetAttribute("name", value); }
        }

        public IList<PrototypeCategory> Categories
        {
            get { return GetChildren<PrototypeCategory>(CategoryElement); }
        }
        #endregion

        #region IHierarchical
        public override IEnumerable<DomObject> GetChildren()
        {
            // Returns a copied list of the category children.
            return new List<DomObject>(InternalObject.GetChildren(CategoryElement));
        }
        #endregion
    }
}
