/*
 * Represents a curve control point held in the DOM: a position child, two tangent vectors and an
 * auto-calculate-tangent flag. The position is exposed to the scene graph as a translation-only
 * transform and as a tiny bounding box centred on it. Init pushes a solid red render state. Render
 * draws a square at the point's eye-space position, sized in proportion to the viewport's world
 * dimensions so it looks roughly constant on screen. Any attribute or value change invalidates the
 * parent ILinear and its modifiers, so the curve is recomputed from the updated point.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Pridaren.VectorMath;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Games.Editors;
using Pridaren.Games.Editors.Linears;
using Pridaren.Games.Viewers;
using Tao.OpenGl;
using Pridaren.Graphics;
using Pridaren.Dom.Editors;

namespace SceneInterfaces
{
    public class ControlPoint : RenderObject, IControlPoint
    {
        [DomComplexType("controlPointType", "gap")]
        public static DomComplexType Type;

        [DomMetaElement("position", "controlPointType", "gap")]
        internal static DomMetaElement PositionElement;

        [DomMetaElement("tangent1", "controlPointType", "gap")]
        internal static DomMetaElement Tangent1Element;

        [DomMetaElement("tangent2", "controlPointType", "gap")]
        internal static DomMetaElement Tangent2Element;

        [DomMetaAttribute("autoCalcTangent", "controlPointType", "gap")]
        internal static DomMetaAttribute AutoCalcTangentAttribute;

        /// <summary>
        /// This is the same position child that Translation reads and writes and that
        /// BindTranslation hands out.
        /// </summary>
        public DomObject PositionObject
        {
            get { return InternalObject.GetOrCreateChild(PositionElement); }
        }
        public Vec3F Tangent1
        {
            get
            {
                return DomObjectUtil.GetVector(InternalObject.GetOrCreateChild(Tangent1Element));
            }
            set
            {
                DomObject tangentObject = InternalObject.GetOrCreateChild(Tangent1Element);
                DomObjectUtil.SetVector(tangentObject, value);
            }
        }
        public Vec3F Tangent2
        {
            get
            {
                return DomObjectUtil.GetVector(InternalObject.GetOrCreateChild(Tangent2Element));
            }
            set
            {
                DomObject tangentObject = InternalObject.GetOrCreateChild(Tangent2Element);
                DomObjectUtil.SetVector(tangentObject, value);
            }
        }
        public bool AutoCalcTangent
        {
            // The unboxing cast requires the attribute to hold a bool value.
            get { return (bool)InternalObject.GetAttribute(AutoCalcTangentAttribute); }
            set { InternalObject.SetAttribute(AutoCalcTangentAttribute, value); }
        }

        // IRenderableNode
        private bool m_visibile = true;
        public Matrix4F Transform
        {
            // A fresh translation matrix is built from the position on each call; for example,
            // position (1, 2, 3) gives a matrix that only moves by (1, 2, 3).
            get { return Matrix4F.CreateTranslation(Translation); }
            set { throw new NotImplementedException(); }
        }
        public Vec3F Translation
        {
            get
            {
                return DomObjectUtil.GetVector(InternalObject.GetOrCreateChild(PositionElement));
            }
            set
            {
                DomObject position = InternalObject.GetOrCreateChild(PositionElement);
                DomObjectUtil.SetVector( position, value);
            }
        }
        public Vec3F Rotation { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public Vec3F Scale { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public Vec3F ScalePivot { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public Vec3F ScalePivotTranslation { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public Vec3F RotatePivot { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public Vec3F RotatePivotTranslation { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        /// <summary>
        /// Always reports Components, and any value assigned is ignored.
        /// </summary>
        public TransformationTypes TransformationType { get { return TransformationTypes.Components; } set { } }

        public void BindTransform(IList<DomObject> constraint)
        {
            throw new NotImplementedException();
        }
        public void BindTranslation(IList<DomObject> constraint)
        {
            // GetOrCreateChild guarantees the position element exists before it is added to the
            // constraint list.
            constraint.Add(InternalObject.GetOrCreateChild(PositionElement));
        }
        public void BindRotation(IList<DomObject> constraint)
        {
            throw new NotImplementedException();
        }
        public void BindScale(IList<DomObject> constraint)
        {
            throw new NotImplementedException();
        }
        public void BindRotatePivot(IList<DomObject> constraint)
        {
            throw new NotImplementedException();
        }
        public void BindScalePivot(IList<DomObject> constraint)
        {
            throw new NotImplementedException();
        }
        public void BindRotatePivotTranslation(IList<DomObject> constraint)
        {
            throw new NotImplementedException();
        }
        public void BindScalePivotTranslation(IList<DomObject> constraint)
        {
            throw new NotImplementedException();
        }

        // IBoundable
        static Vec3F m_epsilon = new Vec3F(0.00001f, 0.00001f, 0.00001f);
        public Box CalculateBoundingBox()
        {
            return BoundingBox;
        }
        public Box BoundingBox
        {
            get
            {
                Vec3F translation = Translation;
                // For a point at (1, 2, 3) the box runs from about (0.99999, 1.99999, 2.99999) to
                // (1.00001, 2.00001, 3.00001).
                return new Box(translation - m_epsilon, translation + m_epsilon);
            }
            set { }
        }
        public void BindBoundingBox(IList<DomObject> constraint)
        {
            // Uses GetChild rather than the GetOrCreateChild that BindTranslation uses.
            // UnbindBoundingBox removes the same child, so the two calls stay paired.
            constraint.Add(InternalObject.GetChild(PositionElement));
        }
        public void UnbindBoundingBox(IList<DomObject> constraint)
        {
            constraint.Remove(InternalObject.GetChild(PositionElement));
        }
        public void BindInputDataSet(IList<DomObject> constraint)
        {
        }

        public bool Visible {
            get
            {
                return m_visibile;
            }

            set
            {
                m_visibile = value;
            }
        }

        public override bool Init(SceneNode node)
        {            
            RenderState renderState = new RenderState();
            // render the control points with respect to the depth
            // since we sometimes like to see things behind
            renderState.RenderMode = RenderMode.Solid | RenderMode.Deferred;
            // RGBA (1, 0, 0, 1) gives opaque red.
            renderState.SolidColor = new Vec4F(1, 0, 0, 1);
            node.StateStack.Push(renderState);

            return true;
        }

        protected override void Render(SceneNode[] graphPath, RenderState state, Pridaren.Dom.Rendering.IRenderAction action, Pridaren.Graphics.Camera camera)
        {
            // Drawing needs both this instance's flag and the global
            // PickModeService.RenderControlPoints switch to be on.
            if (!m_visibile || !Pridaren.Games.Editors.PickModeService.RenderControlPoints)
                return;

            // calculate how size of renderable object should
            // appear to be roughly the same size regardless of
            // their positon in world space at a constant rate of
            // the size in the viewport
            float width, height;
            TransformUtils.CalcWorldDimensions(camera, action.TopMatrix, out width, out height);
            Matrix4F view = new Matrix4F();
            // Multiplying the current top matrix by the camera view matrix gives the point's
            // eye-space transform. Elements 12, 13 and 14 hold its translation.
            view.Mul(action.TopMatrix, camera.ViewMatrix);            
            Gl.glPushMatrix();
            // After loading identity, only that translation is applied, so the square faces the
            // camera with no rotation or scale from the scene.
            Gl.glLoadIdentity();
            Gl.glTranslatef(view.M[12], view.M[13], view.M[14]);
            // The half-size is the computed width divided by 90; a width of 9 world units gives s
            // = 0.1, a square 0.2 units across.
            RenderRectanle(width / 90f, Gl.GL_POLYGON);
            // Popping restores the modelview matrix that was pushed above, so later rendering is
            // unaffected.
            Gl.glPopMatrix();
        }
                
        protected override void OnAttributeChanged(AttributeEventArgs e)
        {
            // Only a parent that yields an ILinear is invalidated; otherwise the change is
            // ignored.
            ILinear linear = InternalObject.Parent.CreateInterface<ILinear>();
            if (linear != null)
            {
                InvalidateLinear(linear);
            }
        }

        protected override void OnValueChanged(ValueEventArgs e)
        {
            // This repeats the attribute handler, so changes to values, such as the position
            // vectors, also cause a recompute.
            ILinear linear = InternalObject.Parent.CreateInterface<ILinear>();
            if (linear != null)
            {
                InvalidateLinear(linear);
            }
        }

        private void InvalidateLinear(ILinear linear)
        {
            // The linear is invalidated first and then each of its modifiers, so derived geometry
            // is rebuilt from the changed point.
            linear.Invalidate();
            foreach (IModifier modifier in linear.Modifiers)
            {
                modifier.Invalidate();
            }
        }

        private void RenderRectanle(float s, int drawMode)
        {
            // The four corners lie in the z = 0 plane, going counterclockwise from (s, -s) when
            // viewed from positive z.
            Gl.glBegin(drawMode);
            Gl.glVertex3f(s, -s, 0);
            Gl.glVertex3f(s, s, 0);
            Gl.glVertex3f(-s, s, 0);
            Gl.glVertex3f(-s, -s, 0);
            Gl.glEnd();
        }
    }
}
