using System.Collections.Generic;
using Pridaren.Graphics;
using Pridaren.VectorMath;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Graphics.OpenGL;

using Tao.OpenGl;

namespace Pridaren.Games.Viewers
{
    /// <summary>
    /// Renderer of a bounding box</summary>
    public class RenderBoundable : RenderObject, IBeforeLocalTransform
    {
        /// <summary>
        /// Determines whether this rendering component can render the specified DOM object</summary>
        /// <param name="domObject">DOM object to render</param>
        /// <returns>True iff this rendering component can render the specified DOM
        /// object</returns>
        /// <remarks>This method is used each time a new object is added to the scene</remarks>
        protected override bool CanAttach(DomObject domObject)
        {
            // Boundable is required; without it this renderer does not attach.
            m_boundable = As<IBoundable>();
            // Types without a displayFlags attribute never show the box, and m_visible stays
            // false.
            m_renderBoxMeta = domObject.Type.GetAttribute("displayFlags");
            if (m_renderBoxMeta != null)
            {
                // The box is shown only when the RenderBoundingBox bit is set in displayFlags.
                m_visible = !((int)domObject.GetAttribute(m_renderBoxMeta) & (int)RenderFlags.BaseRenderFlag.RenderBoundingBox).Equals(0);
                m_customWireColor = RenderCustomWireFrame.TryGetTypeWireColor(domObject, out m_wireColor);
            }
            return m_boundable != null;
        }

        /// <summary>
        ///  Traverses the render object with the specified action</summary>
        /// <param name="graphPath">Path of nodes leading to the node being traversed (including the
        /// node being traversed)</param>
        /// <param name="renderAction">Rendering action</param>
        /// <param name="camera">The current camera</param>
        /// <param name="traverseList">List of traverse nodes for later sorting and rendering</param>
        /// <returns>True iff the action should terminate traversal</returns>
        /// <remarks>Typically, node remains unchanged. This method can be overridden to inject new
        /// components into the scene graph, e.g., to traverse lights</remarks>
        public override TraverseState Traverse(Stack<SceneNode> graphPath, IRenderAction renderAction, Camera camera, ICollection<TraverseNode> traverseList)
        {
            // Hidden boxes add no traverse node, so Render is never called for them.
            if (!m_visible)
                return renderAction.TraverseState;

            RenderState state = renderAction.RenderState;
            // Works on a copy so the wireframe mode doesn't leak into the shared state used by
            // siblings.
            RenderState clone = new RenderState(state);
            clone.RenderMode = RenderMode.Wireframe;
            clone.InheritState = RenderMode.ShowSelected;
            if (m_customWireColor)
            {
                clone.WireframeColor = m_wireColor;
            }
            TraverseNode next = renderAction.GetUnusedNode();
            // The node is queued with the current top matrix, and Render applies it later.
            next.Init(renderAction.RenderObject, renderAction.TopMatrix, graphPath, clone);
            traverseList.Add(next);
            return renderAction.TraverseState;
        }

        /// <summary>
        /// Renders an IBoundable as a bounding box.</summary>
        /// <param name="graphPath">The path from the graph root to this node (inclusive)</param>
        /// <param name="state">The current render state</param>
        /// <param name="action">Action to perform</param>
        /// <param name="camera">The current camera</param>
        protected override void Render(
            SceneNode[] graphPath,
            RenderState state, 
            IRenderAction action,
            Camera camera)
        {
            Box box = m_boundable.BoundingBox;
            // The box is drawn as a unit cube centred on the middle of the box; for example min
            // (0,0,0), max (2,4,6) gives centre (1,2,3) and scale (2,4,6).
            Vec3F offset = (box.Min + box.Max) / 2;

            // Calculate the length in each dimension
            float xLength = box.Max.X - box.Min.X;
            float yLength = box.Max.Y - box.Min.Y;
            float zLength = box.Max.Z - box.Min.Z;

            Gl.glPushMatrix();
            Util3D.glMultMatrixf(action.TopMatrix);

            // The inner push keeps the translate and scale from reaching the outer transform.
            Gl.glPushMatrix();
            Gl.glTranslatef(offset.X, offset.Y, offset.Z);

            Gl.glScalef(xLength, yLength, zLength);

            Util3D.DrawCube(1, Util3D.RenderStyle.Wireframe);
            Gl.glPopMatrix();

            Gl.glPopMatrix();

        }

        /// <summary>
        /// Gets dependency types that must be traversed before this rendering component</summary>
        /// <returns>Dependency types that must be traversed before this rendering component</returns>
        /// <remarks>Traversal ordering involves partitioning the traversal list into buckets in
        /// an ordering that guarantees that this type is traversed after all types in the
        /// dependency list have been traversed. Within each bucket, objects must be sorted via
        /// the Sort method</remarks>
        public override System.Type[] GetDependencies()
        {
            // No dependencies, so traversal order puts no limits on this renderer.
            return new System.Type[]{};
        }

        protected override void OnAttributeChanged(AttributeEventArgs e)
        {
            // Keeps visibility in step with the flag bit when displayFlags is edited after attach.
            if (e.MetaAttribute.Name == "displayFlags")
            {
                m_visible = !((int)e.NewValue & (int)RenderFlags.BaseRenderFlag.RenderBoundingBox).Equals(0);
            }
        }

        private IBoundable m_boundable;
        private bool m_visible;
        private DomMetaAttribute m_renderBoxMeta;
        private Vec4F m_wireColor;
        private bool m_customWireColor;
    }
}
