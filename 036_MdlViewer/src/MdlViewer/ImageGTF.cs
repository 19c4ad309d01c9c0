using OpenTK.Graphics.OpenGL;

namespace TextureLoaders
{
    /// <summary>
    /// Stand-in for the console (.gtf) texture loader: the format's reader is absent, so a .gtf
    /// texture loads as no texture (handle 0) and the view binds its stock fallback texture.
    /// </summary>
    static class ImageGTF
    {
        public static void LoadFromDisk(string filename, out uint textureHandle, out TextureTarget dimension)
        {
            textureHandle = 0;
            dimension = TextureTarget.Texture2D;
        }
    }
}
