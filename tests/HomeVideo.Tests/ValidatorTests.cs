/*
 * Runs the shared Validator instance over MP4 clips and checks what it reports. Each test calls
 * Init, then passes a file to AnalyseFile, which returns an empty string when the analysis
 * succeeds, and then reads the descriptor left in CurrentVideo. Padded copies of the header-only
 * clip.mp4 have known sizes, so the expected bit rate text can be worked out from size and
 * duration.
 */
using System.Globalization;
using System.IO;
using System.Threading;
using Home.Video;
using NUnit.Framework;

namespace HomeVideo.Tests
{
    [TestFixture]
    public class ValidatorTests
    {
        [Test]
        public void FlagsAVideoLargerThanTheMp4RulesAllow()
        {
            Assert.IsTrue(Validator.Instance.Init());
            // clip.mp4 holds only the headers of a 1920x1080 MP4 lasting 90 s.
            string clip = Path.Combine(TestContext.CurrentContext.TestDirectory, "clip.mp4");

            Assert.AreEqual("", Validator.Instance.AnalyseFile(clip));
            VideoDescriptor video = Validator.Instance.CurrentVideo;
            Assert.AreEqual(VideoDescriptor.Status.kInvalidProperties, video.VideoStatus);
            Assert.AreEqual(new[] { "The video must be no larger than 1280x720" }, video.GetProperty("Image Size").Errors);
            // The clip is headers only, so its size over 90 s is too small to show at two decimals
            // of Mbps.
            Assert.AreEqual("0.00 Mbps", video.GetProperty("Bit Rate").Value);
        }

        /// <summary>Writes clip.mp4 padded with zeros to the given size, under the given name</summary>
        private static string PaddedClip(int size, string name)
        {
            // The array fixes the copy's length, and bytes beyond clip.mp4's stay zero; CopyTo
            // throws if clip.mp4 is longer than size.
            byte[] data = new byte[size];
            File.ReadAllBytes(Path.Combine(TestContext.CurrentContext.TestDirectory, "clip.mp4")).CopyTo(data, 0);
            string clip = Path.Combine(TestContext.CurrentContext.WorkDirectory, name);
            File.WriteAllBytes(clip, data);
            return clip;
        }

        [Test]
        public void GivesTheBitRateOfAClipSizedInKilobytes()
        {
            Assert.IsTrue(Validator.Instance.Init());
            // clip.mp4 padded with zeros to 1500 kB: 12 megabits over its 90 s.
            string clip = PaddedClip(1500000, "clip1500kB.mp4");

            Assert.AreEqual("", Validator.Instance.AnalyseFile(clip));
            // 1,500,000 bytes × 8 = 12,000,000 bits, and over 90 s that is 133,333 bit/s, shown as
            // 0.13 Mbps.
            Assert.AreEqual("0.13 Mbps", Validator.Instance.CurrentVideo.GetProperty("Bit Rate").Value);
        }

        [Test]
        public void GivesTheBitRateOfAFractionalSizeWhereTheDecimalSeparatorIsAComma()
        {
            Assert.IsTrue(Validator.Instance.Init());
            // clip.mp4 padded with zeros to 2.5 MB: 20 megabits over its 90 s, under 8 Mbps.
            string clip = PaddedClip(2500000, "clip2.5MB.mp4");

            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Only AnalyseFile runs under de-DE, whose decimal separator is a comma. The finally
            // block puts the old culture back even if the call throws, so the assertions below and
            // later tests run under the usual culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.AreEqual("", Validator.Instance.AnalyseFile(clip));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            VideoProperty bitRate = Validator.Instance.CurrentVideo.GetProperty("Bit Rate");
            // 2,500,000 bytes × 8 = 20,000,000 bits over 90 s gives 222,222 bit/s, so the expected
            // text is 0.22 Mbps with a point, and no warning is expected.
            Assert.AreEqual("0.22 Mbps", bitRate.Value);
            Assert.IsEmpty(bitRate.Warnings);
        }
    }
}
