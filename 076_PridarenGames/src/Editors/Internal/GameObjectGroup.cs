namespace Pridaren.Games.Editors.Internal
{
    using System;
    using System.Collections.Generic;
    using Pridaren.Dom;
    using Pridaren.Dom.Editors;
    using Pridaren.Editors.Models;
    using Pridaren.VectorMath;

    /// <summary>
    /// Group of game objects with a lock flag. Unlike a folder it holds no sub folders or folder
    /// refs, and its lock comes only from its own attribute.
    /// </summary>
    public class GameObjectGroup : DomObjectInterface, IGameObjectGroup, ILockable, IListable
    {
        /// <summary>
        /// the meta complex type object that defines the given DOM type
        /// </summary>
        [DomComplexType("gameObjectGroupType", "gap")]
        public static DomComplexType Type;

        /// <summary>
        /// A meta element to define a game object element
        /// </summary>
        [DomMetaElement("gameObject", "gameObjectGroupType", "gap")]
        public static DomMetaElement GameObjectElement;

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

        #region IGameObjectGroup Members

        /// <summary>
        /// Gets or sets the name of the game object group
        /// </summary>
        public string Name
        {
            // A name that is not a string reads as null.
            get { return this.InternalObject.GetAttribute("name") as string; }
            set { this.InternalObject.SetAttribute("name", value); }
        }

        #endregion

        #region IGameObject Members

        /// <summary>
        /// Gets the object references this game object requires
        /// </summary>
        public IEnumerable<IDomObjectReference> ObjectRefs
        {
            get
            {
                // A new empty list on every call; a group requires no object references of its
                // own.
                return new List<IDomObjectReference>();
            }
        }

        /// <summary>
        /// Gets the list of constraints to apply in an editor
        /// </summary>
        public IList<Constraint> Constraints
        {
            // Constraints are the children stored under the "constraints" name.
            get { return this.GetChildren<Constraint>("constraints"); }
        }

        /// <summary>A referenced object is rendered under this one when this one's type could hold it as a child.</summary>
        public bool IsRenderableChild(DomObject child)
        {
            return InternalObject.CanParent(child);
        }

        IList<IConstraint> IGameObject.Constraints
        {
            get { return new List<IConstraint>(Constraints); }
        }

        /// <summary>
        /// Determines whether the game object reference is renderable or not in this editor
        /// </summary>
        /// <param name="objectRef">The object reference to check</param>
        /// <returns>A boolean indicating whether or not the object reference is renderable</returns>
        public bool IsObjectRefRenderable(IDomObjectReference objectRef)
        {
            // No object reference is ever rendered for a group.
            return false;
        }

        /// <summary>
        /// Gets the game objects of this group
        /// </summary>
        public IList<IGameObject> GameObjects
        {
            // Holds only children stored under GameObjectElement.
            get { return this.GetChildren<IGameObject>(GameObjectElement); }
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
            // Only gameObject children are reported; constraints are not included.
            result.AddRange(this.InternalObject.GetChildren(GameObjectElement));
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
            // Unboxes the attribute directly, so a missing locked value throws rather than reading
            // as false.
            get { return (bool)this.InternalObject.GetAttribute("locked"); }
            set { this.InternalObject.SetAttribute("locked", value); }
        }

        /// <summary>
        /// Gets the name of the locking attribute
        /// </summary>
        public string LockAttributeName { get { return "locked"; } }

        DomMetaAttribute ILockable.LockedAttribute { get { return InternalObject.Type.GetAttribute(LockAttributeName); } }

        #endregion

        #region IListable Members

        /// <summary>
        /// Get GameObjectGroup item information
        /// </summary>
        /// <param name="info">The item information</param>
        public void GetInfo(ItemInfo info)
        {
            // The lock icon is set only when locked; otherwise StateImageIndex is left untouched.
            if (this.IsLocked)
            {
                info.StateImageIndex = info.ImageList.Images.IndexOfKey("Pridaren.Editors.Host.Resources.Lock");
            }
        }

        #endregion
    }
}
