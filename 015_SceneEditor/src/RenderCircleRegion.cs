/*
 * Renders a circle region as a thin flat cylinder, and sorts each scene traversal into separate
 * solid and wireframe passes. CanAttach must run first: it caches the region, renderable node and
 * game-object views of the same DOM object, and it clamps the node's allowed transforms. Traverse
 * picks the passes from two sources: the action's render state and this object's own
 * m_renderState. It queues one TraverseNode per pass, and the renderer later calls Render for each
 * queued node. The bounding box, bounds binding and visibility calls all pass through to the game
 * object's IBoundable.
 */
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.Games.Editors;
using Pridaren.Games.Viewers;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;
using Pridaren.VectorMath;
using Tao.OpenGl;

namespace SceneEditor
{
    /// <summary>
    /// Rendering wrapper around Circle Region DOM object.
    /// </summary>
    public class RenderCircleRegion : RenderObject, IBoundable, IVisible
    {
        #region Variables - Private

        /// <summary>
        /// Default size of the drawn cylinder, in local units.
        /// </summary>
        private float            m_radius              = 1;
        private float            m_height              = 0.01F;
        private Vec4F            m_wireframeColor      = new Vec4F(1, 1, 1, 1);
        private Vec4F            m_solidColor          = new Vec4F(1, 0, 1, 1);
        protected RenderState    m_renderState         = new RenderState();

        private CircleRegion m_region;
        private IRenderableNode m_node;
        private IBoundable m_boundable;

        #endregion


        #region Variables - Protected

        /// <summary>
        /// Caches the views it needs and accepts the object only when both the region and the
        /// renderable node exist; m_boundable is not part of that check.
        /// </summary>
        protected override bool CanAttach(DomObject domObject)
        {
            m_region = As<CircleRegion>();
            m_node = As<IRenderableNode>();
            m_boundable = As<IGameObject>() as IBoundable;

            // Disallow rotation and force uniform scale
            if (m_node != null)
            {
                // Clears only the Rotation bit and keeps the other transform types, then adds
                // UniformScale so the circle cannot be rotated or scaled unevenly.
                m_node.TransformationType &= ~TransformationTypes.Rotation;
                m_node.TransformationType |= TransformationTypes.UniformScale;
            }

            return m_region != null && m_node != null;
        }

        #endregion

		public override TraverseState Traverse(Stack<SceneNode> graphPath, IRenderAction renderAction, Camera camera, ICollection<TraverseNode> traverseList)
        {
            RenderState state = renderAction.RenderState;

            // The first two flags read the action's state; the last two read this object's own
            // RenderState, so it can ask for a wireframe the action did not request.
            bool renderSolid = ((RenderMode.Solid & state.RenderMode) != 0);
            bool renderWireframe = ((RenderMode.WireframeOnShaded & state.RenderMode) != 0);
            bool renderWireframeSelected = ((RenderMode.Solid & RenderState.RenderMode) != 0) && ((RenderMode.WireframeOnShaded & RenderState.RenderMode) != 0);
            bool renderWireframeNormal = ((RenderMode.Solid & RenderState.RenderMode) == 0) && ((RenderMode.WireframeOnShaded & RenderState.RenderMode) != 0);

            if (renderSolid)
            {
                RenderState solidState = new RenderState(state);
                // Solid pass: strips lighting, wireframe and vertex colour so the shape draws flat
                // in m_solidColor.
                solidState.RenderMode &= ~(RenderMode.Lit | RenderMode.WireframeOnShaded | RenderMode.VertexColor);

                // Selection highlighting stays only if this object's own state marks it as
                // selected.
                if ((RenderMode.Selected & RenderState.RenderMode) == 0)
                    solidState.RenderMode &= ~RenderMode.Selected;

                solidState.SolidColor = m_solidColor;

                TraverseNode traverseNode = new TraverseNode(renderAction.RenderObject, renderAction.TopMatrix, graphPath, solidState);                
                traverseNode.WorldSpaceBoundingBox = BoundingBox;
                traverseList.Add(traverseNode);
            }

            // Wireframe pass: strips solid, lit, selected, textured and alpha bits so only lines
            // are drawn.
            if (renderWireframe || renderWireframeSelected || renderWireframeNormal)
            {
                RenderState wireframeState = new RenderState(state);
                wireframeState.RenderMode &= ~(RenderMode.Solid | RenderMode.Lit | RenderMode.Selected | RenderMode.Textured | RenderMode.Alpha);

                // When the action did not ask for a wireframe itself, this turns it on here and
                // applies m_wireframeColor.
                if (!renderWireframe)
                {
                    wireframeState.RenderMode |= RenderMode.WireframeOnShaded | RenderMode.VertexColor;
                    wireframeState.WireframeColor = m_wireframeColor;
                }

                TraverseNode traverseNode = new TraverseNode(renderAction.RenderObject, renderAction.TopMatrix, graphPath, wireframeState);
                traverseNode.WorldSpaceBoundingBox = BoundingBox;
                traverseList.Add(traverseNode);

            }

            return renderAction.TraverseState;
        }


