using Pridaren.Graphics;

namespace Pridaren.Dom.Rendering
{
    /// <summary>Render modes that the renderers combine, under the names they use.</summary>
    public static class RenderModes
    {
        public const RenderMode DrawWireframe = RenderMode.Wireframe | RenderMode.WireframeColor;
        public const RenderMode DrawSelected = RenderMode.ShowSelected;
        public const RenderMode DrawSolidCull = RenderMode.Solid | RenderMode.Lit | RenderMode.CullBackFace;
    }
}
