/*
 * Draws a circular scene region as a thin flat cylinder and reports its bounds and visibility.
 * CanAttach caches the DOM adapters that the other members read: the renderable node for
 * transforms, the optional circle region for the radius, and the game object for bounds and
 * visibility. Traverse queues up to two nodes per visit, a solid one and a wireframe one, each
 * with its own copy of the render state. Render then draws the cylinder under the action's top
 * matrix.
 */
using System.Collections.Generic;
using Pridaren.Dom;
using Sce.Atf.Rendering;
using Tao.OpenGl;
using Sce.Atf.VectorMath;
using Pridaren.Collections;
using Sce.Atf.Rendering.OpenGL;
using Pridaren.Dom.Rendering;
using Pridaren.Dom.Editors;
using Pridaren.Games.Editors;
using Pridaren.Games.Viewers;

namespace SceneEditor
{
    public class RenderCircleRegion : RenderObject, IBoundable, IVisible
    {
        protected override bool CanAttach(DomObject domObject)
        {
            // The circle-region interface is optional; when it is absent m_region stays null and
            // Radius falls back to 1.
            if (Is<IRenderableCircleRegion>())
            {
                m_region = As<IRenderableCircleRegion>();
            }
            
            m_node = As<IRenderableNode>();
            m_boundable = As<IGameObject>() as IBoundable;
            // A node without IRenderableNode cannot be attached.
            if (m_node == null)
                return false;
            // Scaling is allowed on the node and the rotate-pivot translation flag is cleared,
            // while any other transformation flags keep their values.
            m_node.TransformationType |= TransformationTypes.Scale;
            m_node.TransformationType &= ~TransformationTypes.RotatePivotTranslation;

            return m_node != null;
        }

        public override TraverseState Traverse(Stack<SceneNode> graphPath, IRenderAction renderAction, Camera camera, ICollection<TraverseNode> traverseList)
        {
            var rs = renderAction.RenderState;

            // solid and wireframe come from the viewer's incoming state, but pointsOnly and
            // alwayWireframe come from this object's own m_renderState: Wireframe set there, with
            // or without Solid, forces a wireframe pass even when the viewer is in solid mode.
            bool solid = (rs.RenderMode & RenderMode.Solid) != 0;
            bool wireframe = (rs.RenderMode & RenderMode.Wireframe) != 0;
            bool pointsOnly = ((m_renderState.RenderMode & RenderMode.Solid) != 0) &&
                              ((m_renderState.RenderMode & RenderMode.Wireframe) != 0);
            bool alwayWireframe = ((m_renderState.RenderMode & RenderMode.Solid) == 0) &&
                              ((m_renderState.RenderMode & RenderMode.Wireframe) != 0);

            if (solid)
            {
                // The incoming state is copied so changes stay local to this node; texture and
                // depth test are switched off for the fill, and lighting is kept only if
                // m_renderState asks for it.
                RenderState newRS = new RenderState(rs);

                newRS.RenderMode &= ~(RenderMode.Wireframe | RenderMode.Texture | RenderMode.DepthEnabled);

                if ((m_renderState.RenderMode & RenderMode.Lit) == 0)
                    newRS.RenderMode &= ~(RenderMode.Lit);
                newRS.SolidColor = m_solidColor;

                TraverseNode tn = new TraverseNode(renderAction.RenderObject, renderAction.TopMatrix, graphPath, newRS);
                tn.WorldSpaceBoundingBox = BoundingBox;

                traverseList.Add(tn);
            }

            // This can queue a second node, so in a mode with both flags the region is submitted
            // twice with different states.
            if (wireframe || pointsOnly || alwayWireframe)
            {
                RenderState newRS = new RenderState(rs);
                newRS.RenderMode &= ~(RenderMode.Solid | RenderMode.Texture | RenderMode.Lit | RenderMode.Alpha | RenderMode.CullBackFace);
                // When the viewer lacks wireframe mode, this pass exists only because
                // m_renderState forced it, so Wireframe and depth testing are turned on and the
                // region's own wireframe color is used; otherwise the viewer's wireframe color is
                // kept.
                if (!wireframe)
                {
                    newRS.RenderMode |= RenderMode.Wireframe | RenderMode.DepthEnabled;                    
                    newRS.WireframeColor = m_wireframeColor;
                }

                TraverseNode tn = new TraverseNode(renderAction.RenderObject, renderAction.TopMatrix, graphPath, newRS);
                tn.WorldSpaceBoundingBox = BoundingBox;
                traverseList.Add(tn);
            }

            return renderAction.TraverseState;
        }

