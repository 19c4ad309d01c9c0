/*
 * Tests the SoundFile class by building in-memory 16-bit PCM sine waves and putting them through
 * saving and loading (wav, aif, vag, xvag), compressing and decompressing, resampling to a block
 * size, unclipping and filtering. Each test gets a fresh temporary folder from SetUp, and TearDown
 * deletes it recursively. Lossy paths are checked with Rms against the source samples, and level
 * changes are checked with Peak.
 */
using System;
using System.IO;
using NUnit.Framework;
using SoundFiles;

namespace SoundFiles.Tests
{
    public class SoundFileTests
    {
        string m_dir;

        [SetUp]
        public void SetUp()
        {
            m_dir = Path.Combine(Path.GetTempPath(), "soundfiles-" + Guid.NewGuid());
            Directory.CreateDirectory(m_dir);
        }

        [TearDown]
        public void TearDown()
        {
            Directory.Delete(m_dir, true);
        }

        /// <summary>
        /// Builds mono 16-bit samples, two bytes per frame in host byte order, with a step of 0.05
        /// radians per frame; a period is about 126 frames. For example, Sine(2000, 12000) gives
        /// 4000 bytes that peak near ±12000.
        /// </summary>
        static byte[] Sine(int frames, double amplitude)
        {
            var data = new byte[frames * 2];
            for (var i = 0; i < frames; i++)
                BitConverter.GetBytes((short)(amplitude * Math.Sin(i * 0.05))).CopyTo(data, i * 2);
            return data;
        }

        /// <summary>
        /// Root-mean-square difference per sample, counted over the length of a; b must be at least
        /// as long as a.
        /// </summary>
        static double Rms(byte[] a, byte[] b)
        {
            double sum = 0;
            for (var i = 0; i < a.Length / 2; i++)
                sum += Math.Pow(BitConverter.ToInt16(a, i * 2) - BitConverter.ToInt16(b, i * 2), 2);
            return Math.Sqrt(sum / (a.Length / 2));
        }

        [TestCase("a.wav")]
        [TestCase("a.aif")]
        public void SavedFileLoadsWithItsSamplesAndLoop(string name)
        {
            var pcm = Sine(2000, 12000);
            var path = Path.Combine(m_dir, name);
            // The channels are passed as separate byte arrays, so this file has 2 channels of 2000
            // frames each.
            using (var sf = new SoundFile(new[] { pcm, Sine(2000, 3000) }, 22050, Codec.PCM))
            {
                sf.SetLoop(280, 1400);
                sf.Save(path);
            }
            using (var sf = new SoundFile(path))
            {
                Assert.AreEqual(new[] { 2, 2000, 22050, 280, 1400 }, new[] { sf.Channels, sf.Frames, sf.SampleRate, sf.LoopStart, sf.LoopEnd });
                // Only channel 0 is compared byte for byte, which shows that both wav and aif
                // store PCM without loss.
                Assert.AreEqual(pcm, sf.GetData(0));
            }
        }

        [TestCase(false)]
        [TestCase(true)]
        public void CompressedDataDecodesCloseToTheSource(bool level2)
        {
            var pcm = Sine(2800, 12000);
            using (var sf = new SoundFile(pcm, 22050, Codec.PCM))
            {
                // 2800 frames make 100 blocks of 28 frames, and 1600 bytes means each block is
                // stored in 16 bytes; both levels give the same size.
                sf.Compress(false, level2);
                Assert.AreEqual(level2 ? Codec.VAGL2 : Codec.VAG, sf.DataCodec);
                Assert.AreEqual(1600, sf.DataSize);
                // After compression, a loop whose ends are block multiples (0 to 28) still throws
                // ApplicationException.
                Assert.Throws<ApplicationException>(() => sf.SetLoop(0, 28));
                sf.Decompress();
                Assert.AreEqual(Codec.PCM, sf.DataCodec);
                // Decoding is lossy, so the check is an RMS error under 200 against a 12000
                // amplitude instead of an exact match.
                Assert.Less(Rms(pcm, sf.GetData(0)), 200);
            }
        }

