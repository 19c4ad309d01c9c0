using System.Collections.Generic;
using Pridaren.Graphics;
using Pridaren.VectorMath;

namespace Pridaren.Dom.Rendering
{
    /// <summary>
    /// A pass over the scene graph (drawing or picking). While a node is traversed it gives the
    /// node's render object, the current local-to-world matrix (TopMatrix), render state and
    /// default traverse state.
    /// </summary>
    public interface IRenderAction
    {
        IRenderObject RenderObject { get; }
        Matrix4F TopMatrix { get; }
        RenderState RenderState { get; }
        TraverseState TraverseState { get; }
        RenderStateGuardian RenderStateGuardian { get; }
        int ViewportWidth { get; set; }
        int ViewportHeight { get; set; }

        /// <summary>A traverse node to fill and queue (a new one each time).</summary>
        TraverseNode GetUnusedNode();

        /// <summary>Pushes matrix; with multiply, the new top is matrix * the old top, else matrix itself.</summary>
        void PushMatrix(Matrix4F matrix, bool multiply);
        void PopMatrix();

        /// <summary>Gets a matrix of the stack by depth: 0 is TopMatrix, 1 the one below it, ...</summary>
        Matrix4F GetMatrixAt(int index);

        /// <summary>Traverses the subgraph at node under the given parent transform, queueing into traverseList.</summary>
        void TraverseSubGraph(Camera camera, ICollection<TraverseNode> traverseList, SceneNode node, Matrix4F parentTransform);

        /// <summary>Takes the other action's viewport size.</summary>
        void Set(IRenderAction other);

        /// <summary>Traverses the scene and gives the nodes it queued.</summary>
        ICollection<TraverseNode> BuildTraverseList(Camera camera, Scene scene);

        /// <summary>Traverses the scene, then draws (or picks) what was queued.</summary>
        void Dispatch(Scene scene, Camera camera);
    }

    /// <summary>An action that picks; it dispatches IRenderPick objects to PickDispatch.</summary>
    public interface IPickAction : IRenderAction
    {
    }
}
