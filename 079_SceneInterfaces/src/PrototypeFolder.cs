/*
 * Acts as a container of prototype categories, exposing them both as a typed list and as hierarchy
 * children. New categories are created through CreateCategory and named after the category type's
 * description.
 */
using System;
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Models;

namespace SceneInterfaces
{
	public class PrototypeFolder : DomObjectInterface, IPrototypeFolder
	{
		[DomComplexType("prototypeFolderType", "gap")]
		public static DomComplexType Type;

		[DomMetaElement("category", "prototypeFolderType", "gap")]
		internal static DomMetaElement CategoryElement;

		protected override bool CanAttach(DomObject domObject)
		{
			return Type.IsAssignableFrom(domObject.Type);
		}

		#region Implementation of INamable

		public string Name
		{
			get
			{
				// The name is read and written through the attribute's name string rather than a
				// static meta attribute, and a non-string value reads as null.
				return InternalObject.GetAttribute("name") as string;
			}
			set
			{
				InternalObject.SetAttribute("name", value);
			}
		}

		#endregion

		#region Implementation of IFolder

		public IPrototypeCategory CreateCategory()
		{
			PrototypeCategory newCategory = CreateChild<PrototypeCategory>(CategoryElement);
			// New categories are named with the category type's description as a default.
			newCategory.Name = PrototypeCategory.Type.GetDescription();
			return newCategory;
		}

		public IList<IPrototypeCategory> Categories
		{
			get { return GetChildren<IPrototypeCategory>(CategoryElement); }
		}

		#endregion

		#region Implementation of IHierarchical

		public override IEnumerable<DomObject> GetChildren()
		{
			return InternalObject.GetChildren(CategoryElement);
		}

		#endregion
	}
}
