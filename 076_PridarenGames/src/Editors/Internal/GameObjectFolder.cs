namespace Pridaren.Games.Editors.Internal
{
    using System;
    using System.Collections.Generic;
    using Pridaren.Dom;
    using Pridaren.Dom.Editors;
    using Pridaren.Dom.Rendering;
    using Pridaren.Editors.Commands;
    using Pridaren.Editors.Models;
    using Pridaren.Editors.Plugins;
    using Pridaren.VectorMath;

    using Pridaren.Games.Viewers;
    using Pridaren.Games.Editors;

    /// <summary>
    /// GameObjectFolder DomObject Interface management class
    /// </summary>
    public class GameObjectFolder : DomObjectInterface, IGameObjectFolder, IBoundable, ILockable, IListable
    {
        /// <summary>
        /// the meta complex type object that defines the given DOM type
        /// </summary>
        [DomComplexType("gameObjectFolderType", "gap")]
        public static DomComplexType Type;

        /// <summary>
        /// A meta element to define a game object element
        /// </summary>
        [DomMetaElement("gameObject", "gameObjectFolderType", "gap")]
        public static DomMetaElement GameObjectElement;

        /// <summary>
        /// A meta element to define a sub folder element
        /// </summary>
        [DomMetaElement("folder", "gameObjectFolderType", "gap")]
        public static DomMetaElement FolderElement;

        /// <summary>
        /// A meta element to define a sub folder element
        /// </summary>
        [DomMetaElement("folderRef", "gameObjectFolderType", "gap")]
        public static DomMetaElement FolderRefElement;

        /// <summary>
        /// A meta element to define a visibility attribute
        /// </summary>
        [DomMetaAttribute("visible", "gameObjectFolderType", "gap")]
        public static DomMetaAttribute VisibilityAttribute;

        /// <summary>
        /// The meta attribute for the bounding box element
        /// </summary>
        [DomMetaElement("boundingBox", "gameObjectFolderType", "gap")]
        public static DomMetaElement BoundingBoxElement;

        /// <summary>
        /// Determines whether this DOM object can attach constructable interfaces
        /// </summary>
        /// <param name="domObject">The dom object candidate</param>
        /// <returns>Returns true when the object type is of type GameObject</returns>
        protected override bool CanAttach(DomObject domObject)
        {
            // Validate the type of the object
            return Type.IsAssignableFrom(domObject.Type);
        }

        #region IGameObjectFolder Members

        #region INameable Members

        /// <summary>
        /// Gets or sets the name of the game object folder
        /// </summary>
        public string Name
        {
            // Reads the attribute by its string name; a stored value that is not a string comes
            // back as null rather than throwing.
            get { return this.InternalObject.GetAttribute("name") as string; }
            set { this.InternalObject.SetAttribute("name", value); }
        }

        #endregion

        #region IHierarchical Members

        /// <summary>
        /// Gets the game objects parent of this folder
        /// </summary>
        public IList<IGameObject> GameObjects
        {
            // Holds only children stored under the gameObject element; sub folders and folder refs
            // come from the two properties below.
            get { return this.GetChildren<IGameObject>(GameObjectElement); }
        }

        /// <summary>
        /// Gets the folders parent of this folder
        /// </summary>
        public IList<IGameObjectFolder> Folders
        {
            get { return this.GetChildren<IGameObjectFolder>(FolderElement); }
        }

        /// <summary>The folders of this folder (its Folders).</summary>
        public IList<IGameObjectFolder> GameObjectFolders
        {
            get { return Folders; }
        }

        /// <summary>
        /// Gets the folders parent of this folder
        /// </summary>
        public IList<IFolderRef> FolderRefs
        {
            get { return this.GetChildren<IFolderRef>(FolderRefElement); }
        }

        IList<IInstanceFolderRef> IInstanceFolder.FolderRefs
        {
            get { return this.GetChildren<IInstanceFolderRef>(FolderRefElement); }
        }

        IList<IInstantiable> IInstanceFolder.Instances
        {
            get { return this.GetChildren<IInstantiable>(GameObjectElement); }
        }

        IList<IInstanceFolder> IInstanceFolder.Folders
        {
            get { return this.GetChildren<IInstanceFolder>(FolderElement); }
        }

        #endregion

        #region IConstructible Members

        /// <summary>
        /// Performs client side construction of this game object folder
        /// </summary>
        public void Construct()
        {
            // New folders start visible, so the Visible getter, which unboxes the attribute
            // directly, finds a bool to read.
            this.Visible = true;
        }

        #endregion

        #endregion

        #region IBoundable Members

        #region IDataSet members

        /// <summary>
        /// Calculates the internal bounding box of the data set
        /// </summary>
        public Box CalculateBoundingBox()
        {
            // Starts from an empty box and merges in the box of each boundable child through
            // Extend; with no boundable children the empty box is returned.
            Box box = new Box();

            // Walks the logical hierarchy rather than GetChildren below; children that don't
            // expose IBoundable add nothing to the box.
            IEnumerable<DomObject> children = DomLogicalHierarchy.GetChildren(this.InternalObject);
            foreach (DomObject child in children)
            {
                IBoundable boundable = child.CreateInterface<IBoundable>();
                if (boundable != null)
                {
                    box.Extend(boundable.BoundingBox);
                }
            }

            return box;
        }

        #endregion

        /// <summary>
        /// Gets or sets the bounding box of the game object folder
        /// </summary>
        public Box BoundingBox
        {
            get
            {
                // Returns null when no bounding box element exists yet; reading never creates one.
                DomObject bbox = this.InternalObject.GetChild(BoundingBoxElement);
                return (bbox != null ? bbox.GetBox() : null);
            }

            set
            {
                // Create the element
                DomObject bBoxNode = this.InternalObject.GetOrCreateChild(BoundingBoxElement);
                // The setter creates the element on first assignment, so the box is stored in the
                // DOM from then on.
                bBoxNode.SetBox(value);
            }
        }

        /// <summary>
        /// Binds the bounding box to the constraint
        /// </summary>
        /// <param name="constraints">The class constraints</param>
        public void BindBoundingBox(IList<DomObject> constraints)
        {
            // GetOrCreateChild makes sure there is a node to add, so binding works before any box
            // has been set.
            constraints.Add(this.InternalObject.GetOrCreateChild(BoundingBoxElement));
        }

        /// <summary>
        /// Unbinds the box box to the constraint
        /// </summary>
        /// <param name="constraints">The folder constraints</param>
        public void UnbindBoundingBox(IList<DomObject> constraints)
        {
            // Looks the node up the same way as BindBoundingBox so the same node is removed; if
            // none existed, an empty one is created here.
            constraints.Remove(this.InternalObject.GetOrCreateChild(BoundingBoxElement));
        }

        #region IBoundable Members

        /// <summary>
        /// Binds the bounding box to the constraint
        /// </summary>
        /// <param name="constraints">The data set constraints</param>
        public void BindInputDataSet(IList<DomObject> constraints)
        {
            // Adds each logical child's own bounding box node to the constraints; children without
            // IBoundable are skipped in BindToConstraint.
            IEnumerable<DomObject> children = DomLogicalHierarchy.GetChildren(this.InternalObject);
            foreach (DomObject child in children)
            {
                BindToConstraint(child, constraints);
            }
        }

        #endregion

        #endregion

        #region IVisible members

        /// <summary>
        /// Gets or sets the global visibility state of game object folder
        /// </summary>
        public bool Visible
        {
            // Unboxes the attribute directly, so a missing value throws rather than reading as
            // false.
            get { return (bool)this.InternalObject.GetAttribute(VisibilityAttribute); }
            set { this.InternalObject.SetAttribute(VisibilityAttribute, value); }
        }

        #endregion

        #region IChildrenValidate Members

        /// <summary>
        /// Gets the children of this domain object
        /// </summary>
        /// <returns>Returns a list of domain object children</returns>
        public override IEnumerable<DomObject> GetChildren()
        {
            List<DomObject> result = new List<DomObject>();
            // Order is fixed: game objects first, then sub folders, then folder refs.
            result.AddRange(this.InternalObject.GetChildren(GameObjectElement));
            result.AddRange(this.InternalObject.GetChildren(FolderElement));
            result.AddRange(this.InternalObject.GetChildren(FolderRefElement));
            return result;
        }

        #endregion

        #region ILockable Members

        /// <summary>
        /// Gets or sets the locked attribute of this game object
        /// or prefab instance.
        /// </summary>
        /// <returns>A boolean indicating the lock status of this object</returns>
        public bool IsLocked
        {
            get
            {
                // FolderRefs are able to force a lock based on parent tree file
                // we want to be able to lock at this level if the ref is locked.
                foreach (DomUri uri in this.InternalObject.GetReferences())
                {
                    // References without a parent are passed over.
                    if (uri.Parent != null)
                    {
                        FolderRef folder = uri.Parent.CreateInterface<FolderRef>();
                        if (folder != null)
                        {
                            // The first referencing FolderRef decides the lock state in place of
                            // this folder's own locked attribute; later references are not
                            // examined.
                            ILockable lockable = folder.As<ILockable>();
                            return lockable.IsLocked;
                        }
                    }
                }

                // Otherwise return a standard attribute comparison.
                return (bool)this.InternalObject.GetAttribute("locked");
            }
            set
            {
                // Writes only this folder's own attribute; while a referencing FolderRef exists,
                // the getter keeps reporting that ref's state.
                this.InternalObject.SetAttribute("locked", value);
            }
        }

        /// <summary>
        /// Gets the name of the locking attribute
        /// </summary>
        public string LockAttributeName { get { return "locked"; } }

        DomMetaAttribute ILockable.LockedAttribute { get { return InternalObject.Type.GetAttribute(LockAttributeName); } }

        #endregion

        #region IListable Members

        /// <summary>
        /// Gets the GameObjectFolder item information
        /// </summary>
        /// <param name="info">The item information</param>
        public void GetInfo(ItemInfo info)
        {
            // The state image is set only when locked; for an unlocked folder info.StateImageIndex
            // is left as it was. IndexOfKey gives -1 when the key is not in the image list.
            if (this.IsLocked)
            {
                info.StateImageIndex = info.ImageList.Images.IndexOfKey("Pridaren.Editors.Host.Resources.Lock");
            }
        }

        #endregion

        #region Binding

        /// <summary>
        /// Bind to the constraints
        /// </summary>
        /// <param name="domObject">The dom object</param>
        /// <param name="constraint">The constraints</param>
        private void BindToConstraint(DomObject domObject, IList<DomObject> constraint)
        {
            // Attach linking constraints
            IBoundable boundable = domObject.CreateInterface<IBoundable>();
            if (boundable != null)
            {
                // Adds only the child's own box node; the child's descendants are not bound here.
                boundable.BindBoundingBox(constraint);            
            }
        }
        #endregion
    }
}
