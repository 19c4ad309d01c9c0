using System;

namespace Pridaren.Graphics
{
    /// <summary>
    /// How a node is drawn: fill style, lighting, depth and colour flags, and what the view shows.
    /// Several names stand for the same flag (Fill/Shaded/Smooth, Lit/EnableLighting, ...). The
    /// values fit the numbers the files use: 98 (wireframe highlight in its colour, over the
    /// depth buffer), 272 (translucent solid colour), 290 (translucent coloured wireframe).
    /// </summary>
    [Flags]
    public enum RenderMode
    {
        None = 0,
        Smooth = 1,
        Fill = Smooth,
        Shaded = Smooth,
        SmoothShaded = Smooth,
        Wireframe = 2,
        Outline = 4,
        Lit = 8,
        EnableLighting = Lit,
        SolidColor = 16,
        WireframeColor = 32,
        DisableZBuffer = 64,
        IgnoreZBuffer = DisableZBuffer,
        Textured = 128,
        Alpha = 256,
        CullBackFace = 512,
        BackFaceCull = CullBackFace,
        DisableZBufferWrite = 1024,
        ClearZBuffer = 2048,
        DepthTest = 4096,
        DoubleSided = 8192,
        ShowSelected = 16384,
        ShowManipulators = 32768,
        ShowAnnotations = 65536,
        WireframeOverShadedWithHiddenLines = Wireframe | Smooth | Outline
    }
}
