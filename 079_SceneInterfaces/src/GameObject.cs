/*
 * Wraps a scene DomObject of gameObjectType as an editor game object. Typed properties read and
 * write its name, visibility, lock flag and transform children, and the slot methods add, test and
 * replace object-reference children. A bounding box is built by merging the boxes of child
 * boundables with extents parsed from the type's size, rotation and translation annotations, then
 * applying the object's own matrix. A static per-type table, filled by
 * PopulateRenderableAssetInfo, decides which reference elements count as renderable. A static
 * reentry guard shared by all instances protects the fallback step of CalculateBoundingBox.
 */
namespace SceneInterfaces
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Xml;
    using Pridaren.Dom;
    using Pridaren.Dom.Editors;
    using ObjectSlot = Pridaren.Dom.Editors.ObjectSlot;
    using Annotations = Pridaren.Games.Editors.DisplayProxies.Annotations;
    using Pridaren.Dom.Internal;
    using Pridaren.Dom.Rendering;
    using Pridaren.Editors.Commands;
    using Pridaren.Editors.Models;
    using Pridaren.Editors.Services;
    using Pridaren.Games.Editors;
    using Pridaren.Games.Viewers;
    using Pridaren.Graphics;
    using Pridaren.VectorMath;
    
    [SuppressMessage( "Microsoft.Maintainability", "CA1506: Avoid excessive class coupling" )]
    public class GameObject : DomObjectInterface, IGameObject, IRenderableNode, IListable, ILockable, IHierarchical
    {
        /// <summary>
        /// Static schema handles, each named by the attribute on it within gameObjectType. Every
        /// accessor below reads or writes the wrapped DomObject through them, so they must be
        /// assigned before any instance is used; CanAttach, for one, dereferences Type directly.
        /// </summary>
        [DomComplexType( "gameObjectType", "gap" )]
        public static DomComplexType Type;
        [DomMetaAttribute( "name", "gameObjectType", "gap" )]
        public static DomMetaAttribute NameAttribute;
        [DomMetaAttribute( "visible", "gameObjectType", "gap" )]
        public static DomMetaAttribute VisibilityAttribute;
        [DomMetaAttribute( "locked", "gameObjectType", "gap" )]
        public static DomMetaAttribute _LockedAttribute;
        [DomMetaElement( "transform", "gameObjectType", "gap" )]
        public static DomMetaElement TransformElement;
        [DomMetaElement( "translate", "gameObjectType", "gap" )]
        public static DomMetaElement TranslateElement;
        [DomMetaElement( "rotate", "gameObjectType", "gap" )]
        public static DomMetaElement RotateElement;
        [DomMetaElement( "scale", "gameObjectType", "gap" )]
        public static DomMetaElement ScaleElement;
        [DomMetaElement( "rotatePivot", "gameObjectType", "gap" )]
        public static DomMetaElement RotatePivotElement;
        [DomMetaElement( "rotatePivotTranslate", "gameObjectType", "gap" )]
        public static DomMetaElement RotatePivotTranslateElement;
        [DomMetaElement( "scalePivot", "gameObjectType", "gap" )]
        public static DomMetaElement ScalePivotElement;
        [DomMetaElement( "boundingBox", "gameObjectType", "gap" )]
        public static DomMetaElement BoundingBoxElement;
        [DomMetaElement( "constraints", "gameObjectType", "gap" )]
        public static DomMetaElement ConstraintsElement;
        protected override bool CanAttach( DomObject domObject )
        {
            // Accepts a DomObject whose type is gameObjectType or any type derived from it, so
            // objects of derived schema types can also be wrapped.
            return Type.IsAssignableFrom( domObject.Type );
        }
        public string Name
        {
            get
            {
                return InternalObject.GetAttribute( NameAttribute ) as string;
            }
            set
            {
                // Null or empty names are rejected with a localised InvalidCommandException, and
                // the attribute keeps its previous value; any other string, whitespace included,
                // is stored as given.
                if ( string.IsNullOrEmpty( value ) )
                {
                    throw new InvalidCommandException( ApplicationLocalisation.Instance.GetPhrase( "Invalid Object name" ) );
                }
                else
                {
                    InternalObject.SetAttribute( NameAttribute, value );
                }
            }
        }
        /// <summary>
        /// Each Bind method appends one transform-related child to the caller's list, but only if
        /// that child already exists; none of them creates it, so on an object with no transform
        /// child BindTransform leaves the list as it was.
        /// </summary>
        [SuppressMessage( "Microsoft.Design", "CA1006: Do not nest generic types in member signatures" )]
        public void BindTransform( IList<DomObject> constraint )
        {
            if ( TransformObject != null )
            {
                constraint.Add( TransformObject );
            }
        }
        public void BindTranslation( IList<DomObject> constraint )
        {
            if ( TranslationObject != null )
            {
                constraint.Add( TranslationObject );
            }
        }
        public void BindRotation( IList<DomObject> constraint )
        {
            if ( RotationObject != null )
            {
                constraint.Add( RotationObject );
            }
        }
        public void BindScale( IList<DomObject> constraint )
        {
            if ( ScaleObject != null )
            {
                constraint.Add( ScaleObject );
            }
        }
        public void BindRotatePivot( IList<DomObject> constraint )
        {
            if ( RotatePivotObject != null )
            {
                constraint.Add( RotatePivotObject );
            }
        }
        public void BindRotatePivotTranslation( IList<DomObject> constraint )
        {
            if ( RotatePivotTranslationObject != null )
            {
                constraint.Add( RotatePivotTranslationObject );
            }
        }
        public void BindScalePivot( IList<DomObject> constraint )
        {
            if ( ScalePivotObject != null )
            {
                constraint.Add( ScalePivotObject );
            }
        }
        public void BindScalePivotTranslation( IList<DomObject> constraint )
        {
        }
        /// <summary>
        /// Creates the translate, rotate, scale, scale pivot, rotate pivot and rotate pivot
        /// translate children so that their getters and Bind methods find them. The transform
        /// matrix and bounding box children are not created here; they appear only through their
        /// setters or binding methods.
        /// </summary>
        public virtual void Construct()
        {
            InternalObject.GetOrCreateChild( TranslateElement );
            InternalObject.GetOrCreateChild( RotateElement );
            InternalObject.GetOrCreateChild( ScaleElement );
            InternalObject.GetOrCreateChild( ScalePivotElement );
            InternalObject.GetOrCreateChild( RotatePivotElement );
            InternalObject.GetOrCreateChild( RotatePivotTranslateElement );
        }
        [SuppressMessage( "Microsoft.Design", "CA1006: Do not nest generic types in member signatures" )]
        public IEnumerable<IDomObjectReference> ObjectRefs
        {
            get
            {
                // Builds a fresh list on every read, wrapping each reference DomObject from
                // GetObjectRefs in its IDomObjectReference interface, so changing the returned
                // list does not change the DOM.
                var refs = new List<IDomObjectReference>();

                var objectRefs = GetObjectRefs();
                foreach (var objectRef in objectRefs)
                {
                    refs.Add( objectRef.CreateInterface<IDomObjectReference>() );
                }

                return refs;
            }
        }
        [SuppressMessage( "Microsoft.Design", "CA1006: Do not nest generic types in member signatures" )]
        public IList<IConstraint> Constraints
        {
            get
            {
                return GetChildren<IConstraint>(ConstraintsElement);
            }
        }
        public bool IsObjectRefRenderable( IDomObjectReference objectRef )
        {
            // Delegates to the static overload, which decides by the reference's parent type and
            // meta element, not by the object it points to.
            return IsObjectRefRenderable( objectRef.InternalObject );
        }
        public Matrix4F Transform
        {
            get
            {
                // With no transform child the getter returns a default-constructed Matrix4F;
                // otherwise the stored value must be a float array, and its 16 entries are copied
                // into the matrix in order.
                Matrix4F result = new Matrix4F();
                DomObject transformObject = TransformObject;
                if ( transformObject != null )
                {
                    float[] transformValue = transformObject.Value as float[];
                    transformValue.CopyTo( result.M, 0 );
                }
                return result;
            }
            set
            {
                DomObject transformObject = TransformObject;
                // The transform child is created and attached on first assignment; every
                // assignment then stores a fresh 16-float copy of the matrix, so the stored array
                // is never value.M itself.
                if ( transformObject == null )
                {
                    transformObject = InternalObject.CreateChild( TransformElement );
                    InternalObject.AddChild( TransformElement, transformObject );
                }
                float[] transformValue = new float[16];
                value.M.CopyTo( transformValue, 0 );
                transformObject.Value = transformValue;
            }
        }
        public Vec3F Translation
        {
            get
            {
                return DomObjectUtil.GetVector( TranslationObject );
            }
            set
            {
                // The assignment is silently ignored unless TransformationType includes the
                // Translation flag. With the default All it goes through, but after
                // TransformationType is set to Rotation alone, setting Translation leaves the
                // stored vector unchanged. A missing child is created.
                if ( ( m_transformType & TransformationTypes.Translation ) == 0 )
                {
                    return;
                }
                DomObject translationObject = TranslationObject;
                if ( translationObject == null )
                {
                    translationObject = InternalObject.GetOrCreateChild( TranslateElement );
                }
                DomObjectUtil.SetVector( translationObject, value );
            }
        }
        public Vec3F Rotation
        {
            get
            {
                return DomObjectUtil.GetVector( RotationObject );
            }
            set
            {
                // Gated the same way as Translation, using the Rotation flag.
                if ( ( m_transformType & TransformationTypes.Rotation ) == 0 )
                {
                    return;
                }
                DomObject rotationObject = RotationObject;
                if ( rotationObject == null )
                {
                    rotationObject = InternalObject.GetOrCreateChild( RotateElement );
                }
                DomObjectUtil.SetVector( rotationObject, value );
            }
        }
        public Vec3F Scale
        {
            get
            {
				Vec3F scale=new Vec3F(1.0f, 1.0f, 1.0f);	// default value
                // Unlike the translation and rotation getters, this one never passes a missing
                // child to DomObjectUtil.GetVector.
                DomObject scaleObject = ScaleObject;
                if (scaleObject != null)
                {
                    scale = DomObjectUtil.GetVector(scaleObject);
                }
                return scale;
            }
            set
            {
                // The scale setter, like the pivot setters below, is not gated by
                // TransformationType.
                DomObject scaleObject = ScaleObject;
                if ( scaleObject == null )
                {
                    scaleObject = InternalObject.GetOrCreateChild( ScaleElement );
                }
                DomObjectUtil.SetVector( scaleObject, value );
            }
        }
        public Vec3F ScalePivot
        {
            get
            {
                return DomObjectUtil.GetVector( ScalePivotObject );
            }
            set
            {
                DomObject scalePivotObject = ScalePivotObject;
                if ( scalePivotObject == null )
                {
                    scalePivotObject = InternalObject.GetOrCreateChild( ScalePivotElement );
                }
                DomObjectUtil.SetVector( scalePivotObject, value );
            }
        }
        public DomObject ScalePivotObject
        {
            get
            {
                // Pivot getters look the child up on every call and return null when it is absent;
                // the matching setters create it on demand.
                return InternalObject.GetChild( ScalePivotElement );
            }
        }
        public Vec3F ScalePivotTranslation
        {
            get
            {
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
        public Vec3F RotatePivot
        {
            get
            {
                return DomObjectUtil.GetVector( RotatePivotObject );
            }
            set
            {
                DomObject rotatePivotObject = RotatePivotObject;
                if ( rotatePivotObject == null )
                {
                    rotatePivotObject = InternalObject.GetOrCreateChild( RotatePivotElement );
                }
                DomObjectUtil.SetVector( rotatePivotObject, value );
            }
        }
        public DomObject RotatePivotObject
        {
            get
            {
                return InternalObject.GetChild( RotatePivotElement );
            }
        }
        public Vec3F RotatePivotTranslation
        {
            get
            {
                return DomObjectUtil.GetVector( RotatePivotTranslationObject );
            }
            set
            {
                DomObject rotatePivotTranslationObject = RotatePivotTranslationObject;
                if ( rotatePivotTranslationObject == null )
                {
                    rotatePivotTranslationObject = InternalObject.GetOrCreateChild( RotatePivotTranslateElement );
                }
                DomObjectUtil.SetVector( rotatePivotTranslationObject, value );
            }
        }
        public DomObject RotatePivotTranslationObject
        {
            get
            {
                return InternalObject.GetChild( RotatePivotTranslateElement );
            }
        }
        /// <summary>
        /// The flags live in a field of this wrapper, not in the DomObject, so each new wrapper
        /// starts at All.
        /// </summary>
        public TransformationTypes TransformationType
        {
            get
            {
                return m_transformType;
            }
            set
            {
                m_transformType = value;
            }
        }
        public bool Visible
        {
            get
            {
                // The visible attribute is unboxed without a check, so it must hold a bool
                // whenever it is read.
                return ( bool )InternalObject.GetAttribute( VisibilityAttribute );
            }
            set
            {
                InternalObject.SetAttribute( VisibilityAttribute, value );
            }
        }
        /// <summary>
        /// Works in the object's local space and then maps the result through Transform. Child
        /// boxes are merged first, then at most one annotation-based extent. Only if the result is
        /// still empty are the other IBoundable interfaces on the same DomObject asked.
        /// </summary>
        public virtual Box CalculateBoundingBox()
        {
            Box bbox = new Box();
            // m_reentryGuard is static, so this check is shared by every GameObject; a call that
            // cannot enter gets an empty box at once.
            if ( !m_reentryGuard.CanEnter )
            {
                return bbox;
            }

            foreach ( IBoundable boundable in BoundableChildren )
            {
                // A child with no stored box has one calculated and written back through its
                // BoundingBox setter, so later calls use the stored box.
                if ( boundable.BoundingBox == null )
                {
                    boundable.BoundingBox = boundable.CalculateBoundingBox();
                }
                bbox.Extend( boundable.BoundingBox );
            }

            // The annotation extents are tried in a fixed order, and the first that succeeds ends
            // the chain: width and height, then radius and height, then radius alone, then width
            // alone. A type with a radius but no height fails the second step and is handled by
            // the third.
            bool extended = ExtendByWidthAndHeight( bbox );
            if ( !extended )
            {
                extended = ExtendByHeightAndRadius( bbox );
            }
            if ( !extended )
            {
                extended = ExtendByRadius( bbox );
            }
            if ( !extended )
            {
                extended = ExtendByWidth( bbox );
            }
            // Child boxes and annotation extents are merged in local space, so this one call
            // applies the object's matrix to all of them.
            bbox.Transform( Transform );

            // An empty box here means neither children nor annotations contributed. Each other
            // IBoundable interface on this DomObject is then tried, skipping any whose type is
            // this object's type or a base of it. The first non-empty box is kept; if all are
            // empty, the last one computed is returned.
            if ( bbox.IsEmpty )
            {
                // While the guard is held, any nested GameObject.CalculateBoundingBox reached from
                // these interfaces stops at the entry check above instead of running this fallback
                // again.
                using ( m_reentryGuard.EnterAndExit() )
                {
                    foreach ( IBoundable boundable in InternalObject.CreateInterfaces<IBoundable>() )
                    {
                        if ( boundable.GetType().IsAssignableFrom( GetType() ) )
                        {
                            continue;
                        }
                        bbox = boundable.CalculateBoundingBox();
                        if ( !bbox.IsEmpty )
                        {
                            break;
                        }
                    }
                }
            }

            return bbox;
        }
        public Box BoundingBox
        {
            get
            {
                // Returns null, not an empty box, when there is no bounding box child;
                // CalculateBoundingBox relies on that null to decide whether a child's box must be
                // computed.
                DomObject bboxObject = InternalObject.GetChild( BoundingBoxElement );
                if ( bboxObject != null )
                {
                    return DomObjectUtil.GetBox( bboxObject );
                }
                else
                {
                    return null;
                }
            }
            set
            {
                DomObject bboxObject = InternalObject.GetOrCreateChild( BoundingBoxElement );
                DomObjectUtil.SetBox( bboxObject, value );
            }
        }
        public void BindBoundingBox( IList<DomObject> constraints )
        {
            // The bounding box child is created if missing, so the list always receives an object.
            constraints.Add( InternalObject.GetOrCreateChild( BoundingBoxElement ) );
        }
        public void UnbindBoundingBox( IList<DomObject> constraints )
        {
            // Looks the child up the same way BindBoundingBox does, so the object removed is the
            // one that was added; on a list that never held it, nothing is removed, though the
            // child is still created.
            constraints.Remove( InternalObject.GetOrCreateChild( BoundingBoxElement ) );
        }
        public void BindInputDataSet( IList<DomObject> constraint )
        {
            // A missing transform child is first created with a default matrix, so the list always
            // receives the transform, followed by the bounding box child of each boundable found
            // through BoundableChildren.
            if ( TransformObject == null )
            {
                Transform = new Matrix4F();
            }
            constraint.Add( TransformObject );
            foreach ( IBoundable boundable in BoundableChildren )
            {
                boundable.BindBoundingBox( constraint );
            }
        }
        [SuppressMessage( "Microsoft.Design", "CA1006: Do not nest generic types in member signatures" )]
		public override IEnumerable<DomObject> GetChildren()
        {
            // Object references come first, then the children of the constraints element.
            var children = new List<DomObject>();
            children.AddRange(GetObjectRefs());
            children.AddRange(InternalObject.GetChildren(ConstraintsElement));
            return children;
        }
        public bool IsLocked
        {
            get
            {
                // Like Visible, the locked attribute must hold a bool; it is unboxed without a
                // check.
                return (bool)InternalObject.GetAttribute( _LockedAttribute );
            }
            set
            {
                InternalObject.SetAttribute( _LockedAttribute, value );
            }
        }
        public DomMetaAttribute LockedAttribute
        {
            get
            {
                return _LockedAttribute;
            }
        }
        public void GetInfo( ItemInfo info )
        {
            // Only locked objects change the item: StateImageIndex becomes the position of the
            // lock icon in the item's image list, or -1 if that key is absent. For unlocked
            // objects, info is left as it was.
            if ( IsLocked == true )
            {
                info.StateImageIndex = info.ImageList.Images.IndexOfKey( StandardIcon.Lock );
            }
        }
        /// <summary>A referenced object is rendered under this one when this one's type could hold it as a child.</summary>
        public bool IsRenderableChild(DomObject child)
        {
            return InternalObject.CanParent(child);
        }

        [SuppressMessage( "Microsoft.Design", "CA1006: Do not nest generic types in member signatures" )]
        public virtual IEnumerable<ObjectSlot> GetSlots()
        {
            // A slot is offered for each child element of this object's type whose element type
            // derives from ObjectRef's type and whose current count is below its MaxOccurs. With
            // MaxOccurs 1 and one reference already present, that element yields no slot.
            var slots = new List<ObjectSlot>();
            foreach ( var subSlot in InternalObject.Type.Children )
            {
                if ( ObjectRef.Type.IsAssignableFrom( subSlot.Type ) &&
                    InternalObject.GetChildren( subSlot ).Count < subSlot.MaxOccurs )
                {
                    slots.Add( new ObjectSlot( InternalObject, subSlot ) );
                }
            }
            return slots;
        }
        public virtual bool CanAddSlot( ObjectSlot slot, DomObject domObject )
        {
            // The count comes from the real owner, but the reference check runs on a throwaway
            // DomObject of the owner's type. The candidate component sits in that copy, as it
            // would in a real slot, and the real owner is never modified.
            var slots = slot.Owner.GetChildren( slot.Child );
            var dummy = new DomObject( slot.Owner.Type );
            var slotComponent = new DomObject( slot.Child );

            dummy.AddChild( slot.Child, slotComponent );
            var reference = slotComponent.CreateInterface<IDomObjectReference>();
            var result = reference.CanReference( domObject );
            dummy.RemoveChild( slotComponent );

            // Both conditions must hold: the reference accepts domObject, and the slot still has
            // room below MaxOccurs.
            return result && slots.Count < slot.Child.MaxOccurs;
        }
        public virtual void AddSlot( ObjectSlot slot, DomObject domObject )
        {
            AddSlot( slot.Owner, slot.Child, domObject );
        }
        public virtual bool CanReplace( IDomObjectReference reference, DomObject domObject )
        {
            return reference.CanReference( domObject );
        }
        public virtual void Replace( IDomObjectReference reference, DomObject domObject )
        {
            // The meta element and parent are read before removal, so the new reference goes back
            // into the same slot under the same parent. RemoveChild is called on this object, not
            // on that parent.
            var slot = reference.InternalObject.MetaElement;
            var parent = reference.InternalObject.Parent;
            InternalObject.RemoveChild( reference.InternalObject );
            AddSlot( parent, slot, domObject );
        }
        protected void AddSlot( DomObject parent, DomMetaElement slot, DomObject domObject )
        {
            // The new component is pointed at domObject through its reference interface before it
            // is attached to the parent.
            var component = new DomObject( slot );
            var reference = component.CreateInterface<IDomObjectReference>();
            reference.InternalReference = domObject;
            parent.AddChild( slot, component );
        }
        protected virtual List<DomObject> GetObjectRefs()
        {
			var objectRefs = new List<DomObject>();
            // Scans each child element of this object's type whose element type derives from
            // ObjectRef's type; a child is kept only if it yields an IDomObjectReference
            // interface. The method is virtual, and ObjectRefs, GetChildren and BoundableChildren
            // all build on its result.
            foreach ( var refElement in InternalObject.Type.Children )
            {
                if ( ObjectRef.Type.IsAssignableFrom( refElement.Type ) )
                {
                    var refObjects = InternalObject.GetChildren( refElement );
                    foreach ( var refObject in refObjects )
                    {
                        var reference = refObject.CreateInterface<IDomObjectReference>();
                        if ( reference != null )
                        {
							objectRefs.Add( refObject );
                        }
                    }
                }
            }
			return objectRefs;
		}
        public static bool IsObjectRefRenderable( DomObject objectRef )
        {
            List<DomMetaElement> objectRefInfo;
            // The lookup is keyed by the parent's type, so a reference under a type that
            // PopulateRenderableAssetInfo has never seen counts as not renderable. objectRef must
            // have a parent.
            if ( s_objectRefInfo.TryGetValue( objectRef.Parent.Type, out objectRefInfo ) )
            {
                return objectRefInfo.Contains( objectRef.MetaElement );
            }
            else
            {
                return false;
            }
        }
        private DomObject TransformObject
        {
            get
            {
                return InternalObject.GetChild( TransformElement );
            }
        }
        private DomObject TranslationObject
        {
            get
            {
                return InternalObject.GetChild( TranslateElement );
            }
        }
        private DomObject RotationObject
        {
            get
            {
                return InternalObject.GetChild( RotateElement );
            }
        }
        private DomObject ScaleObject
        {
            get
            {
                return InternalObject.GetChild( ScaleElement );
            }
        }
        private IEnumerable<IBoundable> BoundableChildren
        {
            get
            {
                // Two sources feed the list: renderable object references, searched depth-first
                // through FindBoundables, and the direct children of every other IHierarchical
                // interface on this DomObject that offer IBoundable.
                var boundables = new List<IBoundable>();

                var objectRefs = GetObjectRefs();
                foreach (var objectRef in objectRefs)
                {
                    if (IsObjectRefRenderable(objectRef))
                    {
                        FindBoundables(objectRef, boundables);
                    }
                }

                IHierarchical thiz = this;
                var hierarchicals = DomInterfaceRegistry.CreateInterfaces<IHierarchical>(InternalObject);
                foreach (var hierarchical in hierarchicals)
                {
                    // This object's own IHierarchical is skipped by reference, because its
                    // GetChildren returns the object references already handled above.
                    if (hierarchical == thiz)
                    {
                        continue;
                    }
                    var children = hierarchical.GetChildren();
                    foreach (var child in children)
                    {
                        var boundable = child.CreateInterface<IBoundable>();
                        if (boundable != null)
                        {
                            boundables.Add(boundable);
                        }
                    }
                }

                return boundables;
            }
        }
        private void FindBoundables( DomObject obj, IList<IBoundable> boundables )
        {
            // The search stops at the first boundable object on each branch. A reference to a
            // non-boundable group holding two boundable meshes adds both meshes, and their own
            // children are not visited. An object that is neither boundable nor hierarchical adds
            // nothing.
            if ( obj.CanCreateInterface<IBoundable>() )
            {
                boundables.Add( obj.CreateInterface<IBoundable>() );
                return;
            }

            var hierarchical = obj.CreateInterface<IHierarchical>();
            if ( hierarchical != null )
            {
                var children = hierarchical.GetChildren();
                foreach ( var child in children )
                {
                    FindBoundables( child, boundables );
                }
            }
        }
        private bool ExtendByWidthAndHeight( Box bbox )
        {
            float width = 0.0f;
            float height = 0.0f;

            // Needs both a width and a height annotation that parse as floats; if either is
            // missing or fails to parse, it returns false and leaves bbox untouched.
            string value = Annotations.GetWidth( InternalObject.Type );
            if ( value == null )
            {
                return false;
            }
            else
            {
                if ( !float.TryParse( value, out width ) )
                {
                    return false;
                }
            }

            string heightAnnotation = Annotations.GetHeight( InternalObject.Type );
            if ( heightAnnotation == null )
            {
                return false;
            }
            else
            {
                if ( !float.TryParse( heightAnnotation, out height ) )
                {
                    return false;
                }
            }

            // The extent is a cube whose half-size is half the diagonal of a square on the larger
            // side. Width 2 and height 4 give side 4, diagonal sqrt(32) ≈ 5.657 and a half-extent
            // of ≈ 2.828 on every axis.
            float side = Math.Max( width, height );
            float diag = ( float )Math.Sqrt( 2.0f * side * side );
            float half = diag * 0.5f;
            Vec3F hi = new Vec3F( half, half, half );
            Vec3F lo = Vec3F.Neg( hi );
            Box extents = new Box( lo, hi );
            // The extent is rotated, then translated, by the type's annotations. Each step applies
            // only if its annotation is present and parses, and the same two calls follow every
            // extent below.
            ApplyAnnotationRotation( extents );
            ApplyAnnotationTranslation( extents );
            bbox.Extend( extents );
            return true;
        }
        private bool ExtendByHeightAndRadius( Box bbox )
        {
            float width = 0.0f;
            float height = 0.0f;

            // The radius annotation is parsed into width, and both it and height must parse. A
            // radius of 1 and height 4 give x and z in [-1, 1] and y in [-2, 2]: height runs along
            // y and is halved, while the radius is used whole.
            string radiusAnnotation = Annotations.GetRadius( InternalObject.Type );
            if ( radiusAnnotation == null )
            {
                return false;
            }
            else
            {
                if ( !float.TryParse( radiusAnnotation, out width ) )
                {
                    return false;
                }
            }

            string heightAnnotation = Annotations.GetHeight( InternalObject.Type );
            if ( heightAnnotation == null )
            {
                return false;
            }
            else
            {
                if ( !float.TryParse( heightAnnotation, out height ) )
                {
                    return false;
                }
            }

            float latHalf = height * 0.5f;
            Box extents = new Box( new Vec3F( -width, -latHalf, -width ), new Vec3F( width, latHalf, width ) );
            ApplyAnnotationRotation( extents );
            ApplyAnnotationTranslation( extents );
            bbox.Extend( extents );
            return true;
        }
        private bool ExtendByRadius( Box bbox )
        {
            float value = 0.0f;
            string valueStr = Annotations.GetRadius( InternalObject.Type );
            if ( valueStr == null )
            {
                return false;
            }
            else
            {
                if ( !float.TryParse( valueStr, out value ) )
                {
                    return false;
                }
            }

            // The radius is used whole on every axis: 3 gives a cube from -3 to 3.
            Box extents = new Box( new Vec3F( -value, -value, -value ), new Vec3F( value, value, value ) );
            ApplyAnnotationRotation( extents );
            ApplyAnnotationTranslation( extents );
            bbox.Extend( extents );
            return true;
        }
        private bool ExtendByWidth( Box bbox )
        {
            float value = 0.0f;
            string valueStr = Annotations.GetWidth( InternalObject.Type );
            if ( valueStr == null )
            {
                return false;
            }
            else
            {
                if ( !float.TryParse( valueStr, out value ) )
                {
                    return false;
                }
            }

            // The width is halved: 2 gives a cube from -1 to 1 on every axis.
            float half = value * 0.5f;
            Box extents = new Box(new Vec3F(-half, -half, -half), new Vec3F(half, half, half));
            ApplyAnnotationRotation( extents );
            ApplyAnnotationTranslation( extents );
            bbox.Extend( extents );
            return true;
        }
        private bool ApplyAnnotationRotation( Box bbox )
        {
            Vec3F rot = new Vec3F( 0.0f, 0.0f, 0.0f );
            // Expects three comma-separated values in degrees and converts them to radians before
            // building the matrix, so "90,0,0" gives X ≈ 1.5708. If the annotation is missing or a
            // component fails to parse, it returns false and the box is unchanged; the callers
            // ignore the return value.
            string rotationAnnotation = Annotations.GetRotation( InternalObject.Type );
            if ( rotationAnnotation == null )
            {
                return false;
            }

            const float DEG2RAD = ( float )( Math.PI / 180.0f );

            string[] components = rotationAnnotation.Split( ',' );

            if ( !float.TryParse( components[0], out rot.X ) )
            {
                return false;
            }
            if ( !float.TryParse( components[1], out rot.Y ) )
            {
                return false;
            }
            if ( !float.TryParse( components[2], out rot.Z ) )
            {
                return false;
            }

            rot.X = rot.X * DEG2RAD;
            rot.Y = rot.Y * DEG2RAD;
            rot.Z = rot.Z * DEG2RAD;
            Matrix4F matRot = new Matrix4F();
            matRot.Rotation( rot );

            bbox.Transform( matRot );
            return true;
        }   // ApplyAnnotationRotation
        private bool ApplyAnnotationTranslation( Box bbox )
        {
            Vec3F trans = new Vec3F( 0.0f, 0.0f, 0.0f );
            // Uses the same three-component comma format as the rotation annotation, with no unit
            // conversion: "1,2,3" builds a matrix from the vector (1, 2, 3) and applies it to the
            // box.
            string transAnnotation = Annotations.GetTranslation( InternalObject.Type );
            if ( transAnnotation == null )
            {
                return false;
            }

            string[] components = transAnnotation.Split( ',' );

            if ( !float.TryParse( components[0], out trans.X ) )
            {
                return false;
            }
            if ( !float.TryParse( components[1], out trans.Y ) )
            {
                return false;
            }
            if ( !float.TryParse( components[2], out trans.Z ) )
            {
                return false;
            }

            Matrix4F matTrans = new Matrix4F( trans );

            bbox.Transform( matTrans );
            return true;
        }   // ApplyAnnotationTranslation
        /// <summary>
        /// Consulted only by the Translation and Rotation setters.
        /// </summary>
        TransformationTypes m_transformType = TransformationTypes.All;

        /// <summary>
        /// Maps a complex type to the reference elements that render under it. It is static, shared
        /// by every instance and filled only by PopulateRenderableAssetInfo.
        /// </summary>
        private static Dictionary<DomComplexType, List<DomMetaElement>> s_objectRefInfo = new Dictionary<DomComplexType, List<DomMetaElement>>();
        /// <summary>
        /// One guard serves all instances; it is taken only in the fallback step of
        /// CalculateBoundingBox.
        /// </summary>
        private static Pridaren.Utilities.ReentryGuard m_reentryGuard = new Pridaren.Utilities.ReentryGuard();

        /// <summary>
        /// The first call for a type builds and caches its list, and later calls return at once,
        /// even when the list came out empty. The type must also be a DomAnnotated. An annotation
        /// node contributes only when its name matches, it has a render attribute not equal to
        /// "false", and it names a child element the type has. render="true" with name="mesh" adds
        /// the mesh element; render="false", or no render attribute at all, adds nothing.
        /// </summary>
        public static void PopulateRenderableAssetInfo( DomComplexType type )
        {
            List<DomMetaElement> element;
            if ( !s_objectRefInfo.TryGetValue( type, out element ) )
            {
                element = new List<DomMetaElement>();
                s_objectRefInfo[type] = element;
                foreach ( XmlNode node in ( ( DomAnnotated )type ).Annotation )
                {
                    if ( node.Name == "pridaren.games.editors.element" )
                    {
                        var renderNode = node.Attributes["render"];
                        if ( renderNode != null && renderNode.Value != "false" )
                        {
                            var nameNode = node.Attributes["name"];
                            if ( nameNode != null )
                            {
                                var metaElement = type.GetChild( nameNode.Value );
                                if ( metaElement != null )
                                {
                                    element.Add( metaElement );
                                }
                            }
                        }
                    }
                }
            }
        }
	}
}
