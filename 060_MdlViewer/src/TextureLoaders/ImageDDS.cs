using System.IO;
using OpenTK.Graphics.OpenGL;
using Pfim;

namespace TextureLoaders
{
    /// <summary>
    /// Loads a DDS file into a new 2D texture, decoded to plain pixels by Pfim.
    /// </summary>
    static class ImageDDS
    {
        /// <summary>
        /// Leaves textureHandle at the default texture if the file is missing or can't be decoded;
        /// otherwise the new texture stays bound.
        /// </summary>
        public static void LoadFromDisk(string filename, out uint textureHandle, out TextureTarget dimension)
        {
            textureHandle = TextureLoaderParameters.OpenGLDefaultTexture;
            dimension = TextureTarget.Texture2D;

            if (!File.Exists(filename))
                return;

            IImage image;
            try { image = Pfim.Pfim.FromFile(filename); }
            catch (System.Exception) { return; }

            PixelFormat format;
            switch (image.Format)
            {
                case ImageFormat.Rgba32: format = PixelFormat.Bgra; break;
                case ImageFormat.Rgb24: format = PixelFormat.Bgr; break;
                default: return;
            }

            GL.GenTextures(1, out textureHandle);
            GL.BindTexture(TextureTarget.Texture2D, textureHandle);
            GL.PixelStore(PixelStoreParameter.UnpackAlignment, 1);
            GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba8, image.Width, image.Height, 0,
                format, PixelType.UnsignedByte, image.Data);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureBaseLevel, 0);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMaxLevel, 0);
        }
    }
}