        [Test]
        public void VagFileKeepsTheLoopInItsBlockFlags()
        {
            var path = Path.Combine(m_dir, "a.vag");
            using (var sf = new SoundFile(Sine(2800, 12000), 22050, Codec.PCM))
            {
                // 56 and 280 are multiples of 28, so both loop points fall on block boundaries.
                sf.SetLoop(56, 280);
                sf.Save(path);
            }
            using (var sf = new SoundFile(path))
            {
                Assert.AreEqual(new[] { 2800, 56, 280 }, new[] { sf.Frames, sf.LoopStart, sf.LoopEnd });
                // A vag file reloads as compressed VAG data rather than PCM.
                Assert.AreEqual(Codec.VAG, sf.DataCodec);
            }
        }

        [Test]
        public void XvagFileKeepsEveryChannelAndTheLoop()
        {
            var path = Path.Combine(m_dir, "a.xvag");
            var left = Sine(2800, 12000);
            var right = Sine(2800, 3000);
            using (var sf = new SoundFile(new[] { left, right }, 32000, Codec.PCM))
            {
                sf.SetLoop(56, 280);
                sf.Save(path);
            }
            using (var sf = new SoundFile(path))
            {
                Assert.AreEqual(new[] { 2, 2800, 32000, 56, 280 }, new[] { sf.Channels, sf.Frames, sf.SampleRate, sf.LoopStart, sf.LoopEnd });
                sf.Decompress();
                Assert.Less(Rms(left, sf.GetData(0)), 200);
                Assert.Less(Rms(right, sf.GetData(1)), 200);
            }
        }

        [Test]
        public void ResampleToAlignMakesTheLoopWholeBlocks()
        {
            using (var sf = new SoundFile(Sine(44100, 12000), 44100, Codec.PCM))
            {
                sf.SetLoop(1000, 2000);
                // At 22050 the 1000-frame loop would be 500 frames; the nearest whole number of
                // 28-frame blocks is 504 (18 blocks). The rate is scaled to fit: 504 / 1000 ×
                // 44100 = 22226.4, which gives 22226.
                sf.Resample(22050, 28);
                Assert.AreEqual(0, sf.LoopStart % 28);
                Assert.AreEqual(504, sf.LoopEnd - sf.LoopStart);
                Assert.AreEqual(22226, sf.SampleRate);
                // After trimming, the file ends exactly at the loop end, so frames past LoopEnd
                // are dropped.
                sf.TrimLoop();
                Assert.AreEqual(sf.LoopEnd, sf.Frames);
            }
        }

        [Test]
        public void UnclipOnlyLowersLoudData()
        {
            using (var quiet = new SoundFile(Sine(1000, 10000), 22050, Codec.PCM))
            using (var loud = new SoundFile(Sine(1000, 32767), 22050, Codec.PCM))
            {
                quiet.Unclip();
                loud.Unclip();
                Assert.AreEqual(Sine(1000, 10000), quiet.GetData(0));
                // A full-scale sine (32767) is brought down to a peak of 31129 within ±2, about
                // 95% of full scale; the 10000 sine above is left byte for byte the same.
                Assert.AreEqual(31129, Peak(loud.GetData(0)), 2);
            }
        }

        [Test]
        public void LowPassRemovesHighTones()
        {
            var high = new byte[4000];
            // Samples alternate +10000 and -10000 on every frame, which is the highest tone
            // possible at 22050 Hz.
            for (var i = 0; i < 2000; i++) BitConverter.GetBytes((short)(i % 2 == 0 ? 10000 : -10000)).CopyTo(high, i * 2);
            using (var sf = new SoundFile(high, 22050, Codec.PCM))
            {
                sf.Filter(FilterType.LowPass, 24, 1000, 0, 0);
                // The peak is measured from frame 100, so the filter's start-up frames are not
                // counted.
                Assert.Less(Peak(sf.GetData(0), 100), 100);
            }
        }

        /// <summary>
        /// from is a frame index, not a byte offset; each frame is read as two bytes.
        /// </summary>
        static int Peak(byte[] data, int from = 0)
        {
            var peak = 0;
            for (var i = from; i < data.Length / 2; i++) peak = Math.Max(peak, Math.Abs((int)BitConverter.ToInt16(data, i * 2)));
            return peak;
        }
    }
}
