using System;

namespace Pridaren.Graphics
{
    /// <summary>
    /// How a render object is drawn: flags that combine (Solid | Textured | Lit ...) and that the
    /// render gatherer sorts objects by. Several names stand for one flag (Solid, Smooth, Fill,
    /// Shaded, Face; Wireframe, Edge; Lit, EnableLighting; CullBackFace, BackFaceCull, BackFaceCulling; ...). The low
    /// flags fit the numbers the files use: 98 (wireframe highlight in its colour, over the
    /// depth buffer), 272 (translucent solid colour), 290 (translucent coloured wireframe).
    /// </summary>
    [Flags]
    public enum RenderMode : long
    {
        None = 0,
        Solid = 1L << 0,
        Smooth = Solid,
        Fill = Solid,
        Shaded = Solid,
        SmoothShaded = Solid,
        Wireframe = 1L << 1,
        Outline = 1L << 2,
        Lit = 1L << 3,
        EnableLighting = Lit,
        SolidColor = 1L << 4,
        WireframeColor = 1L << 5,
        DisableZBuffer = 1L << 6,
        IgnoreZBuffer = DisableZBuffer,
        Textured = 1L << 7,
        Alpha = 1L << 8,
        CullBackFace = 1L << 9,
        BackFaceCull = CullBackFace,
        BackFaceCulling = CullBackFace,
        DisableZBufferWrite = 1L << 10,
        ClearZBuffer = 1L << 11,
        DepthTest = 1L << 12,
        DoubleSided = 1L << 13,
        ShowSelected = 1L << 14,
        ShowManipulators = 1L << 15,
        ShowAnnotations = 1L << 16,
        Edge = Wireframe,
        Face = Solid,
        Vertex = 1L << 19,
        VertexColor = 1L << 20,
        WireframeOnShaded = 1L << 21,
        Selected = 1L << 22,
        Highlight = 1L << 23,
        DoShading = 1L << 24,
        ColourBlended = 1L << 25,
        TextureWithAlpha = 1L << 26,
        TextureMapping = 1L << 27,
        Textures = 1L << 28,
        Culling = 1L << 29,
        FrontFaceCulling = 1L << 30,
        DepthWrite = 1L << 31,
        Deferred = 1L << 32,
        UsingPatches = 1L << 33,
        RenderNurbs = 1L << 34,
        RenderSolid = 1L << 35,
        RenderWireframe = 1L << 36,
        Wire = 1L << 37,
        WireframeOverShadedWithHiddenLines = Wireframe | Solid | Outline
    }
}
