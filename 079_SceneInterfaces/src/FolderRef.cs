/*
 * A node in the scene hierarchy that stands in for a folder kept elsewhere and stores its target
 * as a DomUri in the "ref" attribute. InternalReference resolves that URI only after the m_resolve
 * flag has been set by Construct or Resolve. On a successful resolve it calls PropagateEvents,
 * which makes this node listen to the target folder. Reference wraps the resolved object as an
 * IInstanceFolder, and the children, bounding box and input data set members pass their work to
 * that folder, giving empty results when it is missing. Resolve and Unresolve load or drop the
 * target and then call Refresh to re-insert this node under its parent.
 */
using System;
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Internal;
using Pridaren.Dom.Rendering;
using Pridaren.Games.Viewers;
using Pridaren.Games.Editors;
using Pridaren.VectorMath;

namespace SceneInterfaces
{
    /// <summary>
    /// A folder reference.
    /// </summary>
    public class FolderRef : SourceControlledFile, IInstanceFolderRef, INameable, IConstructible, IBoundable, IVisible, IHierarchical, ISourceControlled, ILockable
    {
        #region Construction
        /// <summary>
        /// The type.
        /// </summary>
        [DomComplexType("folderRefType", "gap")]
        public static DomComplexType Type;

        /// <summary>
        /// Accepts only DOM objects whose type is folderRefType or a type derived from it.
        /// </summary>
        protected override bool CanAttach(DomObject domObject)
        {
            return Type.IsAssignableFrom(domObject.Type);
        }

        /// <summary>
        /// The name attribute.
        /// </summary>
        [DomMetaAttribute("name", "folderRefType", "gap")]
        internal static DomMetaAttribute NameAttribute;

        /// <summary>
        /// The visibility attribute.
        /// </summary>
        [DomMetaAttribute("visible", "folderRefType", "gap")]
        internal static DomMetaAttribute VisibilityAttribute;

        /// <summary>
        /// The locked attribute.
        /// </summary>
        [DomMetaAttribute("locked", "folderRefType", "gap")]
        internal static DomMetaAttribute _LockedAttribute;

        /// <summary>
        /// The reference attribute.
        /// </summary>
        [DomMetaAttribute("ref", "folderRefType", "gap")]
        internal static DomMetaAttribute RefAttribute;

        /// <summary>
        /// The bounding box element.
        /// </summary>
        [DomMetaElement("boundingBox", "folderRefType", "gap")]
        internal static DomMetaElement BoundingBoxElement;
        #endregion

        #region Implementation

        //the folder that this ref references
        private IInstanceFolder m_folder;
   
        //flag sets the ref to be resolved from the folders ref attribute(goes to true after a call to resolve)
        private bool m_resolve;
        public string Name
        {
            get
            {
                return InternalObject.GetAttribute(NameAttribute) as string;
            }
            set
            {
                InternalObject.SetAttribute(NameAttribute, value);
            }
        }

        /// <summary>
        /// The getter returns the already resolved object when there is one. It loads the target
        /// itself only while m_resolve is set. Otherwise an unresolved URI yields null.
        /// </summary>
        public DomObject InternalReference
        {
            get
            {
                DomObject domObject = null;

                DomUri domUri = InternalObject.GetAttribute(RefAttribute) as DomUri;
                if (domUri != null)
                {
                    domObject = domUri.ResolvedObject;

                    // With the flag cleared, an unresolved reference stays null, so the children,
                    // bounding box and file path members all report empty until Construct or
                    // Resolve runs.
                    if (domObject == null && m_resolve)
                    {
                        domObject = domUri.Resolve();
                        if (domObject != null)
                        {
                            PropagateEvents();
                        }
                    }
                }
                return domObject;
            }
            set
            {
                // The attribute must be written before PropagateEvents, because that method reads
                // Reference, which reads this same attribute back.
                DomUri domUri = new DomUri(value);
                InternalObject.SetAttribute(RefAttribute, domUri);

                PropagateEvents();
            }
        }

        /// <summary>
        /// Null when the reference cannot be resolved or when the target does not expose
        /// IInstanceFolder.
        /// </summary>
        public IInstanceFolder Reference
        {
            get
            {
                IInstanceFolder instanceFolder = null;

                // Resolve the reference, if necessary.
                DomObject referenceDom = InternalReference;
                if (referenceDom != null)
                {
                    instanceFolder = referenceDom.CreateInterface<IInstanceFolder>();
                }

                return instanceFolder;
            }
            set
            {
                // Requires a non-null folder, since its InternalObject is read directly.
                InternalReference = value.InternalObject;
            }
        }

