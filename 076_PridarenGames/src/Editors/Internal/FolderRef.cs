/*
 * Wraps a DOM folder-reference node whose "ref" attribute holds a URI to a game object folder in
 * another document, and presents that target's content as this node's own. Resolution is lazy and
 * gated by a flag: Construct, Resolve and ref changes turn it on. Once the URI resolves, this node
 * registers itself as a listener on the target folder. Hierarchy and bounding-box queries go
 * through the resolved target and fall back to empty results without it. Source-control paths fall
 * back to the stored ref when nothing is loaded.
 */
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Editors.Internal;
using Pridaren.Dom.Internal;
using Pridaren.Dom.Rendering;
using Pridaren.Editors;
using Pridaren.VectorMath;
using System;
using Pridaren.Games.Viewers;

namespace Pridaren.Games.Editors.Internal
{
	//Folder ref interface instance
	public class FolderRef : DomObjectInterface, IFolderRef
	{
		[DomComplexType("folderRefType", "gap")]
		public static DomComplexType Type;

		[DomMetaElement("boundingBox", "folderRefType", "gap")]
		public static DomMetaElement BoundingBoxElement;

		[DomMetaAttribute("name", "folderRefType", "gap")]
		public static DomMetaAttribute NameAttribute;

		[DomMetaAttribute("visible", "folderRefType", "gap")]
		public static DomMetaAttribute VisibilityAttribute;

		[DomMetaAttribute("ref", "folderRefType", "gap")]
		public static DomMetaAttribute RefAttribute;

		/// <summary>
		/// When false, InternalReference only returns an already-resolved target and never calls
		/// DomUri.Resolve; Construct, Resolve and Unresolve set it.
		/// </summary>
		private bool m_resolve = false;
		/// <summary>
		/// The folder this node currently listens to, kept so PropagateEvents can remove that
		/// listener before attaching to a new target.
		/// </summary>
		private IGameObjectFolder m_folder = null;
		private DomMetaAttribute m_refAttribute;

		protected override bool CanAttach(DomObject domObject)
		{
			// The ref attribute is looked up on the attached object's own type rather than taken
			// from the static RefAttribute; every ref read and write in this class uses this
			// field.
			m_refAttribute = domObject.Type.GetAttribute("ref");
			return base.CanAttach(domObject) && FolderRef.Type.IsAssignableFrom(domObject.Type);
		}

		public string Name
		{
			get { return this.InternalObject.GetAttribute(NameAttribute) as string; }
			set { this.InternalObject.SetAttribute(NameAttribute, value); }
		}

		public DomObject InternalReference
		{
			get
			{
				DomObject theObject = null;
				DomUri theUri = this.InternalObject.GetAttribute(m_refAttribute) as DomUri;
				if (theUri != null)
				{
					theObject = theUri.ResolvedObject;
					// An unresolved URI is only resolved when m_resolve is on, and a successful
					// resolve moves the event listener to the newly reached folder.
					if (theObject == null && m_resolve)
					{
						theObject = theUri.Resolve();
						if (theObject != null)
						{
							PropagateEvents();
						}
					}
				}
				return theObject;
			}
			set
			{
				DomUri theUri = new DomUri(value);
				this.InternalObject.SetAttribute(m_refAttribute, theUri);
				// Setting a new target moves the listener at once, without waiting for a read.
				PropagateEvents();
			}
		}

		IInstanceFolder IInstanceFolderRef.Reference
		{
			get { return Reference; }
		}

		public IGameObjectFolder Reference
		{
			get
			{
				IGameObjectFolder theFolder = null;
				DomObject theObject = InternalReference;
				if (theObject != null)
				{
					theFolder = theObject.CreateInterface<IGameObjectFolder>();
				}
				return theFolder;
			}
			set
			{
				// Only the target's DOM node is kept, stored as a URI.
				InternalReference = value.InternalObject;
			}
		}

		public void Resolve()
		{
			m_resolve = true;
			DomObject theObject = InternalReference;
			if (theObject != null)
			{
				// If the ref points at a whole game, the reference is narrowed to that game's
				// object folder, so a ref to a game root becomes a ref to its IGameObjectFolder.
				IGame game = theObject.CreateInterface<IGame>();
				if (game != null)
				{
					IGameObjectFolder imported = game.GetFolder<IGameObjectFolder>();
					Reference = imported;
				}
				// Removing and re-adding this node through DomLogicalHierarchy places it again
				// after its children have changed.
				Reload();
			}
		}

