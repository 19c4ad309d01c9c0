/*
 * Caches OpenGL textures by filename and keeps their GL names until ClearContent deletes them and
 * empties the cache. Load chooses a loader from the filename and drops the result on a GL error.
 * It gives 2D textures linear filtering, repeat wrapping and the current LOD bias, then records
 * the name and target. CreateBitmap and GetTextureInfo read back level 0 of a cached 2D texture,
 * either as a bitmap or as size, mip and DXT format details. SetTexBias changes the bias on
 * everything already loaded. Methods that call GL need a current context and can leave a different
 * texture bound.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using TextureLoaders;

namespace MdlViewer
{
    public class TextureManager
    {
        public struct TextureInfo
        {
            public uint name;
            public OpenTK.Graphics.OpenGL.TextureTarget target;
        }

        /// <summary>
        /// Keyed by the exact string given to Load, so different spellings of one file load
        /// separate textures.
        /// </summary>
        public Dictionary<string, TextureInfo> m_textures;
        public int m_texBias;

        public TextureManager ()
        {
            m_textures = new Dictionary<string, TextureInfo> ();
        }

        public void ClearContent ()
        {
            foreach (KeyValuePair <string, TextureInfo> entry in m_textures)
            {
                uint[] name = new uint[1];
                name[0] = entry.Value.name;

                // Zero is not a texture name; Load still caches 0 when a loader yields no texture
                // without raising a GL error.
                if (name[0] > 0)
                {
                    GL.DeleteTextures (1, name);
                }
            }

            m_textures.Clear ();
        }

        /// <summary>
        /// m_curPathname must be set before this is called. When it contains ".hem" after its first
        /// character, the filename is returned unchanged. Otherwise TexFolderBase is prefixed by
        /// plain concatenation, so it needs its own trailing separator.
        /// </summary>
        public string PathnameFromFilename (string filename)
        {
            if (Settings.m_curPathname.IndexOf (".hem") > 0)
            {
                return filename;
            }

            return Settings.TexFolderBase + filename;
        }

        public uint Load (string filename)
        {
            // A repeat call returns the cached name, including a cached 0, without touching GL.
            if (m_textures.ContainsKey (filename))
            {
                return m_textures[filename].name;
            }

            uint name;
            OpenTK.Graphics.OpenGL.TextureTarget target;
            // The extension tests are substring searches made in this order, so "a.het.dds" goes
            // to the HET loader and anything unmatched goes to the DDS loader.
            if (filename.IndexOf (".het") >= 0)
            {
                TextureLoaders.ImageHET.LoadFromDisk (filename, out name, out target);
            }
            else if (filename.IndexOf (".gtf") >= 0)
            {
                TextureLoaders.ImageGTF.LoadFromDisk (filename, out name, out target);
            }
            else
            {
                TextureLoaders.ImageDDS.LoadFromDisk (filename, out name, out target);
            }

            // GetError reports the oldest pending flag, which may come from an earlier GL call.
            // Any error deletes the new texture and returns 0 without caching, so a later call
            // retries the file.
            ErrorCode error = GL.GetError ();
            if (error != ErrorCode.NoError)
            {
                if (name != 0)
                {
                    GL.DeleteTextures (1, new uint[] { name });
                }
                return 0;
            }

            // Only 2D textures get filtering, wrap and bias state; other targets keep the driver
            // defaults.
            if (name != 0 && target == OpenTK.Graphics.OpenGL.TextureTarget.Texture2D)
            {
                GL.BindTexture (OpenTK.Graphics.OpenGL.TextureTarget.Texture2D, name);

                GL.TexParameter (OpenTK.Graphics.OpenGL.TextureTarget.Texture2D, OpenTK.Graphics.OpenGL.TextureParameterName.TextureMagFilter, (int)OpenTK.Graphics.OpenGL.TextureMagFilter.Linear);

                // Did this because of DXT image wonkiness.
                GL.TexParameter (OpenTK.Graphics.OpenGL.TextureTarget.Texture2D, OpenTK.Graphics.OpenGL.TextureParameterName.TextureWrapR, (int)TextureWrapMode.Repeat);
                GL.TexParameter (OpenTK.Graphics.OpenGL.TextureTarget.Texture2D, OpenTK.Graphics.OpenGL.TextureParameterName.TextureWrapS, (int)TextureWrapMode.Repeat);

                GL.TexParameter (OpenTK.Graphics.OpenGL.TextureTarget.Texture2D, OpenTK.Graphics.OpenGL.TextureParameterName.TextureLodBias, m_texBias);

                int mipByte = 0;
                // A max level of 0 means a base image only, where a mipmapped minification filter
                // would leave the texture incomplete. GL's default max level is 1000, which
                // selects the mipmap filter.
                GL.GetTexParameter (OpenTK.Graphics.OpenGL.TextureTarget.Texture2D, GetTextureParameter.TextureMaxLevel, out mipByte);
                if (mipByte == 0)
                {
                    GL.TexParameter (target, OpenTK.Graphics.OpenGL.TextureParameterName.TextureMinFilter, (int)OpenTK.Graphics.OpenGL.TextureMinFilter.Linear);
                }
                else
                {
                    GL.TexParameter (target, OpenTK.Graphics.OpenGL.TextureParameterName.TextureMinFilter, (int)OpenTK.Graphics.OpenGL.TextureMinFilter.LinearMipmapLinear);
                }
            }

            TextureInfo textureInfo = new TextureInfo ();
            textureInfo.name = name;
            textureInfo.target = target;

            m_textures[filename] = textureInfo;

            return name;
        }

        /// <summary>
        /// Returns null for a filename with no cache entry, such as one that failed to load, and
        /// never builds the alpha view.
        /// </summary>
        public Bitmap CreateBitmap (string filename)
        {
            TextureInfo textureInfo;
            if (m_textures.TryGetValue (filename, out textureInfo))
            {
                return CreateBitmap (textureInfo, false);
            }

            return null;
        }

        /// <summary>
        /// Reads level 0 straight into the locked bitmap as BGRA bytes, which matches
        /// Format32bppArgb's byte order on little-endian machines; a non-2D target or a zero size
        /// returns null.
        /// </summary>
        public Bitmap CreateBitmap (TextureInfo textureInfo, bool buildAlpha)
        {
            if (textureInfo.target != OpenTK.Graphics.OpenGL.TextureTarget.Texture2D)
            {
                return null;
            }

            GL.BindTexture (OpenTK.Graphics.OpenGL.TextureTarget.Texture2D, textureInfo.name);

            int width;
            GL.GetTexLevelParameter (OpenTK.Graphics.OpenGL.TextureTarget.Texture2D, 0, GetTextureParameter.TextureWidth, out width);

            int height;
            GL.GetTexLevelParameter (OpenTK.Graphics.OpenGL.TextureTarget.Texture2D, 0, GetTextureParameter.TextureHeight, out height);

            if (width > 0 && height > 0)
            {
                Bitmap bitmap = new Bitmap (width, height);
                BitmapData data = bitmap.LockBits (new System.Drawing.Rectangle (0, 0, width, height), ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                GL.GetTexImage (OpenTK.Graphics.OpenGL.TextureTarget.Texture2D, 0, OpenTK.Graphics.OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, data.Scan0);

                if (buildAlpha)
                {
                    IntPtr dataScan0 = data.Scan0;

                    int numBytes = data.Stride * bitmap.Height;
                    byte[] bytesArray = new byte[numBytes];

                    Marshal.Copy (dataScan0, bytesArray, 0, numBytes);

                    // Copies each pixel's alpha byte into blue, green and red and makes the pixel
                    // opaque: a pixel with alpha 128 becomes grey 128 at full opacity.
                    for (int i = 0; i < bytesArray.Length / 4; ++i)
                    {
                        bytesArray[i * 4 + 0] = bytesArray[i * 4 + 3];
                        bytesArray[i * 4 + 1] = bytesArray[i * 4 + 3];
                        bytesArray[i * 4 + 2] = bytesArray[i * 4 + 3];
                        bytesArray[i * 4 + 3] = 255;
                    }

                    Marshal.Copy (bytesArray, 0, dataScan0, numBytes);
                }

                bitmap.UnlockBits (data);
                return bitmap;
            }

            return null;
        }

        public bool GetTextureInfo (TextureInfo textureInfo, out string format, out int width, out int height, out int numMips)
        {
            if (textureInfo.target != OpenTK.Graphics.OpenGL.TextureTarget.Texture2D)
            {
                width = 0;
                height = 0;
                numMips = 0;
                format = "";
                return false;
            }

            GL.BindTexture (OpenTK.Graphics.OpenGL.TextureTarget.Texture2D, textureInfo.name);

            int internalFormat;
            GL.GetTexLevelParameter (OpenTK.Graphics.OpenGL.TextureTarget.Texture2D, 0, GetTextureParameter.TextureInternalFormat, out internalFormat);

            GL.GetTexLevelParameter (OpenTK.Graphics.OpenGL.TextureTarget.Texture2D, 0, GetTextureParameter.TextureWidth, out width);
            GL.GetTexLevelParameter (OpenTK.Graphics.OpenGL.TextureTarget.Texture2D, 0, GetTextureParameter.TextureHeight, out height);
            // numMips is the TextureMaxLevel setting, not a count of stored levels; a base-only
            // texture with max level 0 reports 0.
            GL.GetTexParameter (OpenTK.Graphics.OpenGL.TextureTarget.Texture2D, GetTextureParameter.TextureMaxLevel, out numMips);

            // The cast only serves the comparison; uncompressed and other compressed formats fall
            // to "other".
            switch ((OpenTK.Graphics.OpenGL.ExtTextureCompressionS3tc)internalFormat)
            {
                case OpenTK.Graphics.OpenGL.ExtTextureCompressionS3tc.CompressedRgbS3tcDxt1Ext:
                    format = "DXT1";
                    break;

                case OpenTK.Graphics.OpenGL.ExtTextureCompressionS3tc.CompressedRgbaS3tcDxt1Ext:
                    format = "DXT1a";
                    break;

                case OpenTK.Graphics.OpenGL.ExtTextureCompressionS3tc.CompressedRgbaS3tcDxt3Ext:
                    format = "DXT3";
                    break;

                case OpenTK.Graphics.OpenGL.ExtTextureCompressionS3tc.CompressedRgbaS3tcDxt5Ext:
                    format = "DXT5";
                    break;

                default:
                    format = "other";
                    break;
            }

            return true;
        }
        
        /// <summary>
        /// Stores bias for later loads and reapplies it to every cached entry through that entry's
        /// own target, whether 2D or not.
        /// </summary>
        public void SetTexBias (int bias)
        {
            m_texBias = bias;

            foreach (TextureInfo textureInfo in m_textures.Values)
            {
                GL.BindTexture (textureInfo.target, textureInfo.name);
                GL.TexParameter (textureInfo.target, OpenTK.Graphics.OpenGL.TextureParameterName.TextureLodBias, bias);
            }
        }
    }
}
