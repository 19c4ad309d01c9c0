/*
 * Wraps a game-object node of the document model and exposes its name, visibility, lock state,
 * transform parts and bounding box as typed properties. Each value lives in an attribute or child
 * element of InternalObject, so the getters read the node directly and hold no copy of their own.
 * The bounding box is built from two sources: the renderable object references, searched in depth
 * for boundables, and the children that other hierarchical wrappers of the same node report. The
 * slot methods add, test and replace object-reference children. A static table filled by
 * PopulateRenderableAssetInfo decides which reference elements count as renderable, so a type must
 * be passed to it before its references can add to bounds.
 */
using System;
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors;
using Pridaren.Editors.Commands;
using Pridaren.Editors.Models;
using Pridaren.Games.Viewers;
using Pridaren.VectorMath;
using Pridaren.Dom.Rendering;
using System.Drawing.Design;
using System.Xml;
using System.Reflection;

namespace Pridaren.Games.Editors.Internal
{
    public class GameObject : DomObjectInterface, IGameObject, INameable, IRenderableNode, IBoundable, IConstructible, IHierarchical, IListable, ILockable, ISlotHandler
    {
        #region Schema
        /// <summary>
        /// Properties below use these schema handles to address attributes and child elements of
        /// InternalObject. Name is the exception: it reads and writes the attribute through the
        /// literal string "name".
        /// </summary>
        [DomComplexType("gameObjectType", "gap")]
        public static DomComplexType Type;

        [DomMetaAttribute("name", "gameObjectType", "gap")]
        public static DomMetaAttribute NameAttribute;

        [DomMetaAttribute("visible", "gameObjectType", "gap")]
        public static DomMetaAttribute VisibilityAttribute;

        [DomMetaAttribute("locked", "gameObjectType", "gap")]
        public static DomMetaAttribute LockedAttribute;

        [DomMetaElement("transform", "gameObjectType", "gap")]
        public static DomMetaElement TransformElement;

        [DomMetaElement("translate", "gameObjectType", "gap")]
        public static DomMetaElement TranslateElement;

        [DomMetaElement("rotate", "gameObjectType", "gap")]
        public static DomMetaElement RotateElement;

        [DomMetaElement("scale", "gameObjectType", "gap")]
        public static DomMetaElement ScaleElement;

        [DomMetaElement("rotatePivot", "gameObjectType", "gap")]
        public static DomMetaElement RotatePivotElement;

        [DomMetaElement("rotatePivotTranslate", "gameObjectType", "gap")]
        public static DomMetaElement RotatePivotTranslateElement;

        [DomMetaElement("scalePivot", "gameObjectType", "gap")]
        public static DomMetaElement ScalePivotElement;

        [DomMetaElement("boundingBox", "gameObjectType", "gap")]
        public static DomMetaElement BoundingBoxElement;

        [DomMetaElement("constraints", "gameObjectType", "gap")]
        public static DomMetaElement ConstraintsElement;
        #endregion

        /// <summary>
        /// Attaches to nodes whose type is gameObjectType or derives from it, since
        /// IsAssignableFrom also accepts subtypes.
        /// </summary>
        protected override bool CanAttach(DomObject domObject)
        {
            return Type.IsAssignableFrom(domObject.Type);
        } 

        #region IGameObject Members
        public string Name
        {
            get
            {
                // The "as string" cast yields null rather than throwing when the attribute is
                // unset or holds a non-string value.
                return InternalObject.GetAttribute("name") as string;
            }
            set
            {
                // Both null and empty names are rejected, so this setter can never clear the name.
                // The node is left unchanged when the exception is thrown.
                if (string.IsNullOrEmpty(value))
                    throw new InvalidCommandException(Localization.InvalidGameObjectName);
                InternalObject.SetAttribute("name", value);
            }
        }

        /// <summary>
        /// Each Bind method adds the matching child to the caller's list only if that child already
        /// exists. None of them creates a child, so an object without one of these elements adds
        /// nothing to the list.
        /// </summary>
        public void BindTransform(IList<DomObject> constraint)
        {
            if(TransformObject != null)
                constraint.Add(TransformObject);
        }
        
        public void BindTranslation(IList<DomObject> constraint)
        {
            if(TranslationObject != null)
                constraint.Add(TranslationObject);
        }
        
