using Pridaren.Graphics;

namespace Pridaren.Dom.Rendering
{
    /// <summary>A render object met while traversing the scene graph, with the state to draw it in</summary>
    public partial class TraverseNode
    {
        /// <summary>Gets or sets the state (render mode) the node is drawn with</summary>
        public RenderState RenderState { get; set; }
    }
}
