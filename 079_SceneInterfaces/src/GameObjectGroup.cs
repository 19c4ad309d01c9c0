using System;
using System.Collections.Generic;
using Pridaren.Games.Editors;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Models;
using Pridaren.Editors.PropertyEditing;
using Pridaren.Games.Viewers;

namespace SceneInterfaces
{
	/// <summary>
	/// A group is itself a game object whose gameObject children follow it in the render transform
	/// tree.
	/// </summary>
	public class GameObjectGroup : DomObjectInterface,
		/// <summary>represents a gameobject</summary>
		IGameObjectGroup,

		/// <summary>provides unique id and dynamic element and attribute creation</summary>
		IGameObject,

		/// <summary>provides the name property</summary>
		INameable,

		/// <summary>provides access to child dom objects and visit methods</summary>
		IHierarchical,

		/// <summary>provides access to information for display in  user interfaces</summary>
		IListable,

		/// <summary>prevents child object values override</summary>
		ILockable
	{
		/// <summary> Meta representing a GameObjectGroup</summary>
		[DomComplexType("gameObjectGroupType", "gap")]
		public static DomComplexType Type;

		/// <summary> Meta attribute name. </summary>
		[DomMetaAttribute("name", "gameObjectGroupType", "gap")]
		private static DomMetaAttribute NameAttribute;

		[DomMetaAttribute("visible", "gameObjectGroupType", "gap")]
		internal static DomMetaAttribute VisibilityAttribute;

		[DomMetaAttribute("locked", "gameObjectGroupType", "gap")]
		internal static DomMetaAttribute _LockedAttribute;

		[DomMetaElement("gameObject", "gameObjectGroupType", "gap")]
		internal static DomMetaElement GameObjectElement;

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
		#region IGameObject

		/// <summary>
		/// Gets the object reference id
		/// </summary>
		public IEnumerable<IDomObjectReference> ObjectRefs
		{

			// A new empty list on every call: a group holds no object references of its own.
			get			{ return new List <IDomObjectReference>(); }
		}

		/// <summary>
		/// Gets constraints that are not applied to a particular game object.
		/// </summary>
		public IList<IConstraint> Constraints
		{
			// Constraints are found by the element name "constraints", not by a meta element
			// field.
			get { return base.GetChildren<IConstraint>("constraints"); } 
		}

		/// <summary>
		/// Determine whether the object reference is directly associated with this instance.
		/// </summary>
		/// <param name="objectRef">The object reference to test.</param>
		/// <returns>true if the object reference can be rendered else false.</returns>
		public bool IsObjectRefRenderable(IDomObjectReference objectRef)
		{
			// A group never renders an object reference directly.
			return false;
		}

		#endregion 

		/// <summary>A referenced object is rendered under this one when this one's type could hold it as a child.</summary>
        public bool IsRenderableChild(DomObject child)
        {
            return InternalObject.CanParent(child);
        }

		/// <summary>
		/// Gets the game objects.
		/// </summary>
		public IList<IGameObject> GameObjects
		{
			get 			
			{ 
				return base.GetChildren<IGameObject>(GameObjectElement);
			}
		}
			
		#region IHierarchical

		/// <summary>
		/// Gets the children.
		/// </summary>
		public override IEnumerable<DomObject> GetChildren()
		{
			List<DomObject> children = new List<DomObject>();

			children.AddRange(InternalObject.GetChildren(GameObjectElement));

			return children;
		}

		#endregion




		#region ILockable
		public bool IsLocked
		{
			// Unlike a folder, lock state comes only from the group's own locked attribute.
			get { return (bool)InternalObject.GetAttribute(GameObjectGroup._LockedAttribute); }
			set { InternalObject.SetAttribute(GameObjectGroup._LockedAttribute, value); }
		}
		public DomMetaAttribute LockedAttribute
		{
			get	{ return _LockedAttribute; }
		}

		#endregion





		#region IListable

		public void GetInfo(ItemInfo info)
		{
			if(IsLocked)
				info.StateImageIndex = info.ImageList.Images.IndexOfKey(Pridaren.Editors.Services.StandardIcon.Lock);
		}

		#endregion


		#region Methods
		/// <summary>
		/// A renderable child is parented under this group's renderable node; non-renderable
		/// children are ignored.
		/// </summary>
		protected override void OnChildInserted(ChildEventArgs e)
		{
			IRenderableNode renderable = e.NewChild.CreateInterface<IRenderableNode>();
			if(renderable != null)
				TransformUtils.AddChild(this.As<IRenderableNode>(), renderable);
		}

		protected override void OnChildRemoved(ChildEventArgs e)
		{
			// Mirrors OnChildInserted so the render tree follows the DOM children.
			IRenderableNode renderable = e.NewChild.CreateInterface<IRenderableNode>();
			if(renderable != null)
				TransformUtils.RemoveChild(this.As<IRenderableNode>(), renderable);
		}

		#endregion


	}
}
