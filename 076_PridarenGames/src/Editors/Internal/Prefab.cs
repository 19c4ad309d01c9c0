/*
 * Adapts a prefab DOM object, exposing its name attribute and its nested sub-prefabs through
 * IPrefab. The static metadata fields are tagged with the schema type, element and attribute names
 * they stand for. GetChildren reports sub-prefabs followed by object-reference children. Construct
 * fills in child elements the type requires exactly once.
 */
using System;
using System.Collections.Generic;

using Pridaren.Dom;
using Pridaren.Dom.Editors;

namespace Pridaren.Games.Editors.Internal
{
	public class Prefab : DomObjectInterface, IPrefab
	{
		[DomComplexType("prefabType", "gap")]
		public static DomComplexType Type = null;

		[DomMetaElement("subPrefab", "prefabType", "gap")]
		public static DomMetaElement SubPrefabElement;
		[DomMetaAttribute("name", "prefabType", "gap")]
		public static DomMetaAttribute NameAttribute;

		#region IPrefab Members

		public string Name
		{
			get
			{
				// The `as` cast makes the result null when the attribute is unset or does not hold
				// a string.
				return InternalObject.GetAttribute(NameAttribute) as string;
			}
			set
			{
				InternalObject.SetAttribute(NameAttribute, value);
			}
		}

		public System.Collections.Generic.IList<IPrefab> SubPrefabs
		{
			get { return GetChildren<IPrefab>(SubPrefabElement); }
		}

		/// <summary>
		/// Only sub-prefabs and qualifying object references are listed, sub-prefabs first;
		/// children of any other element kind are left out.
		/// </summary>
		public override IEnumerable<Pridaren.Dom.DomObject> GetChildren()
		{
			List<DomObject> children = new List<DomObject>();
			children.AddRange(InternalObject.GetChildren(SubPrefabElement));
			children.AddRange(GetObjectRefs());
			return children;
		}

		/// <summary>
		/// Only child elements declared with MinOccurs 1 and MaxOccurs 1 are created. For example,
		/// an element with MinOccurs 0 or an unbounded MaxOccurs is skipped, as is any element
		/// whose type is ObjectRef or derived from it.
		/// </summary>
		public void Construct()
		{
			foreach (DomMetaElement element in InternalObject.Type.Children)
			{
				if (!ObjectRef.Type.IsAssignableFrom(element.Type) && element.MinOccurs == 1 && element.MaxOccurs == 1)
				{
					InternalObject.GetOrCreateChild(element);
				}
			}
		}

		/// <summary>
		/// Scans every child element kind whose type is ObjectRef or a subtype. It keeps only the
		/// children that actually yield an IDomObjectReference interface.
		/// </summary>
		private List<DomObject> GetObjectRefs()
		{
			List<DomObject> children = new List<DomObject>();
			foreach (DomMetaElement element in InternalObject.Type.Children)
			{
				if (ObjectRef.Type.IsAssignableFrom(element.Type))
				{
					IList<DomObject> existingChildren = InternalObject.GetChildren(element);
					foreach (DomObject child in existingChildren)
					{
						IDomObjectReference reference = child.CreateInterface<IDomObjectReference>();
						if (reference != null)
						{
							children.Add(child);
						}
					}
				}
			}
			return children;
		}

		#endregion
	}
}
