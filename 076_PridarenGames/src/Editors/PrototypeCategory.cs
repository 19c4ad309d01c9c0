/*
 * Exposes a named prototype category whose gameObject children are adapted to IGameObject. Only
 * those gameObject children are reported to the hierarchy.
 */
using System;
using System.Collections.Generic;
using Pridaren.Dom;

namespace Pridaren.Games.Editors
{
	/// <summary>
	/// PrototypeCategory is a named group of prototype game objects that the
    /// PrototypeLister shows.
	/// </summary>
	public class PrototypeCategory : DomObjectInterface
	{
        [DomComplexTypeAttribute("prototypeCategoryType", "gap")]
        public static DomComplexType Type;
        [DomMetaAttributeAttribute("name", "prototypeCategoryType", "gap")]
        public static DomMetaAttribute NameAttribute;
        [DomMetaElementAttribute("gameObject", "prototypeCategoryType", "gap")]
        public static DomMetaElement GameObjectElement;

        #region DomObjectInterface
        protected override bool CanAttach(DomObject domObject)
        {
            // Attaches to DOM objects whose type is prototypeCategoryType or derives from it.
            return Type.IsAssignableFrom(domObject.Type);
        }
        #endregion

        #region properties
        public String Name
        {
            // Yields null when the name attribute is not a string.
            get { return InternalObject.GetAttribute(NameAttribute) as String; }
            set { InternalObject.SetAttribute(NameAttribute, value); }
        }

        /// <summary>
        /// Game objects held in this category.
        /// </summary>
        public IList<IGameObject> Prototypes
        {
            // The adapted gameObject children, in DOM order.
            get { return GetChildren<IGameObject>(GameObjectElement); }
        }
        #endregion

        #region IHierarchical
        public override IEnumerable<DomObject> GetChildren()
        {
            // The List constructor copies the children, so changes to the returned list do not
            // alter the DOM.
            return new List<DomObject>(InternalObject.GetChildren(GameObjectElement));
        }
        #endregion
    }
}