        /// <summary>
        /// The flag is set first so that the InternalReference read just below is allowed to load
        /// the target.
        /// </summary>
        public void Resolve()
        {
            // Flag for a Resolve on the next get/set instancefolder.
            m_resolve = true;

            DomObject refObject = InternalReference;
            if (refObject != null)
            {
                // When the target is a game root, the reference is pointed at that game's game
                // objects folder. A ref naming a game document therefore ends up naming the folder
                // inside it.
                IGame game = refObject.CreateInterface<IGame>();
                if (game != null)
                {
                    IGameObjectFolder gofolder = game.GetFolder<IGameObjectFolder>();
                    this.Reference = gofolder;
                }
                // Runs whenever a target was found, whether or not it was a game.
                Refresh();
            }
        }

        /// <summary>
        /// Clearing the flag stops later reads from reloading the target. The whole collection that
        /// holds the resolved object is then removed from its repository.
        /// </summary>
        public void Unresolve()
        {
            m_resolve = false;
            DomUri domUri = InternalObject.GetAttribute(RefAttribute) as DomUri;
            if (domUri != null && domUri.ResolvedObject != null)
            {
                DomCollection collection = domUri.ResolvedObject.Collection;
                // Only a target that lives in a collection can be unloaded; otherwise nothing
                // changes.
                if (collection != null)
                {
                    // Modify the DOM.
                    InternalObject.MetaElement.Mutable = true;
                    collection.Repository.Remove(collection);
                    Refresh();
                    InternalObject.MetaElement.Mutable = false;
                }
            }
        }

        #region IConstructible Members

        /// <summary>
        /// Turns on resolving, so a newly built reference loads its target on first access.
        /// </summary>
        public void Construct()
        {
            m_resolve = true;
        }

        #endregion
        #region IBoundable - Bounding Box
        /// <summary>
        /// Returns an empty Box when the reference is unresolved or the target is not IBoundable.
        /// Otherwise the target folder computes the box.
        /// </summary>
        public Box CalculateBoundingBox()
        {
            Box b = new Box();
            IInstanceFolder folder = this.Reference;
            if (folder != null)
            {
                IBoundable boundable = folder.As<IBoundable>();
                if (boundable != null)
                {
                    b = boundable.CalculateBoundingBox();
                }
            }

            return b;
        }

        /// <summary>
        /// This is the stored box, kept apart from CalculateBoundingBox. The getter gives null
        /// until a boundingBox child exists, and the setter creates that child when needed.
        /// </summary>
        public Box BoundingBox
        {
            get
            {
                DomObject boundingBox = InternalObject.GetChild(BoundingBoxElement);
                if (boundingBox != null)
                {
                    return DomObjectUtil.GetBox(boundingBox);
                }

                return null;
            }

            set
            {
                DomObject boundingBox = InternalObject.GetOrCreateChild(BoundingBoxElement);

                DomObjectUtil.SetBox(boundingBox, value);
            }
        }


        /// <summary>
        /// Bind and Unbind both use GetOrCreateChild, so they add and remove the same child object.
        /// Unbinding a ref that had no box creates one first.
        /// </summary>
        public void BindBoundingBox(IList<DomObject> constraints)
        {
            constraints.Add(InternalObject.GetOrCreateChild(BoundingBoxElement));
        }

        public void UnbindBoundingBox(IList<DomObject> constraints)
        {
            constraints.Remove(InternalObject.GetOrCreateChild(BoundingBoxElement));
        }
        #endregion

        #region IBoundable - Input Data set
        /// <summary>
        /// Passes the call to the target folder. Does nothing while the reference is unresolved.
        /// </summary>
        public void BindInputDataSet(IList<DomObject> constraints)
        {
            IInstanceFolder folder = this.Reference;
            if (folder != null)
            {
                IBoundable boundable = folder.As<IBoundable>();
                if (boundable != null)
                {
                    boundable.BindInputDataSet(constraints);
                }
            }
        }
        #endregion

        #region IInstanceFolder

        public bool Visible
        {
            get
            {
                // The unboxing cast expects the attribute to hold a bool value.
                return (bool)InternalObject.GetAttribute(VisibilityAttribute);
            }
            set
            {
                InternalObject.SetAttribute(VisibilityAttribute, value);
            }
        }
        /// <summary>
        /// Yields the logical children of the referenced folder, not of this node. Gives an empty
        /// array when unresolved.
        /// </summary>
        public override IEnumerable<DomObject> GetChildren()
        {
            IInstanceFolder instanceFolder = this.Reference;
            if (instanceFolder != null)
            {
                return DomLogicalHierarchy.GetChildren(instanceFolder.InternalObject);
            }

            return new DomObject[0];
        }