        public void BindRotation(IList<DomObject> constraint)
        {
            if(RotationObject != null)
                constraint.Add(RotationObject);
        }
        public void BindScale(IList<DomObject> constraint)
        {
            if(ScaleObject != null)
                constraint.Add(ScaleObject);
        }
        public void BindRotatePivot(IList<DomObject> constraint)
        {
            if(RotatePivotObject != null)
                constraint.Add(RotatePivotObject);
        }

        public void BindRotatePivotTranslation(IList<DomObject> constraint)
        {
            if(RotatePivotTranslationObject != null)
                constraint.Add(RotatePivotTranslationObject);
        }

        public void BindScalePivot(IList<DomObject> constraint)
        {
            if(ScalePivotObject != null)
                constraint.Add(ScalePivotObject);
        }

        /// <summary>
        /// Adds nothing, which matches ScalePivotTranslationObject: that property returns null, and
        /// no child element backs the scale pivot translation.
        /// </summary>
        public void BindScalePivotTranslation(IList<DomObject> constraint)
        {
        }

        // Now expose these objects for binding
        private DomObject TransformObject
        {
            get
            {
                // A missing child comes back as null, which is why every caller either checks for
                // null or creates the child first.
                return InternalObject.GetChild(TransformElement);
            }
        }
        private DomObject TranslationObject
        {
            get
            {
                return InternalObject.GetChild(TranslateElement);
            }
        }
        private DomObject RotationObject
        {
            get
            {
                return InternalObject.GetChild(RotateElement);
            }
        }

        private DomObject ScaleObject
        {
            get
            {
                return InternalObject.GetChild(ScaleElement);
            }
        }

        #endregion

        #region IRenderableNode Members
        public bool Visible
        {
            get 
            {
                return (bool)InternalObject.GetAttribute(VisibilityAttribute);
            }
            set 
            {
                InternalObject.SetAttribute(VisibilityAttribute, value);
            }
        }
        #endregion

        #region ILockable Members
        public bool IsLocked
        {
            get
            {
                return (bool)InternalObject.GetAttribute(LockedAttribute);
            }
            set
            {
                InternalObject.SetAttribute(LockedAttribute, value);
            }
        }
        #endregion

        #region IConstructible
        public virtual void Construct()
        {
            // Creates the six vector children, so the getters that call GetVector on those objects
            // without a null check find them present. The transform and bounding box children are
            // not created here; Transform falls back to a default matrix and BoundingBox returns
            // null.
            InternalObject.GetOrCreateChild(TranslateElement);
            InternalObject.GetOrCreateChild(RotateElement);
            InternalObject.GetOrCreateChild(ScaleElement);
            InternalObject.GetOrCreateChild(ScalePivotElement);
            InternalObject.GetOrCreateChild(RotatePivotElement);
            InternalObject.GetOrCreateChild(RotatePivotTranslateElement);
        }
        #endregion

        #region IGroupable

        public IEnumerable<IDomObjectReference> ObjectRefs
        {
            get
            {
                // Builds a new list on each read, wrapping every child that GetObjectRefs returns
                // as an IDomObjectReference. Repeated reads therefore allocate new wrappers each
                // time.
                List<IDomObjectReference> list = new List<IDomObjectReference>();
                var objectrefs = GetObjectRefs();
                foreach (DomObject obj in objectrefs)
                {
                    list.Add(obj.CreateInterface<IDomObjectReference>());
                }
                return list;
            }
        }  

        public IList<Constraint> Constraints
        {
            get
            {
                return GetChildren<Constraint>(ConstraintsElement);
            }
        }

        /// <summary>A referenced object is rendered under this one when this one's type could hold it as a child
        /// (or holds it already: a locator's one asset reference fills its slot).</summary>
        public bool IsRenderableChild(DomObject child)
        {
            return child.Parent == InternalObject || InternalObject.CanParent(child);
        }

        IList<IConstraint> IGameObject.Constraints
        {
            // Copies the typed list into a new List<IConstraint>. Adding to or removing from the
            // result leaves the node's constraint children unchanged.
            get { return new List<IConstraint>(Constraints); }
        }
        #endregion

        #region Render Geometry Information
        /// <summary>
        /// Determines if specific declared objectref types are renderable or not
        /// </summary>
        /// <param name="objectRef">The objectref DOM object to check</param>
        /// <returns>True iff the objectref's element is declared renderable for its parent type</returns>
        public static bool IsObjectRefRenderable(DomObject objectRef)
        {
            List<DomMetaElement> elementList;

            // The lookup is keyed on the reference's parent type, so objectRef must have a parent.
            // If that parent type was never passed to PopulateRenderableAssetInfo, the result is
            // false even for an element the schema marks renderable.
            return (s_objectRefInfo.TryGetValue(objectRef.Parent.Type, out elementList)) && 
                   (elementList.Contains(objectRef.MetaElement));
        }

