using System;
using System.Collections.Generic;

using Sce.Atf;
using Sce.Atf.Applications;
using Pridaren.VectorMath;
using Pridaren.Graphics;

using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.Editors.Models;
using Pridaren.Editors.Services;
using Pridaren.Games;
using Pridaren.Games.Editors;
using Pridaren.Games.Viewers;
using Pridaren.Pipelines.Geometry;

namespace Pridaren.Velvabex
{
    /// <summary>
    /// Defines a custom DomObjectInterface for level-of-detail groups
    /// </summary>
    public class LodGroup : DomObjectInterface, ILodGroup, IListable, IRenderableNode, IBoundable, IVisible
    {
        /// <summary>
        /// Inits the meta data with the specified schema.
        /// </summary>
        /// <param name="schema">The schema.</param>
        internal static void InitMetadata(DomSchema schema)
        {
            // Looks up the schema type and its members once; every instance reads these statics,
            // so this must run before any LodGroup is attached or accessed.
            Type = schema.GetComplexType("lodgroupType");
            NameAttribute = Type.GetAttribute("name");
            NodeElement = Type.GetChild("node");
            ThresholdsElement = Type.GetChild("thresholds");
            TranslateElement = Type.GetChild("translate");
            RotationElement = Type.GetChild("rotEul");
            RotationAxisElement = Type.GetChild("rotAxisEul");
            ScaleElement = Type.GetChild("scale");
            ScalePivotElement = Type.GetChild("scalePivot");
            ScalePivotTranslationElement = Type.GetChild("scalePivotTranslation");
            RotatePivotElement = Type.GetChild("rotatePivot");
            RotatePivotTranslationElement = Type.GetChild("rotatePivotTranslation");
        }

        internal static DomComplexType Type;
        internal static DomMetaAttribute NameAttribute;
        internal static DomMetaElement NodeElement;
        internal static DomMetaElement ThresholdsElement;
        internal static DomMetaElement TranslateElement;
        internal static DomMetaElement RotationElement;
        internal static DomMetaElement RotationAxisElement;
        internal static DomMetaElement ScaleElement;
        internal static DomMetaElement ScalePivotElement;
        internal static DomMetaElement ScalePivotTranslationElement;
        internal static DomMetaElement RotatePivotElement;
        internal static DomMetaElement RotatePivotTranslationElement;

        #region Properties

        /// <summary>
        /// Gets or sets the name of the node</summary>
        public string Name
        {
            get { return (string)InternalObject.GetAttribute(NameAttribute); }
            set { InternalObject.SetAttribute(NameAttribute, value); }
        }


        /// <summary>
        /// Gets the child nodes</summary>
        public IList<INode> Nodes { get { return GetChildren<INode>(NodeElement); } }

        /// <summary>
        /// Gets the array of threshold values</summary>
        public IList<float> Thresholds
        {
            // Yields null when the thresholds child holds something other than a float array, so
            // callers must handle a null list.
            get{ return InternalObject.GetChild(ThresholdsElement).Value as float[]; }
        }

        #endregion

        /// <summary>
        /// Gets the child nodes of this LOD group</summary>
        /// <returns>The children of this node</returns>
        public override IEnumerable<DomObject> GetChildren()
        {
            List<DomObject> children = new List<DomObject>();

            // Only "node" children count; transform parts such as translate or scale are never
            // returned as children.
            IList<DomObject> nodes = InternalObject.GetChildren(NodeElement);
            children.AddRange(nodes);

            return children;
        }

        #region IBoundable Interface Implementation

        /// <summary>
        /// Calculates and caches the bounding box</summary>
        /// <returns>Box</returns>
        public Box CalculateBoundingBox()
        {
            // Starts from an empty box every call and overwrites the cached one, so a LOD group
            // with no boundable children still yields an empty box rather than null.
            m_box = new Box();

            IEnumerable<DomObject> children = this.GetChildren();
            foreach (DomObject child in children)
            {
                IBoundable boundable = child.CreateInterface<IBoundable>();
                if (boundable != null)
                {
                    // A child box is recomputed when missing or empty, so a cached empty box on a
                    // child never hides its real extent.
                    if (boundable.BoundingBox == null || boundable.BoundingBox.IsEmpty)
                        boundable.BoundingBox = boundable.CalculateBoundingBox();

                    m_box.Extend(boundable.BoundingBox);
                }
            }

            // Children are combined in local space first and then moved by this group's transform,
            // so the cached box is in the parent's space.
            m_box.Transform(Transform);

            return m_box;
        }

        /// <summary>
        /// Get or set bounding box</summary>
        public Box BoundingBox
        {
            get { 
                // Computes lazily on first read; after that the cached box is returned until it is
                // set or recalculated, so later child changes are not seen automatically.
                if(m_box == null)
                    CalculateBoundingBox();
                return m_box; 
            }
            set { m_box = value; }
        }

        public void BindBoundingBox(IList<DomObject> constraint) {
        }

