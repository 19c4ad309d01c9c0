/*
 * Describes a named group of instantiable prototypes. The name is a string attribute. The
 * prototypes are the children under the gameObject element, which also serve as this node's
 * hierarchy children.
 */
using System;
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Models;

namespace SceneInterfaces
{
	public class PrototypeCategory : DomObjectInterface, IPrototypeCategory
	{
		[DomComplexType("prototypeCategoryType", "gap")]
		public static DomComplexType Type;

		[DomMetaAttribute("name", "prototypeCategoryType", "gap")]
		internal static DomMetaAttribute NameAttribute;

		[DomMetaElement("gameObject", "prototypeCategoryType", "gap")]
		internal static DomMetaElement GameObjectElement;

		protected override bool CanAttach(DomObject domObject)
		{
			// Attaches only to objects whose type is the category type or derives from it.
			return Type.IsAssignableFrom(domObject.Type);
		}

		public string Name
		{
			get
			{
				// Yields null when the attribute is unset or holds a non-string value.
				return InternalObject.GetAttribute(NameAttribute) as string;
			}
			set
			{
				InternalObject.SetAttribute(NameAttribute, value);
			}
		}

		public IList<IInstantiable> Prototypes
		{
			get { return GetChildren<IInstantiable>(GameObjectElement); }
		}

		#region Implementation of IHierarchical

		public override IEnumerable<DomObject> GetChildren()
		{
			return InternalObject.GetChildren(GameObjectElement);
		}

		#endregion
	}
}
