/*
 * Represents one control point of a linear as a render object whose position and two tangents are
 * stored as vector children of its DOM object. Only translation is supported: Transform is built
 * from the position alone, and the other transform members and binders throw. When its attributes
 * or values change, it invalidates the parent linear and that linear's modifiers so they rebuild
 * what they derive from it. In the 3D view it draws a small red square facing the camera, but only
 * while both its own Visible flag and the shared DisplayPoints switch are on.
 */
using System;
using System.Collections.Generic;
using Tao.OpenGl;
using Pridaren.VectorMath;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren;
using Pridaren.Graphics;
using Pridaren.Games.Viewers;

namespace Pridaren.Games.Editors.Linears {
    public class ControlPoint : RenderObject, IControlPoint, IBoundable {
        #region Type Information

        [DomComplexType("controlPointType","gap")]
        public static DomComplexType Type;

        [DomMetaElement("position","controlPointType","gap")]
        public static DomMetaElement PositionElement;

        [DomMetaElement("tangent1","controlPointType","gap")]
        public static DomMetaElement Tangent1Element;

        [DomMetaElement("tangent2","controlPointType","gap")]
        public static DomMetaElement Tangent2Element;

        [DomMetaAttribute("autoCalcTangent","controlPointType","gap")]
        public static DomMetaAttribute AutoCalcTangentAttribute;
        #endregion

        /// <summary>
        /// If false the control point will not be displayed in the 3D view.
        /// </summary>
        public static bool DisplayPoints {
            // Backed by a static field, so the switch applies to every control point at once; it
            // starts false, so points stay hidden until it is set.
            get {
                return m_renderPoints;
            }
            set {
                m_renderPoints=value;
            }
        }
		
		public DomObject PositionObject
		{
			get{
				return InternalObject.GetOrCreateChild(PositionElement);
			}
		}

        public Vec3F Tangent1 {
            get {
                return InternalObject.GetOrCreateChild(Tangent1Element).GetVector();
            }
            set {
                DomObject obj=InternalObject.GetOrCreateChild(Tangent1Element);
                obj.SetVector(value);
            }
        }


        public Vec3F Tangent2 {
            get {
                return InternalObject.GetOrCreateChild(Tangent2Element).GetVector();
            }
            set {
                DomObject obj=InternalObject.GetOrCreateChild(Tangent2Element);
                obj.SetVector(value);
            }
        }


        public bool AutoCalcTangent {
            get {
                return (bool)InternalObject.GetAttribute(AutoCalcTangentAttribute);
            }
            set {
                InternalObject.SetAttribute(AutoCalcTangentAttribute,value);
            }
        }

        public Matrix4F Transform {
            get {
                // Only the position feeds the matrix; the tangents play no part in it.
                return Matrix4F.CreateTranslation(Translation);
            }
            set {
                throw new Exception(Localization.Transform);
            }
        }

        public Vec3F Translation {
            get {
                return  InternalObject.GetOrCreateChild(PositionElement).GetVector();
            }
            set {
                DomObject obj=InternalObject.GetOrCreateChild(PositionElement);
                obj.SetVector(value);
            }
        }

        public Vec3F Rotation {
            get {
                throw new Exception(Localization.Transform);
            }
            set {
                throw new Exception(Localization.Transform);
            }
        }

        public Vec3F Scale {
            get {
                throw new Exception(Localization.Transform);
            }
            set {
                throw new Exception(Localization.Transform);
            }
        }

        public Vec3F ScalePivot {
            get {
                throw new Exception(Localization.Transform);
            }
            set {
                throw new Exception(Localization.Transform);
            }
        }

        public Vec3F ScalePivotTranslation {
            get {
                throw new Exception(Localization.Transform);
            }
            set {
                throw new Exception(Localization.Transform);
            }
        }

        public Vec3F RotatePivot {
            get {
                throw new Exception(Localization.Transform);
            }
            set {
                throw new Exception(Localization.Transform);
            }
        }

        public Vec3F RotatePivotTranslation {
            get {
                throw new Exception(Localization.Transform);
            }
            set {
                throw new Exception(Localization.Transform);
            }
        }

        public TransformationTypes TransformationType {
            get {
                // Always reports translation, and the setter discards any value, in line with the
                // members that throw.
                return TransformationTypes.Translation;
            }
            set {}
        }

        public void BindTransform(IList<DomObject> constraint) {
            throw new Exception(Localization.Transform);
        }

        public void BindTranslation(IList<DomObject> constraint) {
            // Adds the position element, which is what changes when Translation is set.
            constraint.Add(InternalObject.GetOrCreateChild(PositionElement));
        }

        public void BindRotation(IList<DomObject> constraint) {
            throw new Exception(Localization.Transform);
        }

        public void BindScale(IList<DomObject> constraint) {
            throw new Exception(Localization.Transform);
        }

