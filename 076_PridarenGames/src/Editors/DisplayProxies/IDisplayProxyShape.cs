using System.Collections.Generic;

using Pridaren.VectorMath;
using Pridaren.Graphics;

using Pridaren.Dom.Rendering;

namespace Pridaren.Games.Editors.DisplayProxies
{
    /// <summary>
    /// Shape drawn for an object, with its own render state, pivot, bounds and intersectable.
    /// </summary>
    public interface IDisplayProxyShape
    {
        RenderState RenderState { get; }
        Matrix4F LocalPivot { get; }

        Box CalculateBoundingBox();
        IIntersectable GetIntersectable();

        bool InitRender(SceneNode node);
        /// <summary>
        /// Traverse receives the bounding box along with the graph path and render action.
        /// </summary>
        TraverseState Traverse(Stack<SceneNode> graphPath, IRenderAction renderAction, ICollection<TraverseNode> traverseList, Box boundingBox);
        void Render(IRenderAction action, RenderState state);
    }
}
