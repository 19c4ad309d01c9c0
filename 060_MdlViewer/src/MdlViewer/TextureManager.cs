/*
 * Loads texture files into OpenGL textures, caches them by file name and reads them back for
 * display. Load picks a loader from the file name and sets filtering and wrapping on 2D results.
 * It records the name and target whether or not loading worked, and ClearContent deletes the
 * stored textures and empties the cache. CreateBitmap and GetTextureInfo take a cached entry, bind
 * it and query the driver for pixels, size, mip setting and compression; bound textures stay bound
 * to the 2D target afterwards.
 */
using System;
using System.Collections.Generic;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace MdlViewer
{
    public class TextureManager
    {
        /// <summary>
        /// Texture name (0 when loading produced none) and the target the loader reported.
        /// </summary>
        public struct TextureInfo
        {
            public UInt32 name;
            public TextureTarget target;
        }

        /// <summary>
        /// Keyed by the exact string passed to Load, so different spellings of one path load
        /// separately.
        /// </summary>
        public Dictionary<string, TextureInfo> m_textures;

        public TextureManager()
        {
            m_textures = new Dictionary<string, TextureInfo>();
        }

        /// <summary>
        /// Names of 0 are skipped when deleting because they refer to no texture.
        /// </summary>
        public void ClearContent()
        {
            foreach(KeyValuePair<string, TextureInfo> kvp in m_textures)
            {
                UInt32[] names = { kvp.Value.name };
                if(names[0] > 0)
                {
                    GL.DeleteTextures(1, names);
                }
            }
            m_textures.Clear();
        }

        /// <summary>
        /// A repeat call returns the cached name, including 0 for a file that failed before, so a
        /// failed file is not retried until ClearContent.
        /// </summary>
        public UInt32 Load(string filename)
        {
            if(m_textures.ContainsKey(filename))
            {
                return (UInt32)m_textures[filename].name;
            }

            UInt32 id;
            TextureTarget ttarget;

            // Any name containing ".het", not only one ending with it, goes to the HET loader;
            // everything else goes to the DDS loader.
            if(filename.IndexOf(".het") >= 0)
                TextureLoaders.ImageHET.LoadFromDisk(filename, out id, out ttarget);
            else
                TextureLoaders.ImageDDS.LoadFromDisk(filename, out id, out ttarget);

            // Only a nonzero 2D texture is configured. Any other result, a non-2D target included,
            // is logged as an error but still cached below.
            if(id != 0 && ttarget == TextureTarget.Texture2D)
            {
                GL.BindTexture(TextureTarget.Texture2D, id);
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMinFilter.Linear);
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapR, (int)TextureWrapMode.Repeat);
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.Repeat);

                int texMips;
                // A max level of 0 leaves only the base level, so a non-mipmapped minification
                // filter is chosen; otherwise filtering blends across mip levels.
                GL.GetTexParameter(TextureTarget.Texture2D, GetTextureParameter.TextureMaxLevelSgis, out texMips);
                if (texMips == 0)
                {
                    GL.TexParameter(ttarget, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
                }
                else
                {
                    GL.TexParameter(ttarget, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.LinearMipmapLinear);
                }
            }
            else
            {
                Program.m_mainForm.Log("error loading " + filename + "\n");
            }

            TextureInfo info = new TextureInfo();
            info.name = id;
            info.target = ttarget;
            m_textures[filename] = info;
            return id;
        }

        /// <summary>
        /// Looks only in the cache and returns null for an unknown name; never builds the alpha
        /// view.
        /// </summary>
        public Bitmap CreateBitmap(string filename)
        {
            TextureInfo info;
            if(m_textures.TryGetValue(filename, out info))
            {
                return CreateBitmap(info, false);
            }
            return null;
        }

        /// <summary>
        /// Returns null for a non-2D texture or a zero-sized level 0. Level 0 is read as BGRA bytes
        /// straight into the locked bitmap, matching Format32bppArgb's byte order in memory.
        /// </summary>
        public Bitmap CreateBitmap(TextureInfo textureInfo, bool buildAlpha)
        {
            if(textureInfo.target != TextureTarget.Texture2D)
            {
                return null;
            }

            GL.BindTexture(TextureTarget.Texture2D, textureInfo.name);
            
            int width;
            GL.GetTexLevelParameter(TextureTarget.Texture2D, 0, GetTextureParameter.TextureWidth, out width);

            int height;
            GL.GetTexLevelParameter(TextureTarget.Texture2D, 0, GetTextureParameter.TextureHeight, out height);

            if(width > 0 && height > 0)
            {
                Bitmap bmp = new Bitmap(width, height);
                BitmapData data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                GL.GetTexImage(TextureTarget.Texture2D, 0, OpenTK.Graphics.OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, data.Scan0);

                // Copies each pixel's alpha into its blue, green and red and makes it opaque,
                // giving a grey image of the alpha channel; alpha 128 becomes (128,128,128,255).
                if (buildAlpha)
                {
                    IntPtr scan0 = data.Scan0;
                    // For 32-bit pixels the stride is width times 4, so the loop visits every
                    // pixel.
                    int bufSize = data.Stride * bmp.Height;
                    byte[] pixels = new byte[bufSize];
                    Marshal.Copy(scan0, pixels, 0, bufSize);

                    for(int i = 0; i < pixels.Length / 4; ++i)
                    {
                        pixels[i*4] = pixels[i*4 + 3];
                        pixels[i*4 + 1] = pixels[i*4 + 3];
                        pixels[i*4 + 2] = pixels[i*4 + 3];
                        pixels[i*4 + 3] = 255;
                    }

                    Marshal.Copy(pixels, 0, scan0, bufSize);
                }

                bmp.UnlockBits(data);
                
                return bmp;
            }
            return null;
        }

        /// <summary>
        /// Returns false with zeroed outputs and an empty format for non-2D textures. numMips is
        /// the max mip level setting, and any format other than the four S3TC ones is reported as
        /// "other".
        /// </summary>
        public bool GetTextureInfo(TextureInfo textureInfo, out string format, out int width, out int height, out int numMips)
        {
            if(textureInfo.target != TextureTarget.Texture2D)
            {
                width = 0;
                height = 0;
                numMips = 0;
                format = "";
                return false;
            }

            GL.BindTexture(TextureTarget.Texture2D, textureInfo.name);
            int internalFormat;
            GL.GetTexLevelParameter(TextureTarget.Texture2D, 0, GetTextureParameter.TextureInternalFormat, out internalFormat);
            GL.GetTexLevelParameter(TextureTarget.Texture2D, 0, GetTextureParameter.TextureWidth, out width);
            GL.GetTexLevelParameter(TextureTarget.Texture2D, 0, GetTextureParameter.TextureHeight, out height);
            GL.GetTexParameter(TextureTarget.Texture2D, GetTextureParameter.TextureMaxLevelSgis, out numMips);
            switch((ExtTextureCompressionS3tc)internalFormat)
            {
                case ExtTextureCompressionS3tc.CompressedRgbS3tcDxt1Ext:
                    format = "DXT1";
                    break;
                case ExtTextureCompressionS3tc.CompressedRgbaS3tcDxt1Ext:
                    format = "DXT1a";
                    break;
                case ExtTextureCompressionS3tc.CompressedRgbaS3tcDxt3Ext:
                    format = "DXT3";
                    break;
                case ExtTextureCompressionS3tc.CompressedRgbaS3tcDxt5Ext:
                    format = "DXT5";
                    break;
                default:
                    format = "other";
                    break;
            }
            return true;
        }
    }
}
