/*
 * Round-trips a small two-sound bank through each bank format (XML, binary, SFX, C header and text
 * listing) and checks what survives. It also checks a rate conversion, Guid handling on copied
 * sounds, and stream info read from MP3 and XVAG files. Each test writes into its own temporary
 * folder, which SetUp makes and TearDown removes with its contents. Most tests start from the bank
 * MakeBank builds, so grain indexes such as Grains[2] count from the two grains it gives "Beep".
 */
using System;
using System.IO;
using Banks;
using NUnit.Framework;
using SoundFiles;

namespace Banks.Tests
{
    public class BankTests
    {
        string m_dir;

        [SetUp]
        public void SetUp()
        {
            // A fresh Guid in the folder name keeps one test from seeing another's files.
            m_dir = Path.Combine(Path.GetTempPath(), "banks-" + Guid.NewGuid());
            Directory.CreateDirectory(m_dir);
        }

        [TearDown]
        public void TearDown()
        {
            Directory.Delete(m_dir, true);
        }

        /// <summary>
        /// This helper hides System.IO.File inside the class, which is why the file reads below
        /// spell out System.IO.File.
        /// </summary>
        string File(string name) { return Path.Combine(m_dir, name); }

        /// <summary>A bank of a looping tone played by "Beep" and a hidden "Child" that starts it.</summary>
        static Bank MakeBank()
        {
            var pcm = new byte[22050 * 2];
            // One second of a 16-bit sine at 22050 Hz, each sample written as two bytes in the
            // machine's byte order; 9000 keeps every sample well inside the short range.
            for (var i = 0; i < 22050; i++) BitConverter.GetBytes((short)(9000 * Math.Sin(i * 0.06))).CopyTo(pcm, i * 2);
            var bank = new Bank();
            bank.Name = "Test";
            bank.Waveforms.Add(new Waveform(new WaveformSource(pcm, Codec.PCM, 22050, "tone.wav", 0, new Loop(2800, 14000))));
            var beep = new Sound { Name = "Beep", Volume = 100 };
            beep.Grains.Add(new WaveformGrain(bank.Waveforms[0]));
            beep.Grains.Add(new SetPitchbendGrain { Pitchbend = 12 });
            bank.Sounds.Add(beep);
            var child = new Sound { Name = "Child", Hide = true };
            child.Grains.Add(new StartChildGrain { ChildMode = ChildMode.ByName, SoundName = "Beep" });
            bank.Sounds.Add(child);
            return bank;
        }

        [Test]
        public void SavedBankLoadsWithItsSoundsGrainsAndWaveforms()
        {
            BankSerialization.WriteBank(MakeBank(), File("bank.xml"));
            var bank = BankSerialization.ReadBank(File("bank.xml"));
            Assert.AreEqual(new[] { "Beep", "Child" }, new[] { bank.Sounds[0].Name, bank.Sounds[1].Name });
            Assert.AreEqual(100, bank.Sounds[0].Volume);
            Assert.IsTrue(bank.Sounds[1].Hide);
            // AreSame: the loaded grain must point at the very Waveform object in the loaded
            // bank's list, not at a separate copy of it.
            Assert.AreSame(bank.Waveforms[0], ((WaveformGrain)bank.Sounds[0].Grains[0]).Waveform);
            Assert.AreEqual(12, ((SetPitchbendGrain)bank.Sounds[0].Grains[1]).Pitchbend);
            Assert.AreEqual("Beep", ((StartChildGrain)bank.Sounds[1].Grains[0]).SoundName);
            Assert.AreEqual(new Loop(2800, 14000), bank.Waveforms[0].Source.Loop);
        }