        public bool IsObjectRefRenderable(IDomObjectReference objectRef)
        {
            // Unwraps the reference and delegates to the static check above, so both overloads
            // share one rule.
            return IsObjectRefRenderable(objectRef.InternalObject);
        }

        #endregion

        #region Transformation Interface
        /// <summary>
        /// Gets/sets the transform matrix representing position and rotation
        /// </summary>
        public Matrix4F Transform
        {
            get
            {
                // When there is no transform child, a default-constructed Matrix4F is returned and
                // no child is created.
                Matrix4F transformation = new Matrix4F();
                var transform = TransformObject;
                if (transform != null)
                {
                    (transform.Value as float[]).CopyTo(transformation.M, 0);
                }
                return transformation;
            }
            set 
            {
                var transform = TransformObject;
                if (transform == null)
                {
                    // CreateChild only builds the node; the AddChild that follows attaches it
                    // under the transform element. The same two-step pattern appears in the
                    // uniform instancer's AddInstance.
                    transform = InternalObject.CreateChild(TransformElement);
                    InternalObject.AddChild(TransformElement, transform);
                }

                // The 16 floats are copied into a fresh array, so the stored value does not share
                // storage with the caller's matrix.
                float[] dom = new float[16];
                value.M.CopyTo(dom, 0);
                transform.Value = dom;
            }
        }
        /// <summary>
        /// Gets/sets the translation
        /// </summary>
        public Vec3F Translation
        {
            get
            {
                // Calls GetVector with no null check, so the translate child must already exist,
                // for example after Construct has run. Rotation, ScalePivot, RotatePivot and
                // RotatePivotTranslation read their children the same way.
                return TranslationObject.GetVector();
            }
            set
            {
                // If the Translation flag has been removed from TransformationType, the assignment
                // is dropped without any error. Rotation is gated the same way, but the Scale and
                // pivot setters ignore these flags.
                if ((m_transformType & TransformationTypes.Translation) == 0)
                    return;

                var translate = TranslationObject;
                if (translate == null)
                {
                    translate = InternalObject.GetOrCreateChild(TranslateElement);
                }
                translate.SetVector(value);
            }
        }

        /// <summary>
        /// Gets/sets the rotation
        /// </summary>
        public Vec3F Rotation
        {
            get
            {
                return RotationObject.GetVector();
            }
            set
            {
                if ((m_transformType & TransformationTypes.Rotation) == 0)
                    return;

                var rotate = RotationObject;
                if (rotate == null)
                {
                    rotate = InternalObject.GetOrCreateChild(RotateElement);
                }
                rotate.SetVector(value);
            }
        }

        /// <summary>
        /// Gets/sets the scale
        /// </summary>
        public Vec3F Scale
        {
            get
            {
                // Scale is the one getter that tolerates a missing child. It returns (1,1,1), the
                // identity scale, instead of failing.
                Vec3F scale = new Vec3F(1, 1, 1);
                var scaleObj = ScaleObject;
                if (scaleObj != null)
                {
                    scale = scaleObj.GetVector();
                }
                return scale;
            }
            set
            {
                var scale = ScaleObject;
                if (scale == null)
                {
                    scale = InternalObject.GetOrCreateChild(ScaleElement);
                }
                scale.SetVector(value);
            }
        }

        /// <summary>
        /// Gets/sets the scale pivot
        /// </summary>
        public Vec3F ScalePivot
        {
            get
            {
                return ScalePivotObject.GetVector();
            }
            set
            {
                var scalePivot = ScalePivotObject;
                if (scalePivot == null)
                {
                    scalePivot = InternalObject.GetOrCreateChild(ScalePivotElement);
                }
                scalePivot.SetVector(value);
            }
        }

        /// <summary>
        /// Gets the scale pivot object.
        /// </summary>
        public DomObject ScalePivotObject { get { return InternalObject.GetChild(ScalePivotElement); } }

        /// <summary>
        /// Gets/sets the scale pivot translation
        /// </summary>
        public Vec3F ScalePivotTranslation
        {
            get
            {
                // This object stores no scale pivot translation. The getter always returns a zero
                // vector and the setter discards its value.
                return new Vec3F();
            }
            set
            {
            }
        }

