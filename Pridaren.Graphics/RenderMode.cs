using System;

namespace Pridaren.Graphics
{
    /// <summary>
    /// How a node is drawn: fill style, lighting, depth and colour flags, and what the view shows.
    /// Several names stand for the same flag (Fill/Shaded/Smooth, Lit/EnableLighting, ...).
    /// </summary>
    [Flags]
    public enum RenderMode
    {
        None = 0,
        Wireframe = 1 << 0,
        Smooth = 1 << 1,
        Fill = Smooth,
        Shaded = Smooth,
        SmoothShaded = Smooth,
        Lit = 1 << 2,
        EnableLighting = Lit,
        Textured = 1 << 3,
        Alpha = 1 << 4,
        SolidColor = 1 << 5,
        WireframeColor = 1 << 6,
        CullBackFace = 1 << 7,
        BackFaceCull = CullBackFace,
        DoubleSided = 1 << 8,
        DisableZBuffer = 1 << 9,
        IgnoreZBuffer = DisableZBuffer,
        DisableZBufferWrite = 1 << 10,
        ClearZBuffer = 1 << 11,
        DepthTest = 1 << 12,
        Outline = 1 << 13,
        ShowSelected = 1 << 14,
        ShowManipulators = 1 << 15,
        ShowAnnotations = 1 << 16,
        WireframeOverShadedWithHiddenLines = Wireframe | Smooth | Outline
    }
}
