/*
 * Wraps a layer DOM node that has a name, holds object references and nested sub-layers, and
 * supplies its label and image to list views. Children are returned with references first, then
 * sub-layers.
 */
using System;
using System.Collections.Generic;

using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Models;
using Pridaren.Graphics;

namespace SceneInterfaces
{
	public class Layer : DomObjectInterface, 
		ILayer,

		INameable,

		IHierarchical,

		IListable
	{
		#region Dom

		/// <summary> Meta representing a Layer</summary>
		[DomComplexType("layerType", "gap")]
		public static DomComplexType Type;

		[DomMetaElement("layer", "layerType", "gap")]
		internal static DomMetaElement LayerElement;

		[DomMetaElement("ref", "layerType", "gap")]
		internal static DomMetaElement RefElement;

		[DomMetaAttribute("visibility", "layerType", "gap")]
		internal static DomMetaAttribute VisibilityAttribute;

		[DomMetaAttribute("name", "layerType", "gap")]
		internal static DomMetaAttribute NameAttribute;

		/// <summary>
		/// Attaches only to objects whose type is the layer type or derived from it.
		/// </summary>
		protected override bool CanAttach( DomObject domObject )
		{
			return Type.IsAssignableFrom( domObject.Type );
		}
		#endregion

				
		#region INameable

		/// <summary>
		///  Gets or sets object name
		/// </summary>
		public string Name
		{
			// Returns null when the attribute does not hold a string.
			get { return InternalObject.GetAttribute(NameAttribute) as string; }
			set { InternalObject.SetAttribute(NameAttribute, value); }
		}

		#endregion
		
		#region ILayer
		
		public IDomObjectReference<IDomObjectInterface> CreateReference()
		{
			// Adds a new reference child under the ref element, which then appears in References
			// and in GetChildren.
			return CreateChild<IDomObjectReference<IDomObjectInterface>>(RefElement);
		}

		/// <summary>
		/// Gets the references held by this layer.
		/// </summary>
		/// <returns>The list of references.</returns>
		public IList<IDomObjectReference> References
		{
			get { return base.GetChildren<IDomObjectReference>(RefElement); }
		}
		public ILayer  CreateLayer()
		{
			Layer layer = CreateChild<Layer >(LayerElement);  
			// A new sub-layer is named with the layer type's annotated description, so newly
			// created layers share one default name until they are renamed.
			layer.Name = Pridaren.Dom.Editors.Annotations.GetDescription(Layer.Type);  
			return layer ;
		}

		/// <summary>
		/// Gets sub layers.
		/// </summary>
		/// <returns>The list of child layers.</returns>
		public IList<ILayer> Layers
		{
			get { return base.GetChildren<ILayer>(LayerElement); }
		}

		#endregion

		#region IVisible


		/// <summary>
		/// Gets or sets if the object is visible.
		/// </summary>
		public bool Visible
		{
			// The unboxing cast expects the visibility attribute to hold a bool.
			get { return (bool)InternalObject.GetAttribute(VisibilityAttribute); }
			set { InternalObject.SetAttribute(VisibilityAttribute, value); }
		}
		#endregion


		#region IHierarchical

		/// <summary>
		/// Gets the children.
		/// </summary>
		public override IEnumerable<DomObject> GetChildren()
		{
			List<DomObject> children = new List<DomObject>();

			// References are added before sub-layers, so callers walking this list meet a layer's
			// own references ahead of its nested layers.
			children.AddRange(InternalObject.GetChildren(RefElement));
			children.AddRange(InternalObject.GetChildren(LayerElement));

			return children;
		}
		
		#endregion
		
		
		#region IListable

		public void GetInfo(ItemInfo info)
		{
			info.Label = Name;
			info.ImageIndex = info.ImageList.Images.IndexOfKey(Pridaren.Dom.Resources.LayerImage);
		}

		#endregion

	}
}
