/*
 * Exposes a prefab folder DOM node as a named tree of prefabs and nested folders, with each list
 * built from the matching child elements.
 */
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Editors;

namespace Pridaren.Games.Editors.Internal
{
	public class PrefabFolder : DomObjectInterface, IPrefabFolder, IHierarchical
	{
		[DomComplexType("prefabFolderType", "gap")]
		public static DomComplexType Type;

		[DomMetaAttribute("name", "prefabFolderType", "gap")]
		public static DomMetaAttribute NameAttribute;

		[DomMetaElement("prefab", "prefabFolderType", "gap")]
		public static DomMetaElement PrefabElement;

		[DomMetaElement("folder", "prefabFolderType", "gap")]
		public static DomMetaElement FolderElement;

		#region IPrefabFolder Members

		public string Name
		{
			get { return InternalObject.GetAttribute(NameAttribute) as string; }
			set { InternalObject.SetAttribute(NameAttribute, value); }
		}

		public IList<IPrefab> Prefabs
		{
			get { return GetChildren<IPrefab>(PrefabElement); }
		}

		public IList<IPrefabFolder> Folders
		{
			get { return GetChildren<IPrefabFolder>(FolderElement); }
		}
		#endregion

		#region IHierarchical Members

		IEnumerable<DomObject> IHierarchical.GetChildren()
		{
			// The hierarchy lists every prefab child first, then every subfolder, in a new list on
			// each call.
			List<DomObject> list = new List<DomObject>();
			list.AddRange(InternalObject.GetChildren(PrefabElement));
			list.AddRange(InternalObject.GetChildren(FolderElement));
			return list;
		}

		#endregion
	}
}
