using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Graphics;
using Pridaren.VectorMath;

namespace Pridaren.Games.Viewers
{
    /// <summary>
    /// Applies a renderable node's Transform to what is drawn below it: the traversal's matrix
    /// is multiplied by it before the node's other render objects and children, and restored
    /// after them. While EnableVFCull is on, a node whose bounds lie outside the view is left out.
    /// </summary>
    public class RenderTransform : RenderObject, ISetsLocalTransform
    {
        public static bool EnableVFCull = true;

        protected override bool CanAttach(DomObject domObject)
        {
            m_node = domObject.CreateInterface<IRenderableNode>();
            return m_node != null;
        }

        public override TraverseState Traverse(Stack<SceneNode> graphPath, IRenderAction action, Camera camera, ICollection<TraverseNode> traverseList)
        {
            if (!m_node.Visible)
                return TraverseState.Prune;
            if (EnableVFCull)
            {
                Box box = m_node.BoundingBox;
                if (box != null && !box.IsEmpty && !camera.Frustum.Contains(box.Transform(Matrix4F.Multiply(action.TopMatrix, camera.ViewMatrix))))
                    return TraverseState.Prune;
            }
            action.PushMatrix(m_node.Transform, true);
            m_pushed = true;
            return TraverseState.Continue;
        }

        public override TraverseState PostTraverse(Stack<SceneNode> graphPath, IRenderAction action, Camera camera, ICollection<TraverseNode> traverseList)
        {
            if (m_pushed)
                action.PopMatrix();
            m_pushed = false;
            return TraverseState.Continue;
        }

        private IRenderableNode m_node;
        private bool m_pushed;
    }
}