        public void UnbindBoundingBox(IList<DomObject> constraint) {
        }

        public void BindInputDataSet(IList<DomObject> constraint) {
        }

        #endregion

        #region IVisible Interface Implementation

        /// <summary>
        /// Visible flag for rendering</summary>
        public bool Visible
        {
            get { return m_visible; }
            set { m_visible = value; }
        }

        #endregion

        #region IListable Interface Implementation

        public virtual void GetInfo(ItemInfo info)
        {
            info.Label = (string)InternalObject.GetAttribute(NameAttribute);
            // Every LOD group shows the same standard data icon; IndexOfKey gives -1 when that key
            // is absent from the image list.
            info.ImageIndex = info.ImageList.Images.IndexOfKey(StandardIcon.Data);
        }

        #endregion

        #region IRenderableNode

        /// <summary>
        /// Get or set transform</summary>
        public Matrix4F Transform
        {
            get { 
                // An unset transform reads as a fresh default matrix, but nothing is stored until
                // a value is assigned.
                if(m_transform != null)
                    return m_transform;

                return new Matrix4F();
            }
            set { 
                if(m_transform == null)
                    m_transform = new Matrix4F();

                m_transform = value; 
            }
        }

        /// <summary>
        /// Get or set translation</summary>
        public Vec3F Translation
        {
            // A missing translate child reads as a zero vector rather than null.
            get { return GetVector(m_translate); }
            set { SetVector(m_translate, TranslateElement, value); }
        }
        /// <summary>
        /// Get the translation DomObject</summary>
        public DomObject TranslationObject { get { return m_translate; } }

        /// <summary>
        /// Get or set the rotation</summary>
        public virtual Vec3F Rotation
        {
            get { 
                Vec3F eulerXyz =  GetVector(m_rotation);

                // atgx files can have rotOrd as attribute of rotation in xml
                if (m_rotation != null)
                {
                    // A rotOrd attribute on the rotation element can name a different Euler order;
                    // "xyz" or no attribute returns the stored angles unchanged.
                    string rotOrd = m_rotation.GetAttribute("rotOrd") as string;
                    if (rotOrd != null && rotOrd != "xyz")
                    {
                        // Parsing ignores case, but an order name that is not an EulerAngleOrder
                        // member makes Enum.Parse throw.
                        EulerAngleOrder eulerAngleOrd = (EulerAngleOrder)Enum.Parse(typeof(EulerAngleOrder), rotOrd, true);
                        EulerAngles3F euler = new EulerAngles3F(eulerXyz, eulerAngleOrd);
                        eulerXyz = euler.CalculateOrderedAngles();
                    }
                }
                
                return eulerXyz;
            }
            set { 
                SetVector(m_rotation, RotationElement, value);
            }
        }
        /// <summary>
        /// Get the rotation DomObject</summary>
        public DomObject RotationObject { get { return m_rotation; } }

        /// <summary>
        /// Get or set the rotation axis</summary>
        public Vec3F RotationAxis
        {
            get { return GetVector(m_rotationAxis); }
            set { SetVector(m_rotationAxis, RotationAxisElement, value); }
        }
        /// <summary>
        /// Get the rotation axis DomObject</summary>
        public DomObject RotationAxisObject { get { return m_rotationAxis; } }

        /// <summary>
        /// Get or set the scale</summary>
        public Vec3F Scale
        {
            get { 
                // A missing scale child reads as unit scale (1, 1, 1) rather than zero, so an
                // absent element leaves geometry unscaled.
                if(m_scale != null)
                    return GetVector(m_scale);
               
               return new Vec3F(1.0f, 1.0f, 1.0f);
            }
            set { SetVector(m_scale, ScaleElement, value); }
        }
        /// <summary>
        /// Get the scale DomObject</summary>
        public DomObject ScaleObject { get { return m_scale; } }

        /// <summary>
        /// Get or set the scale pivot</summary>
        public Vec3F ScalePivot
        {
            get { return GetVector(m_scalePivot); }
            set { SetVector(m_scalePivot, ScalePivotElement, value); }
        }
        /// <summary>
        /// Get the scale pivot DomObject</summary>
        public DomObject ScalePivotObject { get { return m_scalePivot; } }

        /// <summary>
        /// Gets or sets the scale pivot translation</summary>
        public Vec3F ScalePivotTranslation
        {
            get { return GetVector(m_scalePivotTranslation); }
            set { SetVector(m_scalePivotTranslation, ScalePivotTranslationElement, value); }
        }
        /// <summary>
        /// Gets the scale pivot translation DomObject</summary>
        public DomObject ScalePivotTranslationObject { get { return m_scalePivotTranslation; } }

        /// <summary>
        /// Gets or sets the rotation pivot</summary>
        public Vec3F RotatePivot
        {
            get { return GetVector(m_rotatePivot); }
            set { SetVector(m_rotatePivot, RotatePivotElement, value); }
        }
        /// <summary>
        /// Gets the rotation pivot DomObject</summary>
        public DomObject RotatePivotObject { get { return m_rotatePivot; } }

