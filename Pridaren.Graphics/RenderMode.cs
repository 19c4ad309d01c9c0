using System;

namespace Pridaren.Graphics
{
    /// <summary>
    /// How a render object is drawn: flags that combine (Solid | Textured | Lit ...) and that the
    /// render gatherer sorts objects by.</summary>
    [Flags]
    public enum RenderMode : long
    {
        None = 0,
        Wireframe = 1L << 0,
        Solid = 1L << 1,
        Smooth = 1L << 2,
        Lit = 1L << 3,
        Textured = 1L << 4,
        Alpha = 1L << 5,
        Edge = 1L << 6,
        Face = 1L << 7,
        Vertex = 1L << 8,
        VertexColor = 1L << 9,
        SolidColor = 1L << 10,
        WireframeColor = 1L << 11,
        WireframeOnShaded = 1L << 12,
        Outline = 1L << 13,
        Shaded = 1L << 14,
        Selected = 1L << 15,
        Highlight = 1L << 16,
        DoShading = 1L << 17,
        ColourBlended = 1L << 18,
        TextureWithAlpha = 1L << 19,
        TextureMapping = 1L << 20,
        Textures = 1L << 21,
        Culling = 1L << 22,
        BackFaceCulling = 1L << 23,
        FrontFaceCulling = 1L << 24,
        DoubleSided = 1L << 25,
        DepthTest = 1L << 26,
        DepthWrite = 1L << 27,
        DisableZBuffer = 1L << 28,
        ClearZBuffer = 1L << 29,
        Deferred = 1L << 30,
        UsingPatches = 1L << 31,
        RenderNurbs = 1L << 32,
        RenderSolid = 1L << 33,
        RenderWireframe = 1L << 34,
        Wire = 1L << 35,
        ShowAnnotations = 1L << 36,
        ShowManipulators = 1L << 37,
    }
}
