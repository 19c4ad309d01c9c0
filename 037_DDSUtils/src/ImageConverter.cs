/*
 * Converts an image read from a stream into a System.Drawing bitmap. Pfim decodes the data, the
 * switch picks the matching GDI+ pixel format, and the decoded bytes are then copied into the
 * locked bitmap one row at a time.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace DDSUtils
{
    public class ImageConverter
    {
        public ImageConverter()
        {
        }

        /// <summary>
        /// Decodes a DDS (or TGA) image, its top mip level, into a new bitmap; the decoding is Pfim's.
        /// </summary>
        public static Bitmap Decompress(Stream stream)
        {
            using (Pfim.IImage image = Pfim.Pfim.FromStream(stream))
            {
                PixelFormat format;
                // Any layout without a GDI+ match throws here, before a bitmap is allocated.
                switch (image.Format)
                {
                    case Pfim.ImageFormat.Rgba32: format = PixelFormat.Format32bppArgb; break;
                    case Pfim.ImageFormat.Rgb24: format = PixelFormat.Format24bppRgb; break;
                    case Pfim.ImageFormat.R5g6b5: format = PixelFormat.Format16bppRgb565; break;
                    case Pfim.ImageFormat.R5g5b5: format = PixelFormat.Format16bppRgb555; break;
                    case Pfim.ImageFormat.R5g5b5a1: format = PixelFormat.Format16bppArgb1555; break;
                    case Pfim.ImageFormat.Rgb8: format = PixelFormat.Format8bppIndexed; break;
                    default: throw new NotSupportedException("DDS pixel format " + image.Format);
                }
                Bitmap bitmap = new Bitmap(image.Width, image.Height, format);
                // An indexed bitmap needs a palette, so a grey ramp makes each byte its own grey,
                // e.g. byte 128 shows as (128,128,128).
                if (format == PixelFormat.Format8bppIndexed)
                {
                    ColorPalette palette = bitmap.Palette;
                    for (int i = 0; i < 256; i++)
                        palette.Entries[i] = Color.FromArgb(i, i, i);
                    bitmap.Palette = palette;
                }
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.WriteOnly, format);
                // The two buffers may pad rows differently, so each row copies only the shorter
                // stride and stays inside both buffers.
                int rowBytes = Math.Min(image.Stride, data.Stride);
                for (int y = 0; y < image.Height; y++)
                    Marshal.Copy(image.Data, y * image.Stride, data.Scan0 + y * data.Stride, rowBytes);
                bitmap.UnlockBits(data);
                return bitmap;
            }
        }
    }
}
