/*
 * Tests that ImageConverter.Decompress reads a small DXT1 DDS file into a bitmap of the right size
 * and colour.
 */
using System.Drawing;
using System.IO;
using NUnit.Framework;

namespace DDSUtils.Tests
{
    public class ImageConverterTests
    {
        [Test]
        public void DecompressDecodesADxt1File()
        {
            using (FileStream fs = File.OpenRead(Path.Combine(TestContext.CurrentContext.TestDirectory, "red.dds")))
            {
                Bitmap image = ImageConverter.Decompress(fs);
                // The image is 8 by 4 pixels, and the pixel at (5, 2) must be pure red.
                Assert.AreEqual(new Size(8, 4), image.Size);
                Assert.AreEqual(Color.Red.ToArgb(), image.GetPixel(5, 2).ToArgb());
            }
        }
    }
}
