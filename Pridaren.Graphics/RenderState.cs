namespace Pridaren.Graphics
{
    /// <summary>The state a render object is drawn with (its render mode); copied down the scene graph</summary>
    public partial class RenderState
    {
        public RenderState()
        {
        }

        /// <summary>Makes a copy of another state</summary>
        public RenderState(RenderState other)
        {
            RenderMode = other.RenderMode;
        }

        /// <summary>Gets or sets how the object is drawn</summary>
        public RenderMode RenderMode { get; set; }
    }
}
