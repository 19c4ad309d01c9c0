using System.Collections.Generic;
using Pridaren.Graphics;
using Pridaren.VectorMath;

namespace Pridaren.Dom.Rendering
{
    /// <summary>
    /// One piece of work queued by a traversal: a render object, its local-to-world transform,
    /// the path to its node (the node first, the scene last) and the state to draw it with.
    /// </summary>
    public class TraverseNode
    {
        public TraverseNode()
        {
        }

        public TraverseNode(IRenderObject renderObject, Matrix4F transform, Stack<SceneNode> graphPath, RenderState renderState)
        {
            Init(renderObject, transform, graphPath, renderState);
        }

        public void Init(IRenderObject renderObject, Matrix4F transform, Stack<SceneNode> graphPath, RenderState renderState)
        {
            RenderObject = renderObject;
            Transform = new Matrix4F(transform);
            GraphPath = graphPath.ToArray();
            RenderState = renderState;
            WorldSpaceBoundingBox = null;
        }

        public IRenderObject RenderObject { get; private set; }
        public Matrix4F Transform { get; private set; }
        public SceneNode[] GraphPath { get; private set; }
        public RenderState RenderState { get; set; }

        /// <summary>The world-space bounds of what the node draws, where its render object gives them; else null.</summary>
        public Box WorldSpaceBoundingBox { get; set; }
    }
}