        /// <summary>
        /// An unresolved reference accepts no children.
        /// </summary>
        public override bool CanAddChild(DomObject child)
        {
            IInstanceFolder instanceFolder = this.Reference;

            if (instanceFolder != null)
            {
                return DomLogicalHierarchy.CanAddChild(instanceFolder.InternalObject, child);
            }

            return false;
        }

        public override void AddChild(DomObject child)
        {
            /*
             * Adds a child object to the reference folder. Resolving and Propagating of the folder happens in the instanceFolder property.
             * */
            IInstanceFolder instanceFolder = this.Reference;

            // When the reference is unresolved, the child is not added anywhere.
            if (instanceFolder != null)
            {
                DomLogicalHierarchy.AddChild(instanceFolder.InternalObject, child);
            }
        }
        #endregion
        #region IAssetContainer Members

        /// <summary>
        /// Collection here is the target's collection, so the first branch gives the file of the
        /// referenced document. The fallback works from the raw ref URI. It yields null when there
        /// is no ref, when the resolved object lies outside any collection, or when the URI string
        /// is empty.
        /// </summary>
        public Uri FilePath
        {
            get
            {
                Uri filePath = null;

                // Check to see if we are the root object of our collection.
                DomCollection collection = Collection;
                if (collection != null)
                {
                    filePath = DomPersister.Resolve(null, collection.Uri.OriginalString);
                }
                else
                {
                    DomUri src = InternalObject.GetAttribute(RefAttribute) as DomUri;
                    if (src == null)
                        return null;
                    if (src.ResolvedObject != null && src.ResolvedObject.Collection == null)
                        return null;

                    if (src.InternalUri.OriginalString == string.Empty)
                        return null;

                    // Builds an absolute Uri from the path that XmlResourceResolver derives from
                    // the stored DomUri.
                    filePath = new Uri(XmlResourceResolver.ResolvePath(src));
                }
                return filePath;
            }
        }

        #endregion

        #region IDomObject Members

        /// <summary>
        /// Reports the referenced object's collection, not the one holding this node. Null when
        /// unresolved.
        /// </summary>
        public DomCollection Collection
        {
            get
            {
                DomObject domObject = InternalReference;
                if (domObject != null)
                {
                    return domObject.Collection;
                }

                return null;
            }
        }
        #region ILockable Members
        public bool IsLocked
        {
            get
            {
                // The unboxing cast expects the attribute to hold a bool value.
                return (bool)InternalObject.GetAttribute(_LockedAttribute);
            }
            set
            {
                InternalObject.SetAttribute(_LockedAttribute, value);
            }
        }
        /// <summary>
        /// Exposes the static descriptor behind IsLocked through the ILockable interface.
        /// </summary>
        public DomMetaAttribute LockedAttribute
        {
            get { return _LockedAttribute; }
        }
        #endregion

        /// <summary>
        /// Resolves again only when "ref" changes to a non-empty URI while resolving is enabled.
        /// Clearing ref, or changing it after Unresolve, loads nothing.
        /// </summary>
        protected override void OnAttributeChanged(AttributeEventArgs e)
        {
            if (e.MetaAttribute.Name == "ref")
            {
                DomUri src = InternalObject.GetAttribute(e.MetaAttribute) as DomUri;
                if (src != null && src.InternalUri.OriginalString != string.Empty && m_resolve)
                    this.Resolve();
            }
        }
        #endregion
        #region Private Helper Functions
        //helper for resolving children in the corresponding DomLogicalHierarchy
        private void Refresh()
        {
            // MetaElement.Mutable is set to true only for the remove and re-add. The re-add goes
            // through DomLogicalHierarchy so the parent's logical hierarchy takes the node back. A
            // node without a parent is left untouched.
            DomObject folderRef = this.InternalObject;
            DomObject parent = folderRef.Parent;
            if (parent != null)
            {
                folderRef.MetaElement.Mutable = true;
                parent.RemoveChild(folderRef);
                DomLogicalHierarchy.AddChild(parent, folderRef);
                folderRef.MetaElement.Mutable = false;
            }
        }

        //helper for subscribing to events of the folder
        private void PropagateEvents()
        {
            // The listener on the previous folder is dropped before subscribing again. This leaves
            // at most one folder forwarding events to this node.
            if (m_folder != null)
            {
                m_folder.InternalObject.RemoveListener(InternalObject);
                m_folder = null;
            }

            IInstanceFolder instanceFolder = this.Reference;
            if (instanceFolder != null)
            {
                m_folder = instanceFolder;
                m_folder.InternalObject.AddListener(this.InternalObject);
            }
        }
        #endregion

        #endregion
    }
}
