namespace Pridaren.Graphics.OpenGL
{
    /// <summary>What the OpenGL driver offers, and text at the raster position.</summary>
    public static class OpenGlCore
    {
        /// <summary>Vertex buffers are not used with the stand-in driver.</summary>
        public static bool VertexBuffersSupported { get { return false; } }

        /// <summary>
        /// Draws text at the current raster position. OpenTK has no font, so nothing is drawn:
        /// labels (object names, angles) do not show in the views.
        /// </summary>
        public static void DrawText(string text)
        {
        }
    }
}