		public void Unresolve()
		{
			m_resolve = false;
			DomUri theUri = this.InternalObject.GetAttribute(m_refAttribute) as DomUri;
			if (theUri != null && theUri.ResolvedObject != null)
			{
				// The collection of the referenced object is removed from its own repository.
				DomCollection documentRoot = theUri.ResolvedObject.Collection;
				if (documentRoot != null)
				{
					// The meta element is made mutable only around the removal and re-insertion,
					// then set back to immutable.
					this.InternalObject.MetaElement.Mutable = true;
					documentRoot.Repository.Remove(documentRoot);
					Reload();
					this.InternalObject.MetaElement.Mutable = false;
				}
			}
		}

		public Box CalculateBoundingBox()
		{
			// An empty Box is returned when there is no reference or the target folder is not
			// IBoundable.
			Box box = new Box();
			IGameObjectFolder gameObjectFolder = Reference;
			if (gameObjectFolder != null)
			{
				IBoundable boundable = gameObjectFolder.As<IBoundable>();
				if (boundable != null)
				{
					box = boundable.CalculateBoundingBox();
				}
			}
			return box;
		}

		public Box BoundingBox
		{
			get
			{
				// This is the stored box, unlike CalculateBoundingBox, which derives one from the
				// target; it is null until a boundingBox child exists.
				DomObject boundingBox = this.InternalObject.GetChild(BoundingBoxElement);
				if (boundingBox != null)
				{
					return DomObjectUtil.GetBox(boundingBox);
				}
				return null;
			}
			set
			{
				DomObject boundingBox = this.InternalObject.GetOrCreateChild(BoundingBoxElement);
				DomObjectUtil.SetBox(boundingBox, value);
				}
			}

		public void BindBoundingBox(IList<DomObject> constraints)
		{
			// Bind and Unbind both use GetOrCreateChild, so they add and remove the same child
			// object.
			constraints.Add(this.InternalObject.GetOrCreateChild(BoundingBoxElement));
		}

		public void UnbindBoundingBox(IList<DomObject> constraints)
		{
			constraints.Remove(this.InternalObject.GetOrCreateChild(BoundingBoxElement));
		}

		public void BindInputDataSet(IList<DomObject> constraints)
		{
			IGameObjectFolder gameObjectFolder = Reference;
			if (gameObjectFolder != null)
			{
				IBoundable boundable = gameObjectFolder.As<IBoundable>();
				if (boundable != null)
				{
					// Input constraints come from the referenced folder's content, not from this
					// node.
					boundable.BindInputDataSet(constraints);
				}
			}
		}

		public bool Visible
		{
			get { return (bool)this.InternalObject.GetAttribute(FolderRef.VisibilityAttribute); }
			set { this.InternalObject.SetAttribute(FolderRef.VisibilityAttribute, value); }
		}

		public override IEnumerable<DomObject> GetChildren()
		{
			// Children are those of the referenced folder. With no reference this returns an empty
			// array, CanAddChild returns false and AddChild does nothing.
			IGameObjectFolder folder = Reference;
			if (folder != null)
			{
				return DomLogicalHierarchy.GetChildren(folder.InternalObject);
			}
			return new DomObject[0];
		}

		public override bool CanAddChild(DomObject child)
		{
			IGameObjectFolder folder = Reference;
			return folder != null && DomLogicalHierarchy.CanAddChild(folder.InternalObject, child);
		}

		public override void AddChild(DomObject child)
		{
			IGameObjectFolder folder = Reference;
			if (folder != null)
			{
				DomLogicalHierarchy.AddChild(folder.InternalObject, child);
			}
		}

		public void Construct()
		{
			// Newly constructed references resolve on their first read.
			m_resolve = true;
		}

		#region ISourceControlled Members

		public DomCollection Collection
		{
			get
			{
				DomObject referencedObject = InternalReference;
				if (referencedObject != null)
				{
					return referencedObject.Collection;
				}
				return null;
			}
		}