        [Test]
        public void FractionsSavedUnderACommaCultureLoadUnderADotCulture()
        {
            var bank = MakeBank();
            // It becomes Grains[2], after MakeBank's two grains; 1.5 has a fraction, so the
            // culture's decimal separator matters.
            bank.Sounds[0].Grains.Add(new DuckerGrain { AttackTime = 1.5f });
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                // de-DE uses a comma as its decimal separator, so reading back 1.5 under the
                // invariant culture works only if the saved number does not depend on the writing
                // culture.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                BankSerialization.WriteBank(bank, File("bank.xml"));
                System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
                Assert.AreEqual(1.5f, ((DuckerGrain)BankSerialization.ReadBank(File("bank.xml")).Sounds[0].Grains[2]).AttackTime);
            }
            finally
            {
                // Restores the thread's culture even when an assert fails, so later tests don't
                // run under de-DE.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [TestCase(Platform.PC, false)]
        [TestCase(Platform.PS3, true)]
        public void BinaryBankHoldsItsBlockInThePlatformsByteOrder(Platform platform, bool bigEndian)
        {
            BinaryExporter.Write(MakeBank(), platform, File("bank.bnk"));
            var data = System.IO.File.ReadAllBytes(File("bank.bnk"));
            // Reads size bytes at an offset as an unsigned number in the platform's order. The
            // bytes go into a zeroed four-byte buffer, and for big-endian only the first size
            // bytes are reversed. So 00 02 becomes 02 00 00 00 and reads as 2, where the
            // unreversed bytes would read as 512.
            Func<int, int, uint> read = (at, size) =>
            {
                var bytes = new byte[4];
                Array.Copy(data, at, bytes, 0, size);
                if (bigEndian) { Array.Reverse(bytes, 0, size); }
                return BitConverter.ToUInt32(bytes, 0);
            };
            // The first word must read 3 in the platform's byte order.
            Assert.AreEqual(3, read(0, 4));
            // The word at offset 8 is taken as the offset of the data block, which must begin with
            // the block id.
            var block = (int)read(8, 4);
            Assert.AreEqual(Runtime.SFX_BLOCK_DATA_ID, read(block, 4));
            Assert.AreEqual(2, read(block + 22, 2));
        }

        [TestCase(true)]
        [TestCase(false)]
        public void SfxFileImportsAsTheBankItWasExportedFrom(bool version3)
        {
            // Runs once with version3 set and once without; both files must import to the same
            // sound names and grains.
            SfxExporter.Write(MakeBank(), File("bank.sfx"), version3);
            var bank = SfxImporter.Read(File("bank.sfx"));
            Assert.AreEqual(new[] { "Beep", "Child" }, new[] { bank.Sounds[0].Name, bank.Sounds[1].Name });
            Assert.IsInstanceOf<WaveformGrain>(bank.Sounds[0].Grains[0]);
            Assert.AreEqual(12, ((SetPitchbendGrain)bank.Sounds[0].Grains[1]).Pitchbend);
            // The grain that starts a child comes back as a ParentGrain that still names "Beep".
            Assert.AreEqual("Beep", ((ParentGrain)bank.Sounds[1].Grains[0]).SoundName);
            // Only the looping flag is checked after import, not the loop bounds.
            Assert.IsTrue(bank.Waveforms[0].Source.Looping);
        }

        [Test]
        public void ReverbGrainDelayIsExportedToTheSfxFile()
        {
            var bank = MakeBank();
            // Of these three values, only ReverbDelay (40) is checked after the round trip.
            bank.Sounds[0].Grains.Add(new ReverbGrain { Delay = 5, SetDelay = true, ReverbDelay = 40 });
            SfxExporter.Write(bank, File("bank.sfx"), true);
            Assert.AreEqual(40, ((ReverbGrain)SfxImporter.Read(File("bank.sfx")).Sounds[0].Grains[2]).ReverbDelay);
        }

        [Test]
        public void LinearDecreaseRatesRiseWithTheirCode()
        {
            // Code 14 gives a rate of 0.00048, and setting the rate to 0.00058 gives code 15, so
            // the rate rises with the code.
            var adsr = new ADSR { SustainMode = SustainMode.LinDec, SustainRate = 14 };
            Assert.AreEqual(0.00048f, adsr.SustainRateValue);
            adsr.SustainRateValue = 0.00058f;
            Assert.AreEqual(15, adsr.SustainRate);
        }

        [Test]
        public void HeaderAndTextListTheSounds()
        {
            var bank = MakeBank();
            HeaderExporter.Write(bank, File("bank.h"));
            TextExporter.Write(bank, File("bank.txt"));
            var header = System.IO.File.ReadAllText(File("bank.h"));
            // Only "Beep" gets an index define; the hidden "Child" gets none. The total still
            // counts both sounds, and the text listing names the hidden sound "hidden_1" after its
            // index.
            StringAssert.Contains("#define SND_INDX_BEEP 0", header);
            StringAssert.DoesNotContain("SND_INDX_CHILD", header);
            StringAssert.Contains("_TOTAL_SOUNDS 2", header);
            Assert.AreEqual(new[] { "Beep", "hidden_1" }, System.IO.File.ReadAllLines(File("bank.txt")));
        }

        [Test]
        public void GrainChangesReachTheBankAndCopiedSoundsGetANewGuid()
        {
            var bank = MakeBank();
            string changed = null;
            // The handler records the name of the property whose change the bank reports.
            bank.GrainPropertySet += (s, e) => changed = e.PropertyName;
            ((SetPitchbendGrain)bank.Sounds[0].Grains[1]).Pitchbend = 3;
            Assert.AreEqual("Pitchbend", changed);

            // Writing and rereading the sound with version 1.22 keeps its Guid. Adding the copy to
            // a bank that already holds that Guid gives the copy a new one.
            var copy = Sound.ReadXml(Reread(bank.Sounds[0]), new Version(1, 22), bank.Waveforms, bank.Streams);
            Assert.AreEqual(bank.Sounds[0].Guid, copy.Guid);
            bank.Sounds.Add(copy);
            Assert.AreNotEqual(bank.Sounds[0].Guid, copy.Guid);
        }

        [Test]
        public void Mp3StreamInfoCountsItsFrames()
        {
            // Ten MPEG 1 layer III frames, 128 kbit/s at 44.1 kHz stereo: 417 bytes and 1152 samples each.
            var data = new byte[10 * 417];
            // Each frame starts with the same four header bytes and the rest is zeros; the
            // expected duration is 10 × 1152 / 44100 ≈ 0.2612 s.
            for (var i = 0; i < 10; i++) new byte[] { 0xFF, 0xFB, 0x90, 0x00 }.CopyTo(data, i * 417);
            System.IO.File.WriteAllBytes(File("a.mp3"), data);
            var info = new StreamInfo(File("a.mp3"), StreamFormat.MP3);
            Assert.AreEqual(new[] { 2, 44100 }, new[] { info.Channels, info.SampleRate });
            Assert.AreEqual(0.261f, info.Duration, 0.001f);
        }

        [Test]
        public void XvagStreamInfoComesFromItsSoundFile()
        {
            // Two channels of 5600 bytes at 28000 Hz: read as 2800 two-byte frames per channel,
            // that is 0.1 s.
            using (var sf = new SoundFile(new[] { new byte[5600], new byte[5600] }, 28000, Codec.PCM))
                sf.Save(File("a.xvag"));
            var info = new StreamRef(File("a.xvag")).StreamInfo;
            Assert.AreEqual(new[] { 2, 28000 }, new[] { info.Channels, info.SampleRate });
            Assert.AreEqual(0.1f, info.Duration, 0.0001f);
        }

        /// <summary>
        /// Serializes the sound to a string with version 1.22 and returns a reader over it that
        /// skips whitespace and has already moved onto the first node.
        /// </summary>
        static System.Xml.XmlReader Reread(Sound sound)
        {
            var text = new StringWriter();
            using (var writer = new System.Xml.XmlTextWriter(text))
                sound.WriteXml(writer, new Version(1, 22), sound.Bank.Waveforms, sound.Bank.Streams);
            var reader = System.Xml.XmlReader.Create(new StringReader(text.ToString()), new System.Xml.XmlReaderSettings { IgnoreWhitespace = true });
            reader.Read();
            return reader;
        }
    }
}
