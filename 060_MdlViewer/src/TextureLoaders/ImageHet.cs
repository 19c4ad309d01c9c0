/*
 * Loads a texture file whose 16-byte header holds four big-endian integers (width, height, a
 * channel count, a format code) and uploads the bytes after it into a new OpenGL 2D texture. The
 * format code picks raw RGBA or one of three S3TC block-compressed layouts, and each path copies
 * exactly the byte count its layout needs from offset 16. The handle and target come back through
 * out parameters; a missing file leaves the default texture handle.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using OpenTK.Graphics.OpenGL;

namespace TextureLoaders
{
    static class ImageHET
    {
        static void Swap(ref byte b1, ref byte b2)
        {
            byte temp = b1;
            b1 = b2;
            b2 = temp;
        }

        public static void LoadFromDisk(
            string filename,
            out uint textureHandle,
            out TextureTarget dimension)
        {
            // Set before any check so both out parameters are assigned even on the early return.
            textureHandle = TextureLoaderParameters.OpenGLDefaultTexture;
            dimension = TextureTarget.Texture2D;

            if (!File.Exists(filename))
            {
                return;
            }

            byte[] pixelData;

            byte[] filedata = LoadUtils.ReadAllBytes(filename);
            BinReader m_binreader = new BinReader(filedata, 0);

            int m_width = m_binreader.ReadInt();
            int m_height = m_binreader.ReadInt();
            int channels = m_binreader.ReadInt();
            int m_format = m_binreader.ReadInt();

            // Generated and bound before the format switch, so a format code outside 0 to 3 still
            // returns a new handle with no image uploaded.
            GL.GenTextures(1, out textureHandle);
            GL.BindTexture(TextureTarget.Texture2D, textureHandle);

            switch (m_format)
            {
                case 0:
                    // Four bytes per pixel, e.g. 4x4 gives 64 bytes.
                    pixelData = new byte[m_width * m_height * 4];
                    Array.Copy(filedata, 16, pixelData, 0, pixelData.Length);

                    GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba8, m_width, m_height, 0,
                        OpenTK.Graphics.OpenGL.PixelFormat.Rgba, PixelType.Byte, pixelData);
                    break;
                case 1:
                    // DXT1 stores 8 bytes per 4x4 block, half a byte per pixel: an 8x8 image gives
                    // 32 bytes.
                    pixelData = new byte[m_width * m_height / 2];
                    Array.Copy(filedata, 16, pixelData, 0, pixelData.Length);

                    GL.CompressedTexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.CompressedRgbaS3tcDxt1Ext, m_width, m_height, 0, pixelData.Length, pixelData);
                    break;
                case 2:
                    // DXT3 and DXT5 use 16-byte blocks, one byte per pixel.
                    pixelData = new byte[m_width * m_height];
                    Array.Copy(filedata, 16, pixelData, 0, pixelData.Length);

                    GL.CompressedTexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.CompressedRgbaS3tcDxt3Ext, m_width, m_height, 0, pixelData.Length, pixelData);
                    break;
                case 3:
                    pixelData = new byte[m_width * m_height];
                    Array.Copy(filedata, 16, pixelData, 0, pixelData.Length);

                    // Exchanges the two 8-byte halves of each 16-byte block, so the half stored
                    // second reaches GL first, where DXT5 keeps its alpha data.
                    for (int i = 0; i < pixelData.Length / 16; ++i)
                    {
                        Swap(ref pixelData[(i * 16) + 0], ref pixelData[(i * 16) + 8]);
                        Swap(ref pixelData[(i * 16) + 1], ref pixelData[(i * 16) + 9]);
                        Swap(ref pixelData[(i * 16) + 2], ref pixelData[(i * 16) + 10]);
                        Swap(ref pixelData[(i * 16) + 3], ref pixelData[(i * 16) + 11]);
                        Swap(ref pixelData[(i * 16) + 4], ref pixelData[(i * 16) + 12]);
                        Swap(ref pixelData[(i * 16) + 5], ref pixelData[(i * 16) + 13]);
                        Swap(ref pixelData[(i * 16) + 6], ref pixelData[(i * 16) + 14]);
                        Swap(ref pixelData[(i * 16) + 7], ref pixelData[(i * 16) + 15]);
                    }

                    GL.CompressedTexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.CompressedRgbaS3tcDxt5Ext, m_width, m_height, 0, pixelData.Length, pixelData);
                    break;
            }

            GL.Finish();
            // Limiting base and max level to 0 makes the single uploaded level a complete texture
            // without mipmaps.
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureBaseLevel, 0);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMaxLevel, 0);
        }
    }
}
