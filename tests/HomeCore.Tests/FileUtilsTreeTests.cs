/*
 * Each test starts from a fresh ToolsTree, with src holding a.txt, b.log and a sub folder with
 * c.txt and skip.tmp. The tests check CopyUtils wildcard, flat and recursive copies and read-only
 * clearing. They also check FileCollector's wildcard collection, FileEnumeration stopping on a
 * false callback, and FileCopyMapper matching.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Home.Core.FileUtils;
using NUnit.Framework;

namespace Home.Core.Tests
{
    [TestFixture]
    public class FileUtilsTreeTests : ToolsTree
    {
        private string Src { get { return Path.Combine(Root, "src"); } }
        private string Dest { get { return Path.Combine(Root, "dest"); } }

        [SetUp]
        public void MakeSource()
        {
            Write("src/a.txt", "a");
            Write("src/b.log", "b");
            Write("src/sub/c.txt", "c");
            Write("src/sub/skip.tmp", "t");
        }

        [Test]
        public void WildcardCopyTakesMatchingFilesOfOneFolder()
        {
            // A wildcard copies only the matching files directly in src; sub is not created.
            CopyUtils.CopyPath(Src + "/*.txt", Dest + "/", new List<string>());
            Assert.IsTrue(File.Exists(Path.Combine(Dest, "a.txt")));
            Assert.IsFalse(File.Exists(Path.Combine(Dest, "b.log")));
            Assert.IsFalse(Directory.Exists(Path.Combine(Dest, "sub")));
        }

        [Test]
        public void FolderCopyRecursesOnlyWithDots()
        {
            // A trailing slash copies only the folder's own files.
            CopyUtils.CopyPath(Src + "/", Dest + "/", new List<string>());
            Assert.IsTrue(File.Exists(Path.Combine(Dest, "b.log")));
            Assert.IsFalse(Directory.Exists(Path.Combine(Dest, "sub")));

            // With "/..." on both sides the copy recurses, and the list gives file patterns to
            // skip.
            CopyUtils.CopyPath(Src + "/...", Dest + "/...", new List<string> { "*.tmp" });
            Assert.IsTrue(File.Exists(Path.Combine(Dest, "sub/c.txt")));
            Assert.IsFalse(File.Exists(Path.Combine(Dest, "sub/skip.tmp")));
        }

        [Test]
        public void SetReadWriteClearsATree()
        {
            string file = Path.Combine(Src, "sub/c.txt");
            File.SetAttributes(file, FileAttributes.ReadOnly);
            CopyUtils.SetReadWrite(Src);
            Assert.IsFalse(PathUtils.IsReadOnly(file));
        }

        [Test]
        public void WalkStopsWhenTheFileCheckSaysSo()
        {
            FileCollector collector = new FileCollector(new Wildcard("*.txt"));
            collector.Collect(Src);
            // Collect recurses, so it finds a.txt and sub/c.txt.
            Assert.AreEqual(2, collector.Files.Length);

            int seen = 0;
            // The callback returns true for the first file (seen 1 < 2) and false for the second
            // (2 < 2), so the walk ends after two files.
            FileEnumeration.EndTerm end = FileEnumeration.WalkDirectory(Src, (FileInfo fi) => ++seen < 2);
            Assert.AreEqual(FileEnumeration.EndTerm.FileProcessSignalledFalse, end);
            Assert.AreEqual(2, seen);
        }

        [Test]
        public void MapperPairsFilesOfSameNameAndLength()
        {
            Write("dest/x/a.txt", "z");
            Write("dest/x/c.txt", "longer");
            FileCopyMapper mapper = new FileCopyMapper();
            // Files pair by name and length. dest/x/a.txt holds "z", the same length as "a" in
            // src/a.txt. dest/x/c.txt holds "longer", unlike "c". Map keys are destination paths
            // and values are source paths.
            mapper.CreateMap(Src, Dest, new Regex(".*"), new Regex(".*"));
            Assert.AreEqual(1, mapper.Map.Count);
            Assert.AreEqual(Path.Combine(Src, "a.txt"), mapper.Map[Path.Combine(Dest, "x/a.txt")]);
        }
    }
}
