using System.IO;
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
            Assert.AreEqual("0.00 Mbps", video.GetProperty("Bit Rate").Value);
        }
    }
}
