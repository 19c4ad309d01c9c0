/*
 * Round-trip tests for BAR archives. SetUp builds a fresh temp folder with an XML file and a
 * texture under res, and Save packs both into out.bar between BeginUpdate and EndUpdate. Each test
 * then reloads that file through a new BARArchive. Entries are keyed by HashedFileName, so a
 * lookup with different case or slashes, such as TEXTURES\wall.dds, finds the entry. TearDown
 * deletes the whole folder, including any extracted output.
 */
using System;
using System.IO;
using System.Linq;
using Home.BAR;
using NUnit.Framework;

namespace Home.BAR.Tests
{
	[TestFixture]
	public class BARArchiveTests
	{
		private string m_Dir;

		[SetUp]
		public void SetUp()
		{
			m_Dir = Path.Combine(Path.GetTempPath(), "bar-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(m_Dir, "res", "textures"));
			File.WriteAllText(Path.Combine(m_Dir, "res", "scene.xml"), string.Concat(Enumerable.Repeat("<a>text</a>", 200)));
			File.WriteAllBytes(Path.Combine(m_Dir, "res", "textures", "Wall.dds"), new byte[] { 0x44, 0x44, 0x53, 0x20, 1, 2, 3 });
		}

		[TearDown]
		public void TearDown()
		{
			Directory.Delete(m_Dir, true);
		}

		private string Save()
		{
			string barFile = Path.Combine(m_Dir, "out.bar");
			// The archive root is res, so stored paths are relative to it; for example, the
			// texture reads back as textures/Wall.dds.
			var bar = BARArchive.CreateEmpty(Path.Combine(m_Dir, "res"));
			bar.BeginUpdate();
			bar.AddFile(Path.Combine(m_Dir, "res", "scene.xml"));
			bar.AddFile(Path.Combine(m_Dir, "res", "textures", "Wall.dds"));
			bar.EndUpdate();
			bar.SaveAs(barFile);
			return barFile;
		}

		[Test]
		public void SavedArchiveLoadsWithNamesAndExtractsTheSameBytes()
		{
			string barFile = Save();
			var loaded = new BARArchive(barFile, m_Dir);
			int progress = 0;
			// Load raises OnLoadProgress once per entry, so two entries give a count of two.
			loaded.OnLoadProgress += (s, e) => progress++;
			loaded.Load();

			Assert.AreEqual(2, loaded.TableOfContents.Count);
			Assert.AreEqual(2, progress);
			TOCEntry dds = loaded.TableOfContents[HashedFileName.FromPath(@"TEXTURES\wall.dds")];
			Assert.AreEqual("textures/Wall.dds", dds.Path);
			Assert.AreEqual(FileType.DDS, dds.FileType);
			Assert.AreEqual(CompressionMethod.Deflate, dds.Compression);

			string outDir = Path.Combine(m_Dir, "x");
			loaded.ExtractAll(outDir);
			CollectionAssert.AreEqual(File.ReadAllBytes(Path.Combine(m_Dir, "res", "scene.xml")), File.ReadAllBytes(Path.Combine(outDir, "scene.xml")));
			CollectionAssert.AreEqual(File.ReadAllBytes(Path.Combine(m_Dir, "res", "textures", "Wall.dds")), File.ReadAllBytes(Path.Combine(outDir, "textures", "Wall.dds")));
		}

		[Test]
		public void WithoutMapEntriesExtractByHashAndType()
		{
			string barFile = Save();
			// Without the companion map file, names are lost: Path comes back empty and extraction
			// falls back to the hash as eight hex digits plus the extension of the file's type, so
			// scene.xml is written as its hash followed by .xml.
			File.Delete(BARArchive.MapFileName(barFile));
			var loaded = new BARArchive(barFile, m_Dir);
			loaded.Load();

			HashedFileName name = HashedFileName.FromPath("scene.xml");
			Assert.AreEqual(string.Empty, loaded.TableOfContents[name].Path);
			loaded.ExtractToFile(name, m_Dir);
			Assert.IsTrue(File.Exists(Path.Combine(m_Dir, name.Value.ToString("X8") + ".xml")));
		}

		[Test]
		public void RecompressAndDeleteSurviveSaving()
		{
			string barFile = Save();
			var bar = new BARArchive(barFile, m_Dir);
			bar.Load();
			// Both edits set Dirty, and Save writes them back to the same file. After the reload,
			// the Expanded entry has Size equal to CompressedSize and still returns the original
			// bytes.
			bar.Recompress(HashedFileName.FromPath("scene.xml"), CompressionMethod.Expanded);
			bar.DeleteFile(HashedFileName.FromPath("textures/wall.dds"));
			Assert.IsTrue(bar.Dirty);
			bar.Save();

			var loaded = new BARArchive(barFile, m_Dir);
			loaded.Load();
			TOCEntry scene = loaded.TableOfContents.Single();
			Assert.AreEqual(CompressionMethod.Expanded, scene.Compression);
			Assert.AreEqual(scene.Size, scene.CompressedSize);
			CollectionAssert.AreEqual(File.ReadAllBytes(Path.Combine(m_Dir, "res", "scene.xml")), loaded.GetFileData(scene.FileName));
		}

		[Test]
		public void MisuseIsRefused()
		{
			// AddFile outside BeginUpdate/EndUpdate throws InvalidOperationException, and an
			// unknown hash throws KeyNotFoundException. A file that isn't an archive fails in Load
			// with InvalidDataException, not in the constructor.
			var bar = BARArchive.CreateEmpty(m_Dir);
			Assert.Throws<InvalidOperationException>(() => bar.AddFile(Path.Combine(m_Dir, "res", "scene.xml")));
			Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => bar.GetFileData(1));
			File.WriteAllText(Path.Combine(m_Dir, "bad.bar"), "not an archive");
			Assert.Throws<InvalidDataException>(() => new BARArchive(Path.Combine(m_Dir, "bad.bar"), m_Dir).Load());
		}
	}
}
