using System;
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Games.Editors;
using Pridaren.Editors.PropertyEditing;

namespace SceneInterfaces
{
	/// <summary>
	/// DOM interface for locatorType that holds a single asset reference child.
	/// </summary>
	public class Locator : DomObjectInterface, 
		/// <summary>represents an asset locator or reference</summary>
		ILocator,
		/// <summary>provides the name property</summary>
		INameable
	{
		/// <summary> Meta representing a Locator</summary>
		[DomComplexType("locatorType", "gap")]
		public static DomComplexType Type;

		/// <summary> Meta attribute name. </summary>
		[DomMetaAttribute("name", "locatorType", "gap")]
		internal static DomMetaAttribute NameAttribute;

		
		[DomMetaElement("asset", "locatorType", "gap")]
		internal static DomMetaElement AssetRefElement;

		protected override bool CanAttach( DomObject domObject )
		{
			return Type.IsAssignableFrom( domObject.Type );
		}
	

		/// <summary>
		/// Gets or sets the object Name.
		/// </summary>
		public string Name
		{
			get				{ return InternalObject.GetAttribute(NameAttribute) as string; }
			set				{ InternalObject.SetAttribute(NameAttribute, value); }
		}



		#region IReference

		/// <summary>
		/// Gets or sets the asset reference
		/// </summary>
		public IDomObjectReference AssetRef
		{
			get 
			{ 
				// Reading creates the asset child if it is missing, so the getter can modify the
				// document.
				return GetOrCreateChild<IDomObjectReference>(AssetRefElement); 
			}
			set		
			{ 
				// Keeps one asset child: the first is replaced, or one is added when there are
				// none. value must be non-null because its InternalObject is read.
				IList<DomObject> assetRefs = InternalObject.GetChildren(AssetRefElement);
				if (assetRefs.Count==0)
				{
					assetRefs.Add(value.InternalObject);
				}
				else
				{
					assetRefs[0]=value.InternalObject;
				}
				
			}
		}

		#endregion
	}
}