        public DomObject ScalePivotTranslationObject
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets/sets the rotation pivot
        /// </summary>
        public Vec3F RotatePivot
        {
            get
            {
                return RotatePivotObject.GetVector();
            }
            set
            {
                var rotatePivot = RotatePivotObject;
                if (rotatePivot == null)
                {
                    rotatePivot = InternalObject.GetOrCreateChild(RotatePivotElement);
                }
                rotatePivot.SetVector(value);
            }
        }

        public DomObject RotatePivotObject { get { return InternalObject.GetChild(RotatePivotElement); } }

        /// <summary>
        /// Gets/sets the rotation pivot translation
        /// </summary>
        public Vec3F RotatePivotTranslation
        {
            get
            {
                return RotatePivotTranslationObject.GetVector();
            }
            set
            {
                var rotationPivotTranslate = RotatePivotTranslationObject;
                if (rotationPivotTranslate == null)
                {
                    rotationPivotTranslate = InternalObject.GetOrCreateChild(RotatePivotTranslateElement);
                }
                rotationPivotTranslate.SetVector(value);
            }
        }

        public DomObject RotatePivotTranslationObject
        {
            get
            {
                return InternalObject.GetChild(RotatePivotTranslateElement);
            }
        }

        /// <summary>
        /// This flag set is checked only by the Translation and Rotation setters. Its default
        /// includes every transformation type.
        /// </summary>
        public TransformationTypes TransformationType
        {
            get { return m_transformType; }
            set { m_transformType = value; }
        }
        #endregion

        #region Bounding Volume Interface

        public Box CalculateBoundingBox()
        {
            // Starts from an empty Box and extends it with each boundable child's box. The union
            // is then mapped through this object's Transform, so the result is in this object's
            // parent space. With no boundable children, only the empty box is transformed.
            Box bbox = new Box();

            var boundables = BoundableChildren;
            foreach ( IBoundable boundable in boundables )
            {
                // A null BoundingBox means the child has no cached box. The child's box is then
                // computed and stored on it, which writes to the child's node as a side effect,
                // and is reused on later calls.
                if (boundable.BoundingBox == null)
                {
                    boundable.BoundingBox = boundable.CalculateBoundingBox();
                }
                bbox.Extend(boundable.BoundingBox);
            }

            bbox.Transform(Transform);

            return bbox;
        }


        public Box BoundingBox
        {
            get
            {
                // Returns null rather than an empty box when no boundingBox child exists.
                // CalculateBoundingBox relies on that null to decide when to recompute.
                DomObject boundingBox = InternalObject.GetChild(BoundingBoxElement);
                if (boundingBox != null)
                {
                    return boundingBox.GetBox();
                }
                return null;
            }
            set
            {
                // Assigning a box creates the boundingBox child on first use.
                var boundingBox = InternalObject.GetOrCreateChild(BoundingBoxElement);
                boundingBox.SetBox(value);
            }
        }

        public void BindBoundingBox(IList<DomObject> constraints)
        {
            // Both Bind and Unbind go through GetOrCreateChild, so unbinding an object that never
            // had a box creates the child before removing it from the list. Remove matches on the
            // same child instance that Bind added.
            constraints.Add(InternalObject.GetOrCreateChild(BoundingBoxElement));
        }

        public void UnbindBoundingBox(IList<DomObject> constraints)
        {
            constraints.Remove(InternalObject.GetOrCreateChild(BoundingBoxElement));
        }

        #endregion

        #region ITargetInputDataSet Interface
        public void BindInputDataSet(IList<DomObject> constraint)
        {
            // Assigning Transform runs its setter, which creates the transform child. That makes
            // the following Add receive a real object instead of null.
            if(TransformObject == null)
                Transform = new Matrix4F();
            constraint.Add(TransformObject);
            var boundables = BoundableChildren;
            // Every boundable child adds its own boundingBox object, so the list covers this
            // transform plus all child boxes.
            foreach(var boundable in boundables)
            {
                boundable.BindBoundingBox(constraint);
            }
        }
        #endregion
        #region IHierarchical
        public override IEnumerable<DomObject> GetChildren()
        {
            // Object references come first, then constraint children. Transform and bounding-box
            // elements are not reported as hierarchy children.
            List<DomObject> children = new List<DomObject>();
            children.AddRange(GetObjectRefs());
            children.AddRange(InternalObject.GetChildren(ConstraintsElement));
            return children;
        }
        #endregion

        #region IListable
        public string LockAttributeName
        {
            get
            {
                return LockedAttribute.Name;
            }
        }

