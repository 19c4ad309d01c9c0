using System;
using System.Collections.Generic;
using Pridaren.Games.Editors;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.Editors.Models;
using Pridaren.Editors.PropertyEditing;
using Pridaren.Games.Viewers;
using Pridaren.VectorMath;

namespace SceneInterfaces
{
	/// <summary>
	/// DOM interface for gameObjectFolderType that holds game objects, nested folders and folder
	/// references. It adds visibility, locking and a bounding box.
	/// </summary>
	public class GameObjectFolder : DomObjectInterface,
		/// <summary>provides unique id and dynamic element and attribute creation</summary>
		IGameObjectFolder,

		/// <summary>provides the name property</summary>
		INameable,

		/// <summary>performs initialisation on a newly created dom object</summary>
		IConstructible,

		/// <summary>provides bounding box methods</summary>
		IBoundable,

		/// <summary>provides visibility property and methods to query its visual state</summary>
		IVisible,

		/// <summary>provides access to child dom objects and visit methods</summary>
		IHierarchical,

		/// <summary>provides access to information for display in  user interfaces</summary>
		IListable,

		/// <summary>prevents child object values override</summary>
		ILockable
	{
		/// <summary> Meta representing a GameObjectFolder</summary>
		[DomComplexType("gameObjectFolderType", "gap")]
		public static DomComplexType Type;

		/// <summary> Meta attribute name. </summary>
		[DomMetaAttribute("name", "gameObjectFolderType", "gap")]
		private static DomMetaAttribute NameAttribute;

		[DomMetaAttribute("visible", "gameObjectFolderType", "gap")]
		internal static DomMetaAttribute VisibilityAttribute;

		[DomMetaAttribute("locked", "gameObjectFolderType", "gap")]
		internal static DomMetaAttribute _LockedAttribute;

		[DomMetaElement("gameObject", "gameObjectFolderType", "gap")]
		internal static DomMetaElement GameObjectElement;

		[DomMetaElement("folder", "gameObjectFolderType", "gap")]
		internal static DomMetaElement FolderElement;

		[DomMetaElement("folderRef", "gameObjectFolderType", "gap")]
		internal static DomMetaElement FolderRefElement;

		[DomMetaElement("boundingBox", "gameObjectFolderType", "gap")]
		internal static DomMetaElement BoundingBoxElement;

		protected override bool CanAttach( DomObject domObject )
		{
			// IsAssignableFrom lets this interface also attach to types derived from
			// gameObjectFolderType.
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
	
		/// <summary>
		/// Gets the game object folders.
		/// </summary>
		public IList<IGameObjectFolder> GameObjectFolders
		{
			get 			
			{ 
				return base.GetChildren<IGameObjectFolder>(FolderElement);
			}
		}

		
		/// <summary>
		/// Gets the InstantiableObjects
		/// </summary>
		IList<IInstantiable> IInstanceFolder.Instances
		{
			// Reads the same gameObject children as GameObjects, typed as IInstantiable.
			get 			
			{ 
				return base.GetChildren<IInstantiable>(GameObjectElement);
			}
		}

		/// <summary>
		/// Creates a instance folder
		/// </summary>
		public IInstanceFolder CreateFolder()
		{
			return base.CreateChild<IInstanceFolder>(FolderElement);
		}

		/// <summary>
		/// Reads the same folder children as GameObjectFolders, typed as IInstanceFolder.
		/// </summary>
		IList<IInstanceFolder> IInstanceFolder.Folders 
		{ 
			get
			{ 
				return base.GetChildren<IInstanceFolder>(FolderElement );
			}
		}
		
		/// <summary>
		/// Creates a instance folder reference
		/// </summary>
		public IInstanceFolderRef CreateFolderRef()
		{
			return base.CreateChild<IInstanceFolderRef>(FolderRefElement);
		}

		/// <summary>
		/// Gets the RenderableReferences
		/// </summary>
		public IList<IInstanceFolderRef> FolderRefs
		{
			get 			
			{ 
				return base.GetChildren<IInstanceFolderRef>(FolderRefElement);
			}
		}



		#region IConstructible

		/// <summary>
		/// Construct.
		/// </summary>
		public void Construct()
		{
			// Gives new folders an explicit visible value, because the Visible getter unboxes the
			// attribute to bool.
			Visible = true;
		}

		#endregion
		#region IBoundable


		/// <summary>
		/// Calculate the bounding box
		/// </summary>
		public Box CalculateBoundingBox()
		{
			// Starts from an empty Box and extends it by each logical child that is IBoundable;
			// other children are skipped. With no boundable children the empty box is returned.
			Box box = new Box();
			IEnumerable <DomObject> children = DomLogicalHierarchy.GetChildren(this.InternalObject);
			foreach(DomObject child in children)
			{ 
				IBoundable boundable = child.CreateInterface<IBoundable>();
				if(boundable != null)
					box.Extend(boundable.BoundingBox);
			}
			return box;
		}


		/// <summary>
		/// Gets or sets the BoundingBox.
		/// </summary>
		public Box BoundingBox
		{
			get
			{
				// Returns null when no boundingBox child exists; only the setter creates one.
				DomObject box = InternalObject.GetChild(BoundingBoxElement);
				if(box != null)
						return DomObjectUtil.GetBox(box);
				return null;
			}
			set
			{
				DomObject box = InternalObject.GetOrCreateChild(BoundingBoxElement);
				DomObjectUtil.SetBox(box, value);
			}
		}

		/// <summary>
		/// Bind the bounding box to this object. The bound changes as the object or its children are transformed
		/// </summary>
		/// <param name="constraints">This structure is used to accumulate all the constraint objects</param>
		public void BindBoundingBox(IList<DomObject> constraints)
		{
			// GetOrCreateChild makes sure a boundingBox element exists to act as the constraint
			// target.
			constraints.Add(InternalObject.GetOrCreateChild(BoundingBoxElement));
		}

		/// <summary>
		/// Unbind the bounding box
		/// </summary>
		/// <param name="constraints">This structure is used to accumulate all the constraint objects</param>
		public void UnbindBoundingBox(IList<DomObject> constraints)
		{
			// Calls GetOrCreateChild, so it can add a boundingBox child if none existed before
			// removing it from the list.
			constraints.Remove(InternalObject.GetOrCreateChild(BoundingBoxElement));
		}


		public void BindInputDataSet(IList<DomObject> constraints)
		{
			// Only direct logical children are bound here; each boundable child adds its own
			// bounding box.
			IEnumerable < DomObject> children = DomLogicalHierarchy.GetChildren(this.InternalObject);
			foreach(DomObject child in children)
			{ 
				//  For each child, if it is bindable, then Bind it.
				BindToConstraint(child, constraints);
			}
		}

		#endregion



		#region IVisible

		/// <summary>
		///  Gets or sets if the object is visible
		/// </summary>
		/// <returns>true if visible</returns>
		public bool Visible
		{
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
			// Children are listed in this order: game objects, then folders, then folder
			// references.
			List<DomObject> children = new List<DomObject>();

			children.AddRange(InternalObject.GetChildren(GameObjectElement));
			children.AddRange(InternalObject.GetChildren(FolderElement));
			children.AddRange(InternalObject.GetChildren(FolderRefElement));

			return children;
		}

		#endregion

		#region ILockable
		public bool IsLocked
		{
			get
			{
				// If a FolderRef refers to this folder, the first one found decides the lock state
				// and the folder's own locked attribute is ignored. References with no parent, or
				// whose parent is not a FolderRef, are skipped.
				foreach (DomUri uri in InternalObject.GetReferences())
				{
					if (uri.Parent != null)
					{
						FolderRef folderRef = uri.Parent.CreateInterface<FolderRef>();
						if (folderRef != null)
						{
							ILockable locked = folderRef.As<ILockable>();
							return locked.IsLocked;
						}
					}
				}
				return (bool)InternalObject.GetAttribute(GameObjectFolder._LockedAttribute);
			}
			set { InternalObject.SetAttribute(GameObjectFolder._LockedAttribute, value); }
		}
		public DomMetaAttribute LockedAttribute
		{
			get { return _LockedAttribute; }
		}

		#endregion

		#region IListable

		public void GetInfo(ItemInfo info)
		{
			// Sets the lock icon only when locked; otherwise StateImageIndex is left as the caller
			// set it.
			if(IsLocked)
				info.StateImageIndex = info.ImageList.Images.IndexOfKey(Pridaren.Editors.Services.StandardIcon.Lock);
		}

		#endregion


		#region Methods

		private void BindToConstraint(DomObject obj, IList <DomObject> constraint)
		{
				// check if its boundable
			IBoundable boundable = obj.CreateInterface<IBoundable>();
			if(boundable != null)
					boundable.BindBoundingBox(constraint );
		}


		#endregion





	}
}
