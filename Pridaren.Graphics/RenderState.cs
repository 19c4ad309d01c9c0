using Pridaren.VectorMath;

namespace Pridaren.Graphics
{
    /// <summary>
    /// The state a node is drawn with: its render mode, colours, line width and texture.
    /// InheritState holds the mode flags that children take from this state; OverrideChildState
    /// the flags that replace the children's own.
    /// </summary>
    public class RenderState
    {
        public RenderState()
        {
            RenderMode = RenderMode.Smooth | RenderMode.Lit | RenderMode.DepthTest;
            InheritState = RenderMode.None;
            OverrideChildState = RenderMode.None;
            SolidColor = new Vec4F(1, 1, 1, 1);
            WireframeColor = new Vec4F(0, 0, 0, 1);
            LineThickness = 1;
        }

        public RenderState(RenderState other)
        {
            Init(other);
        }

        public void Init(RenderState other)
        {
            RenderMode = other.RenderMode;
            InheritState = other.InheritState;
            OverrideChildState = other.OverrideChildState;
            SolidColor = other.SolidColor;
            WireframeColor = other.WireframeColor;
            LineThickness = other.LineThickness;
            TextureName = other.TextureName;
        }

        public RenderMode RenderMode { get; set; }
        public RenderMode InheritState { get; set; }
        public RenderMode OverrideChildState { get; set; }
        public Vec4F SolidColor { get; set; }
        public Vec4F WireframeColor { get; set; }
        public float LineThickness { get; set; }
        public int TextureName { get; set; }

        /// <summary>
        /// Layers this state under the parent state: the parent's inherited flags are added,
        /// its overriding flags (and their colours) replace this state's.
        /// </summary>
        public void ComposeFrom(RenderState parent)
        {
            RenderMode mode = RenderMode | (parent.RenderMode & parent.InheritState);
            RenderMode = (mode & ~parent.OverrideChildState) | (parent.RenderMode & parent.OverrideChildState);
            if ((parent.OverrideChildState & RenderMode.SolidColor) != 0)
                SolidColor = parent.SolidColor;
            if ((parent.OverrideChildState & (RenderMode.Wireframe | RenderMode.WireframeColor)) != 0)
            {
                WireframeColor = parent.WireframeColor;
                LineThickness = parent.LineThickness;
            }
        }
    }
}
