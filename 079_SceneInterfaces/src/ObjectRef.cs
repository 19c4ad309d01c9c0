/*
 * Shows a DOM reference in lists by borrowing the display information of the object it points to,
 * then marking it with a reference image.
 */
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Games.Editors;
using Pridaren.Editors.Models;

namespace SceneInterfaces
{
	public class ObjectRef : DomObjectReference<IDomObjectInterface>, IListable
	{
		/// <summary> Meta representing an ObjectRef</summary>
		[DomComplexType("objectRefType", "gap")]
		public static DomComplexType Type;

		[DomMetaAttribute("ref", "objectRefType", "gap")]
		internal static DomMetaAttribute RefAttribute;




		#region IListable

		public void GetInfo(ItemInfo info)
		{
			// Get the default behavior of the equivalent meta item.
			DomObject item = InternalReference;
			if (item != null)
			{
				var listables = item.CreateInterfaces<IListable>();
				foreach (IListable listable in listables)
					listable.GetInfo(info);
			}

			// The image is set after the referenced object's listables run, so it replaces theirs.
			// A reference whose parent is a prefab inside a prefab override gets the override
			// image in bold.
			if (InternalObject.Parent != null &&
				InternalObject.Parent.CanCreateInterface<IPrefab>() &&
				InternalObject.Parent.Parent != null &&
				InternalObject.Parent.Parent.CanCreateInterface<IPrefabOverride>())
				{
				info.ImageIndex = info.ImageList.Images.IndexOfKey(Pridaren.Dom.Resources.ReferenceOverrideImage);
				info.FontStyle = System.Drawing.FontStyle.Bold;
			}
			else
			{
				info.ImageIndex = info.ImageList.Images.IndexOfKey(Pridaren.Dom.Resources.ReferenceImage);
			}
		}

		#endregion


	}
}