		public System.Uri FilePath
		{
			get
			{
				// For a loaded target, the path comes from its collection's URI. Otherwise it is
				// built from the stored ref, and null is returned when there is no ref, when the
				// ref resolved to an object outside any collection, or when the ref string is
				// empty.
				System.Uri parent = null;
				DomCollection collection = Collection;
				if (collection != null)
				{
					parent = DomPersister.Resolve(null, collection.Uri.OriginalString);
				}
				else
				{
					DomUri uri = InternalObject.GetAttribute(m_refAttribute) as DomUri;
					if (uri == null)
					{
						return null;
					}
					if (uri.ResolvedObject != null && uri.ResolvedObject.Collection == null)
					{
						return null;
					}
					if (uri.InternalUri.OriginalString == string.Empty)
					{
						return null;
					}
					parent = new System.Uri(XmlResourceResolver.ResolvePath(uri));
				}

				return parent;
			}
		}

		public void Add(Pridaren.Dom.Editors.ISourceControlService service)
		{
			service.Add(FilePath);
		}

		public void Delete(Pridaren.Dom.Editors.ISourceControlService service)
		{
			service.Delete(FilePath);
		}

		public void CheckIn(Pridaren.Dom.Editors.ISourceControlService service, string description)
		{
			service.CheckIn(new System.Uri[] { FilePath }, description);
		}

		public void CheckOut(Pridaren.Dom.Editors.ISourceControlService service)
		{
			service.CheckOut(FilePath);
		}

		public void GetLatestVersion(Pridaren.Dom.Editors.ISourceControlService service)
		{
			service.GetLatestVersion(FilePath);
		}

		public void Revert(Pridaren.Dom.Editors.ISourceControlService service)
		{
			service.Revert(FilePath);
		}

		public Pridaren.Dom.Editors.SourceControlStatus GetStatus(Pridaren.Dom.Editors.ISourceControlService service)
		{
			// A null path, for example from an empty ref, yields None without asking the service;
			// the other source-control calls pass FilePath through unchanged.
			System.Uri myUri = FilePath;
			if (myUri != null)
			{
				return service.GetStatus(myUri);
			}
			return Pridaren.Dom.Editors.SourceControlStatus.None;
		}

		#endregion

		#region ILockable Members

		public bool IsLocked
		{
			get
			{
				// The lock flag is read and written by the attribute name "locked" that
				// LockAttributeName returns.
				return (bool)this.InternalObject.GetAttribute(LockAttributeName);

			}
			set
			{
				this.InternalObject.SetAttribute(LockAttributeName, value);
			}
		}

		public string LockAttributeName
		{
			get { return "locked"; }
		}

		#endregion

		protected override void OnAttributeChanged(AttributeEventArgs e)
		{
			if (e.MetaAttribute.Name == "ref")
			{
				DomUri theUri = this.InternalObject.GetAttribute(e.MetaAttribute) as DomUri;
				// Empty refs are ignored. A ref not rooted at the resource root is rewritten from
				// its absolute path and is not resolved in this call. A well-formed ref triggers
				// Resolve only when resolving is enabled.
				if (theUri != null && theUri.InternalUri.OriginalString != string.Empty)
				{
					if (XmlResourceResolver.IsResourceRootPath(theUri) == false)
					{
						// If ref not formatted correctly, reformat.
						DomUri tmpUri = XmlResourceResolver.MakeUriFromPath(theUri.InternalUri.AbsolutePath);
						this.InternalObject.SetAttribute(e.MetaAttribute, tmpUri);
					}
					else if (m_resolve)
					{
						Resolve();
					}
				}
			}
		}

		private void Reload()
		{
			// A node without a parent is left where it is.
			DomObject parent = this.InternalObject.Parent;
			if (parent != null)
			{
				this.InternalObject.MetaElement.Mutable = true;
				parent.RemoveChild(this.InternalObject);
				DomLogicalHierarchy.AddChild(parent, this.InternalObject);
				this.InternalObject.MetaElement.Mutable = false;
			}
		}

		private void PropagateEvents()
		{
			// At most one folder is listened to at a time: the old listener is removed first, then
			// this node listens to the current Reference, if there is one.
			if (m_folder != null)
			{
				m_folder.InternalObject.RemoveListener(this.InternalObject);
				m_folder = null;
			}
			IGameObjectFolder folder = Reference;
			if (folder != null)
			{
				m_folder = folder;
				m_folder.InternalObject.AddListener(this.InternalObject);
			}
		}
	}
}