        /// <summary>
        /// Gets or sets the rotation pivot translation</summary>
        public Vec3F RotatePivotTranslation
        {
            get { return GetVector(m_rotatePivotTranslation); }
            set { SetVector(m_rotatePivotTranslation, RotatePivotTranslationElement, value); }
        }
        /// <summary>
        /// Gets the rotation pivot translation DomObject</summary>
        public DomObject RotatePivotTranslationObject { get { return m_rotatePivotTranslation; } }

        /// <summary>
        /// Get or set the type of transformation</summary>
        public TransformationTypes TransformationType
        {
            get { return m_transformType; }
            set { m_transformType = value; }
        }
        /// <summary>
        /// Defaults to All, so every transform part applies until told otherwise.
        /// </summary>
        TransformationTypes m_transformType = TransformationTypes.All;

        /// <summary>
        /// Binds the specified constraints to the transform</summary>
        /// <param name="constraint">Constraint</param>
        public void BindTransform(IList<DomObject> constraint) {
        }

        /// <summary>
        /// Binds the specified constraint to the translation</summary>
        /// <param name="constraint">Constraint</param>
        public void BindTranslation(IList<DomObject> constraint) {
            // Each Bind method adds its DomObject only when that child exists, so the constraint
            // list never receives nulls.
            if(this.TranslationObject != null)
                constraint.Add(this.TranslationObject);
        }
        /// <summary>
        /// Binds the spcified constraint to the rotation</summary>
        /// <param name="constraint">Constraint</param>
        public void BindRotation(IList<DomObject> constraint) {
            if(this.RotationObject != null)
                constraint.Add(this.RotationObject);
        }
        /// <summary>
        /// Binds the specified constraint to the scale</summary>
        /// <param name="constraint">Constraint</param>
        public void BindScale(IList<DomObject> constraint) {
            if(this.ScaleObject != null)
                constraint.Add(this.ScaleObject);
        }
        /// <summary>
        /// Binds the specified constraint to the rotation pivot</summary>
        /// <param name="constraint">Constraint</param>
        public void BindRotatePivot(IList<DomObject> constraint) {
            if(this.RotatePivotObject != null)
                constraint.Add(this.RotatePivotObject);
        }
        /// <summary>
        /// Binds the specified constraint to the rotation pivot translation</summary>
        /// <param name="constraint">Constraint</param>
        public void BindRotatePivotTranslation(IList<DomObject> constraint) {
            if(this.RotatePivotTranslationObject != null)
                constraint.Add(this.RotatePivotTranslationObject);
        }
        /// <summary>
        /// Binds the specified constraint to the scale pivot</summary>
        /// <param name="constraint">Constraint</param>
        public void BindScalePivot(IList<DomObject> constraint) {
            if(this.ScalePivotObject != null)
                constraint.Add(this.ScalePivotObject);
        }
        /// <summary>
        /// Binds the specified constraint to the scale pivot translation</summary>
        /// <param name="constraint">Constraint</param>
        public void BindScalePivotTranslation(IList<DomObject> constraint) {
            if(this.ScalePivotTranslationObject != null)
                constraint.Add(this.ScalePivotTranslationObject);
        }
        #endregion

        protected override void OnAfterAttach()
        {
            // Caches the transform children; SetVector calls this again when it creates one.
            m_translate = InternalObject.GetChild(TranslateElement);
            m_rotation = InternalObject.GetChild(RotationElement);
            m_rotationAxis = InternalObject.GetChild(RotationAxisElement);
            m_scale = InternalObject.GetChild(ScaleElement);
            m_scalePivot = InternalObject.GetChild(ScalePivotElement);
            m_scalePivotTranslation = InternalObject.GetChild(ScalePivotTranslationElement);
            m_rotatePivot = InternalObject.GetChild(RotatePivotElement);
            m_rotatePivotTranslation = InternalObject.GetChild(RotatePivotTranslationElement);
        }

        private Vec3F GetVector(DomObject domObject)
        {
            if(domObject != null)
                return domObject.GetVector();

            return new Vec3F();
        }

        private void SetVector(DomObject domObject, DomMetaElement metaElement, Vec3F v)
        {
            // Setting a value on an absent part creates the child element, so writing a default
            // vector still adds it to the document.
            if(domObject == null)
            {
                domObject = InternalObject.GetOrCreateChild(metaElement);
                OnAfterAttach();
            }

            domObject.SetVector(v);
        }

        private Box m_box = null;
        private Pridaren.VectorMath.Matrix4F m_transform;

        private DomObject m_translate;
        private DomObject m_rotation;
        private DomObject m_rotationAxis;
        private DomObject m_scale;
        private DomObject m_scalePivot;
        private DomObject m_scalePivotTranslation;
        private DomObject m_rotatePivot;
        private DomObject m_rotatePivotTranslation;

        private bool m_visible = true;
    }
}
