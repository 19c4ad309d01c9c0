/*
 * Presents a DOM object of the "locatorType" complex type as a locator. Its name attribute and its
 * asset reference child are read and written directly on the wrapped InternalObject. CanAttach and
 * both accessors depend on the static type and meta fields, so those must be filled before use.
 */
using System;
using System.Collections.Generic;

using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.VectorMath;

namespace Pridaren.Games.Editors
{
	public class Locator : DomObjectInterface, ILocator
	{
		[DomComplexType("locatorType", "gap")]
		public static DomComplexType Type;
		[DomMetaAttribute("name", "locatorType", "gap")]
		public static DomMetaAttribute NameAttribute;
		[DomMetaElement("asset", "locatorType", "gap")]
		public static DomMetaElement AssetRefElement;

		protected override bool CanAttach(DomObject domObject)
		{
			return Type.IsAssignableFrom(domObject.Type);
		}

		public string Name
		{
			get
			{
				return InternalObject.GetAttribute(NameAttribute) as string;
			}
			set
			{
				InternalObject.SetAttribute(NameAttribute, value);
			}
		}

		public IDomObjectReference AssetRef
		{
			get
			{
				return base.GetOrCreateChild<IDomObjectReference>(AssetRefElement);
			}
			set
			{
				// Only the first asset child is replaced. If there is none, the value's DOM object
				// is added, and any later children stay in place.
				IList<DomObject> children = InternalObject.GetChildren(AssetRefElement);
				if (children.Count == 0)
				{
					children.Add(value.InternalObject);
				}
				else
				{
					children[0] = value.InternalObject;
				}
			}
		}
	}
}