        public void BindRotatePivot(IList<DomObject> constraint) {
            throw new Exception(Localization.Transform);
        }

        public void BindScalePivot(IList<DomObject> constraint) {
            throw new Exception(Localization.Transform);
        }

        public void BindRotatePivotTranslation(IList<DomObject> constraint) {
            throw new Exception(Localization.Transform);
        }

        public void BindScalePivotTranslation(IList<DomObject> constraint) {
            throw new Exception(Localization.Transform);
        }

        public Box CalculateBoundingBox() {
            return BoundingBox;
        }

        public Box BoundingBox {
            get {
                Vec3F position=Translation;
                // A box of plus or minus 0.00001 on each axis around the position; a point at
                // (1,2,3) yields corners (0.99999,1.99999,2.99999) and (1.00001,2.00001,3.00001).
                return new Box(position-m_epsilon,position+m_epsilon);
            }
            set {}
        }

        public void BindBoundingBox(IList<DomObject> constraint) {
            // Unlike BindTranslation, this uses GetChild, so it adds whatever position child
            // exists now without creating one.
            constraint.Add(InternalObject.GetChild(PositionElement));
        }

        public void UnbindBoundingBox(IList<DomObject> constraint) {
            constraint.Remove(InternalObject.GetChild(PositionElement));
        }

        public void BindInputDataSet(IList<DomObject> constraint) {}

        public bool Visible {
            get {
                return m_visibile;
            }
            set {
                m_visibile=value;
            }
        }

        public override bool Init(SceneNode node) {
            RenderState pState=new RenderState();
            // Pushes a red, double-sided wireframe state onto the node's stack.
            pState.RenderMode=RenderMode.Wireframe|RenderMode.DoubleSided;
            pState.SolidColor=new Vec4F(1.0f,0,0,1.0f);
            node.StateStack.Push(pState);
            return true;
        }

        protected override void Render(SceneNode[] graphPath,RenderState state,IRenderAction action,
                        Camera camera) {
            // Both the per-point flag and the shared static switch must be on.
            if(!m_visibile||!m_renderPoints) { return; }

            float worldUnitsPerPixel;
            float worldUnitsPerViewportPixel;
            TransformUtils.CalcWorldDimensions(camera,action.TopMatrix,out worldUnitsPerPixel,
                out worldUnitsPerViewportPixel);

            Matrix4F worldToEyeMat=new Matrix4F();
            // Combines the current model matrix with the camera view matrix to get this point's
            // eye-space transform.
            worldToEyeMat.Mul(action.TopMatrix,camera.ViewMatrix);

            Gl.glPushMatrix();

            // Loading identity and then applying only the translation part (elements 12 to 14)
            // drops any rotation or scale, so the square stays aligned with the screen.
            Gl.glLoadIdentity();
            Gl.glTranslatef(worldToEyeMat.M[12],worldToEyeMat.M[13],worldToEyeMat.M[14]);

            float markerScale=worldUnitsPerPixel;
            // The half-size follows the world-units-per-pixel value, so the marker keeps about the
            // same on-screen size as the camera zooms or moves away.
            RenderRectanle(markerScale / 90.0f,Gl.GL_POLYGON);

            Gl.glPopMatrix();
        }

        protected override void OnAttributeChanged(AttributeEventArgs e) {
            // If the parent yields no linear interface, nothing is invalidated.
            ILinear linear=InternalObject.Parent.CreateInterface<ILinear>();
            if(linear != null) { InvalidateLinear(linear); }
        }

        protected override void OnValueChanged(ValueEventArgs e) {
            ILinear linear=InternalObject.Parent.CreateInterface<ILinear>();
            // Value changes on the point itself take the same path as attribute changes.
            if(linear != null) { InvalidateLinear(linear); }
        }

        private void InvalidateLinear(ILinear linear) {
            linear.Invalidate();
            // Modifiers derive their output from the linear, so each one is marked stale too.
            foreach(IModifier modifier in linear.Modifiers) {
                modifier.Invalidate();
            }
        }

        private void RenderRectanle(float size,int drawMode) {
            Gl.glBegin(drawMode);

            // Four corners in the XY plane, counterclockwise from the lower right, each at plus or
            // minus size.
            Gl.glVertex3f(size,-size,0.0f);
            Gl.glVertex3f(size,size,0.0f);
            Gl.glVertex3f(-size,size,0.0f);
            Gl.glVertex3f(-size,-size,0.0f);

            Gl.glEnd();
        }
        private static bool m_renderPoints=false;

        /// <summary>
        /// Per-point visibility, on by default; rendering also needs the static switch.
        /// </summary>
        private bool m_visibile=true;
        /// <summary>
        /// Half-extent of the bounding box on each axis, shared by all control points.
        /// </summary>
        private static Vec3F m_epsilon=new Vec3F(0.00001f,0.00001f,0.00001f);
    }
}