        /// <summary>
        /// Looks the attribute up by name on the node's actual type rather than returning the
        /// static field. A derived schema type therefore resolves its own attribute definition.
        /// </summary>
        DomMetaAttribute ILockable.LockedAttribute { get { return InternalObject.Type.GetAttribute(LockAttributeName); } }

        public void GetInfo(ItemInfo info)
        {
            // Only locked objects set a state image; an unlocked object leaves info as it was.
            // IndexOfKey gives -1 when the lock image key is not in the list.
            if (IsLocked)
                info.StateImageIndex = info.ImageList.Images.IndexOfKey("Pridaren.Editors.Host.Resources.Lock");
        }
        #endregion

        #region ISlotHandler
        /// <summary>
        /// Offers one slot per child element of an object-reference type that still has room. For
        /// example, an element with MaxOccurs 1 that already holds a reference yields no slot,
        /// while an empty one yields a slot.
        /// </summary>
        public virtual IEnumerable<ObjectSlot> GetSlots()
        {
            var slots = new List<ObjectSlot>();
            var childTypes = InternalObject.Type.Children;
            foreach (var child in childTypes)
                if (ObjectRef.Type.IsAssignableFrom(child.Type) &&
                    InternalObject.GetChildren(child).Count < child.MaxOccurs)
                    slots.Add(new ObjectSlot(InternalObject, child));
            return slots;
        }

        public virtual bool CanAddSlot(ObjectSlot slot, DomObject domObject)
        {
            // The current child count is read from the real owner before the scratch test, and the
            // result is checked against MaxOccurs.
            var children = slot.Owner.GetChildren(slot.Child);


            // Instantiate a temporary owner just for CanReference testing
            var parent = new DomObject(slot.Owner.Type);
            // The throwaway reference is placed under a scratch parent of the owner's type, so
            // CanReference is judged in the slot's context without changing the real owner. The
            // scratch child is detached again afterwards.
            var childObject = new DomObject(slot.Child);
            parent.AddChild(slot.Child, childObject);
            var reference = childObject.CreateInterface<IDomObjectReference>();

            var ret = reference.CanReference(domObject);

            // Cleanup the parent
            parent.RemoveChild(childObject);

            // Both conditions must hold: the reference must accept domObject, and the slot must be
            // below its MaxOccurs limit.
            return ret && (children.Count < slot.Child.MaxOccurs);
        }
        public virtual void AddSlot(ObjectSlot slot, DomObject domObject)
        {
            AddSlot(slot.Owner, slot.Child, domObject);
        }

        public virtual bool CanReplace(IDomObjectReference reference, DomObject domObject)
        {
            // The slot's capacity is not checked here, because the old reference is removed before
            // the new one is added.
            return reference.CanReference(domObject);
        }

        public virtual void Replace(IDomObjectReference reference, DomObject domObject)
        {
            // The element and parent are captured before removal, because the reference is
            // detached from them next. The new reference then lands in the same slot under the
            // same owner.
            var child = reference.InternalObject.MetaElement;
            var owner = reference.InternalObject.Parent;

            // Removal goes through this object's node, while the replacement is added under the
            // captured owner.
            InternalObject.RemoveChild(reference.InternalObject);

            AddSlot(owner, child, domObject);
        }

        protected void AddSlot(DomObject parent, DomMetaElement slot, DomObject domObject)
        {
            // InternalReference is set before the child is attached, so the reference already
            // points at its target when AddChild places it in the tree.
            var child = new DomObject(slot);

            // Set the ref to maintain the ref cache
            var reference = child.CreateInterface<IDomObjectReference>();
            reference.InternalReference = domObject;

            parent.AddChild(slot, child);
        }

        #endregion

        #region Render Geometry Information

        private List<string> m_renderableAssetNames = new List<string>();

        // all transformation types
        private TransformationTypes m_transformType =
            TransformationTypes.Translation | 
            TransformationTypes.Scale | 
            TransformationTypes.Rotation | 
            TransformationTypes.ScalePivot | 
            TransformationTypes.ScalePivotTranslation | 
            TransformationTypes.RotatePivot | 
            TransformationTypes.RotatePivotTranslation;

        /// <summary>
        /// A static cache shared by every instance, mapping each complex type to its renderable
        /// reference elements. Only PopulateRenderableAssetInfo writes to it.
        /// </summary>
        private static Dictionary<DomComplexType, List<DomMetaElement>> s_objectRefInfo = new Dictionary<DomComplexType, List<DomMetaElement>>();   