        protected override void Render(SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera)
        {
            if (!Visible)
                return;

            Matrix4F world = action.TopMatrix;
            
            Gl.glPushMatrix();
            Gl.glMultMatrixf(world.ToArray());

            // OpenGL applies the last call to vertices first, so the shape is rotated -90 degrees
            // about X (local +Z onto +Y) and then lowered by half its height.
            Gl.glTranslatef(0.0f, -m_height / 2.0f, 0.0f);
            Gl.glRotatef(-90.0f, 1.0f, 0.0f, 0.0f);
            
            // 24 slices around the circle and a single stack along the height.
            Util3D.DrawCylinder(this.Radius, m_height, 24, 1, Util3D.RenderStyle.Solid);
            
            Gl.glPopMatrix();
        }

        #region IBoundable Interface

        public Box CalculateBoundingBox()
        {

            // This is the local box before the node transform; for radius 2 and the default height
            // 0.01 it spans (-2, -0.005, -2) to (2, 0.005, 2).
            Box box = new Box(new Vec3F(-Radius, -(m_height * 0.5f), -Radius),
                             new Vec3F(Radius,   (m_height * 0.5f),  Radius));
            box.Transform(m_node.Transform);

            return box;
        }

        /// <summary>
        /// The bounding box, binding and visibility members forward to the game object adapter
        /// found in CanAttach, which is cast to IBoundable there and to IVisible in Visible.
        /// </summary>
        public Box BoundingBox
        {
            get
            {
                return m_boundable.BoundingBox;
            }
            set
            {
                m_boundable.BoundingBox = value;
            }
        }

        public void BindBoundingBox(IList<DomObject> constraint)
        {
            m_boundable.BindBoundingBox(constraint);
        }
        public void UnbindBoundingBox(IList<DomObject> constraint)
        {
            m_boundable.UnbindBoundingBox(constraint);
        }

        public void BindInputDataSet(IList<DomObject> constraint)
        {
            m_boundable.BindInputDataSet(constraint);
        }

        #endregion

        #region IVisible Interface

        public bool Visible
        {
            get { return ((IVisible)m_boundable).Visible; }
            set { ((IVisible)m_boundable).Visible = value; }
        }

        #endregion

        private float Radius
        {
            get
            {
                // Without a circle-region interface the radius is 1.
                if (m_region != null)
                {
                    return m_region.Radius;
                }
                else
                {
                    return 1.0f;
                }
            }
        }

        public Vec4F WireframeColor
        {
            get { return m_wireframeColor; }
            set { m_wireframeColor = value; }
        }

        public Vec4F SolidColor
        {
            get { return m_solidColor; }
            set { m_solidColor = value; }
        }

        public RenderState RenderState
        {
            get { return m_renderState; }
        }

        /// <summary>
        /// Thickness of the drawn disc and of the box in CalculateBoundingBox; nothing in this
        /// class changes it.
        /// </summary>
        float m_height = 0.01f;

        IRenderableCircleRegion m_region;
        IRenderableNode m_node;
        IBoundable m_boundable;
        /// <summary>
        /// The default wireframe color is opaque white and the default fill color is opaque
        /// magenta.
        /// </summary>
        Vec4F m_wireframeColor = new Vec4F(1.0f, 1.0f, 1.0f, 1.0f);
        Vec4F m_solidColor = new Vec4F(1.0f, 0.0f, 1.0f, 1.0f);

        protected RenderState m_renderState = new RenderState();

    }
}