        protected override void Render(SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera)
        {
            // Visible comes from the game object's IBoundable, so hidden regions skip drawing but
            // are still queued by Traverse.
            if (!Visible) return;
 
            Matrix4F transformMtx = action.TopMatrix;

            // Pushing and popping the matrix keeps the node transform and the centring offset from
            // leaking into later draws.
            Gl.glPushMatrix();
            Gl.glMultMatrixf(transformMtx.M);
    
            // The -height/2 offset and the -90 degree turn about X place the cylinder against the
            // node's origin, matching the Y span of CalculateBoundingBox.
            Gl.glTranslatef(0, -m_height / 2, 0);
            Gl.glRotatef(-90, 1, 0, 0);
                
            Util3D.DrawCylinder(m_radius, m_height, 24, 1, Util3D.RenderStyle.Solid);

            Gl.glPopMatrix();
        }


        #region IBoundable Members


        /// <summary>
        /// Calculate the untransformed local-space bounding box of this object.
        /// </summary>
        /// <returns></returns>
        public Box CalculateBoundingBox()
        {
            // With the defaults (radius 1, height 0.01), this gives corners (-1,-0.005,-1) and
            // (1,0.005,1) before the node transform is applied.
            Box bbox = new Box(new Vec3F(-m_radius, -(m_height * 0.5F), -m_radius), new Vec3F(m_radius, m_height * 0.5F, m_radius));
            bbox.Transform(m_node.Transform);
            return bbox;
        }


        /// <summary>
        /// Get/Set the world-space bounding box for this object.
        /// This value is used to determine the view-specific world-space bounding box.
        /// </summary>
        public Box BoundingBox
        {
            // Both reading and writing go to the game object's box, so the traverse nodes built
            // above use that shared value.
            get { return m_boundable.BoundingBox; }
            set { m_boundable.BoundingBox = value; }
        }


        /// <summary>
        /// Bind a record in a DataSet to this IBoundable for depedency tracking
        /// </summary>
        /// <param name="constraint"></param>
        public void BindBoundingBox(IList<DomObject> constraint)
        {
            m_boundable.BindBoundingBox(constraint);
        }


        /// <summary>
        /// Reverses BindBoundingBox by passing the same constraint list to the game object.
        /// </summary>
        public void UnbindBoundingBox(IList<DomObject> constraint)
        {
            m_boundable.UnbindBoundingBox(constraint);
        }


        /// <summary>
        /// Bind an input data set group for tracking purposes
        /// </summary>
        /// <param name="constraint"></param>
        public void BindInputDataSet(IList<DomObject> constraint)
        {
            m_boundable.BindInputDataSet(constraint);
        }

        #endregion

        #region IVisible Members


        /// <summary>
        /// Get/Set the Visible state of this object
        /// </summary>
        public bool Visible
        {
            get { return m_boundable.Visible; }
            set { m_boundable.Visible = value; }
        }

        #endregion


        /// <summary>
        /// Colour applied in Traverse when this object turns the wireframe on itself.
        /// </summary>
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

        /// <summary>
        /// Read in Traverse to decide selection and the wireframe pass, separately from the
        /// action's state.
        /// </summary>
        public RenderState RenderState
        {
            get { return m_renderState; }
        }
    }
}
