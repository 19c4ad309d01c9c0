/*
 * Wraps a DOM object of the folder type as an asset folder: a name attribute plus child lists of
 * assets and nested folders, read through the static metadata fields. CreateAsset and CreateFolder
 * add a new child under the matching element and return it through its interface, and GetChildren
 * lists assets before folders.
 */
using System;
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;

namespace Pridaren.Games.Editors.Internal
{
	public class AssetFolder : DomObjectInterface, IAssetFolder
	{
		#region Type Information

		[DomComplexType("assetFolderType", "gap")]
		public static DomComplexType Type;

		[DomMetaAttribute("name", "assetFolderType", "gap")]
		public static DomMetaAttribute NameAttribute;
		[DomMetaElement("asset", "assetFolderType", "gap")]
		public static DomMetaElement AssetElement;
		[DomMetaElement("folder", "assetFolderType", "gap")]
		public static DomMetaElement FolderElement;

		/// <summary>
		/// Accepts only objects whose type is the folder type or derives from it.
		/// </summary>
		protected override bool CanAttach(DomObject domObject)
		{
			return Type.IsAssignableFrom(domObject.Type);
		}

		#endregion

		public string Name
		{
			get { return InternalObject.GetAttribute(NameAttribute) as string; }
			set { InternalObject.SetAttribute(NameAttribute, value); }
		}

		public IList<IAsset> Assets
		{
			get { return GetChildren<IAsset>(AssetElement); }
		}

		public IList<IAssetFolder> Folders
		{
			get { return GetChildren<IAssetFolder>(FolderElement); }
		}

		public IAsset CreateAsset()
		{
			DomObject child = InternalObject.CreateChild(AssetElement);
			return child.CreateInterface<IAsset>();
		}

		public IAssetFolder CreateFolder()
		{
			DomObject child = InternalObject.CreateChild(FolderElement);
			return child.CreateInterface<IAssetFolder>();
		}

		public override IEnumerable<DomObject> GetChildren()
		{
			// Builds a fresh list on each call, assets first, then folders.
			List<DomObject> children = new List<DomObject>();

			children.AddRange(InternalObject.GetChildren("asset"));
			children.AddRange(InternalObject.GetChildren("folder"));

			return children;
		}
	}
}
