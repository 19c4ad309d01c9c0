/*
 * Wraps a DOM object of the layer type as an editor layer that holds a name, a visibility flag,
 * references to member objects and nested sub-layers. Members and SubLayers read the "ref" and
 * "layer" children through their interfaces, GetChildren returns the raw children in that same
 * order, and GetInfo supplies the label and icon.
 */
using System;
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Editors;

using Pridaren.Dom.Rendering;
using Pridaren.Editors.Models;
namespace Pridaren.Games.Editors.Internal
{
	public class Layer : DomObjectInterface, ILayer
	{
		#region Type Information

		[DomComplexType("layerType", "gap")]
		public static DomComplexType Type;
		[DomMetaElement("layer", "layerType", "gap")]
		public static DomMetaElement SubLayerElement;
		[DomMetaElement("ref", "layerType", "gap")]
		public static DomMetaElement RefElement;
		[DomMetaAttribute("visibility", "layerType", "gap")]
		public static DomMetaAttribute VisibilityAttribute;
		[DomMetaAttribute("name", "layerType", "gap")]
		public static DomMetaAttribute NameAttribute;
		#endregion
		protected override bool CanAttach(DomObject domObject)
		{
			return Type.IsAssignableFrom(domObject.Type);
		}
		#region ILayer Members

		public string Name
		{	
			get { return InternalObject.GetAttribute(NameAttribute) as string; }
			set { InternalObject.SetAttribute(NameAttribute, value); }
		}

		public IList<IDomObjectReference> Members
		{
			get
			{
				return GetChildren<IDomObjectReference>(RefElement);
			}
		}

		public IList<ILayer> SubLayers
		{
			get
			{
				return GetChildren<ILayer>(SubLayerElement);
			}
		}
		public bool Visibility
		{
			get
			{
				// Unboxes the stored attribute directly, so it must hold a bool value.
				return (bool)InternalObject.GetAttribute(VisibilityAttribute);
			}
			set
			{
				InternalObject.SetAttribute(VisibilityAttribute, value);
			}
		}
		#endregion

		public override IEnumerable<DomObject> GetChildren()
		{
			List<DomObject> result = new List<DomObject>();
			// Member references come before sub-layers.
			result.AddRange(InternalObject.GetChildren(RefElement));
			result.AddRange(InternalObject.GetChildren(SubLayerElement));
			return result;
		}

		public void GetInfo(ItemInfo info)
		{
			info.Label = Name;
			// IndexOfKey yields -1 when the image list has no entry under this key.
			info.ImageIndex = info.ImageList.Images.IndexOfKey(@"Pridaren.Games.Editors.Resources.layer.png");
		}
	}
}