        /// <summary>
        /// Inspects annotations to determine renderable objectrefs
        /// </summary>
        /// <param name="type">The type whose annotations are inspected</param>
        public static void PopulateRenderableAssetInfo(DomComplexType type)
        {
            List<DomMetaElement> elementList;

            // A type already in the table is skipped, so its annotations are scanned only once.
            // The list is stored before the scan begins.
            if (!s_objectRefInfo.TryGetValue(type, out elementList))
            {
                elementList = new List<DomMetaElement>();
                s_objectRefInfo[type] = elementList;

                foreach (XmlNode annotation in type.Annotation)
                {
                    // Only annotations named "pridaren.games.editors.element" are considered.
                    if (annotation.Name == "pridaren.games.editors.element")
                    {
                        var renderTag = annotation.Attributes["render"];
                        // An element counts as renderable unless its annotation has render exactly
                        // "false". A missing render attribute, or a value such as "False", still
                        // includes it because the comparison is exact.
                        if (renderTag == null || renderTag.Value != "false")
                        {
                            var annotationName = annotation.Attributes["name"];
                            if (annotationName != null)
                            {                                 
                                // The annotation's name must match a child element of the type.
                                // Names that match nothing, and annotations without a name, are
                                // skipped.
                                var element = type.GetChild(annotationName.Value);
                                if (element != null)
                                {
                                    elementList.Add(element);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Internals 
        private IEnumerable<IBoundable> BoundableChildren
        {
            get
            {
                List<IBoundable> boundables = new List<IBoundable>();

                // The first source is object references. Only renderable ones are searched, and
                // each is searched in depth through FindBoundables.
                List<DomObject> objRefs = GetObjectRefs();
                foreach (DomObject obj in objRefs)
                {
                    if( IsObjectRefRenderable(obj) )
                        FindBoundables(obj, boundables);
                }

                IHierarchical current = this;
                // The second source is the children reported by every other IHierarchical wrapper
                // registered for this same node.
                var hierarchicals = DomInterfaceRegistry.CreateInterfaces<IHierarchical>(InternalObject);
                foreach (var foundInterface in hierarchicals)
                {                    
                    // skip the object we were called with to prevent a loop
                    if (foundInterface != current)
                    {
                        var children = foundInterface.GetChildren();
                        foreach (DomObject child in children)
                        {
                            // Here a child is kept only if it is itself boundable. Unlike
                            // FindBoundables, there is no descent into non-boundable children.
                            IBoundable boundable = child.CreateInterface<IBoundable>();
                            if (boundable != null)
                            {
                                boundables.Add(boundable);
                            }
                        }
                    }
                }

                return boundables;
            }
        }

        /// <summary>
        /// Finds the object refs on this object as declared in the schema
        /// </summary>
        /// <returns>The child DOM objects that are object references</returns>
        protected virtual List<DomObject> GetObjectRefs()
        {
            List<DomObject> objects = new List<DomObject>();

            // Scans the schema's child elements rather than the node's children. Only elements of
            // an object-reference type are collected, and only the children that yield an
            // IDomObjectReference.
            DomMetaElement[] metaElements = InternalObject.Type.Children;

            foreach (DomMetaElement meta in metaElements)
            {
                if (ObjectRef.Type.IsAssignableFrom(meta.Type))
                {
                    IList<DomObject> children = InternalObject.GetChildren(meta);
                    foreach (DomObject child in children)
                    {
                        IDomObjectReference objectRef = child.CreateInterface<IDomObjectReference>();
                        if (objectRef != null)
                        {
                            objects.Add(child);
                        }
                    }
                }
            }

            return objects;
        }

        /// <summary>
        /// Collects the object if it is boundable, otherwise searches its hierarchical children for boundables.
        /// </summary>
        /// <param name="obj">The DOM object to look at.</param>
        /// <param name="boundables">The list receiving the boundables found.</param>
        private void FindBoundables(DomObject obj, IList<IBoundable> boundables)
        {
            // Descent stops at the first boundable on each branch. The children of a boundable
            // object are not visited, since that object's own box is expected to cover them.
            if (obj.CanCreateInterface<IBoundable>())
            {
                boundables.Add(obj.CreateInterface<IBoundable>());
            }
            else
            {
                IHierarchical objHierarchical = obj.CreateInterface<IHierarchical>();
                if (objHierarchical != null)
                {
                    IEnumerable<DomObject> objChildren = objHierarchical.GetChildren();
                    foreach (DomObject child in objChildren)
                    {
                        FindBoundables(child, boundables);
                    }
                }
            }
        }
        #endregion
    }
}
