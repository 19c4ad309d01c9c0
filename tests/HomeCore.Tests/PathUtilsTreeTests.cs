/*
 * Checks PathUtils against the tree from ToolsTree: finding the tools and project roots, spotting
 * build-folder files, comparable and relative paths, and file names without extensions. It also
 * checks how CopyFile treats a read-only or missing target.
 */
using System.IO;
using NUnit.Framework;

namespace Home.Core.Tests
{
    [TestFixture]
    public class PathUtilsTreeTests : ToolsTree
    {
        [Test]
        public void RootsAreFoundFromTheTree()
        {
            // The tools root is found from sub/deeper, where ToolsTree started Primer.
            Assert.AreEqual(PathUtils.Simplify(Root), PathUtils.GetToolsRoot());
            // The last configured path wins, with [HDKRoot] replaced by the tools root.
            Assert.AreEqual(PathUtils.Simplify(Project) + "/", PathUtils.GetProjectRoot());
            // The build folder match ignores case, and a folder whose name only starts with
            // "build" does not count.
            Assert.IsTrue(PathUtils.FileIsInBuildFolder(Path.Combine(Project, "BUILD/a/b.xml")));
            Assert.IsFalse(PathUtils.FileIsInBuildFolder(Path.Combine(Project, "buildings/b.xml")));
        }

        [Test]
        public void ComparablePathsIgnoreCaseSlashesAndDots()
        {
            // Case, slash direction, ".." segments and a trailing slash are ignored, while "c" and
            // "cd" stay different.
            Assert.AreEqual(PathUtils.GetComparablePath("c:/a/c"), PathUtils.GetComparablePath("C:\\A\\B\\..\\C\\"));
            Assert.AreNotEqual(PathUtils.GetComparablePath("c:/a/c"), PathUtils.GetComparablePath("c:/a/cd"));
        }

        [Test]
        public void RelativeDifferenceOfTwoRootedPathsIsRelative()
        {
            Assert.AreEqual("a/b.txt", PathUtils.GetRelativeDifference("/proj/build/", "/proj/build/a/b.txt"));
        }

        [Test]
        public void FilenameNoExtIgnoresADotInAFolderName()
        {
            // The dot in docs.v2 belongs to a folder name, so it is not taken as an extension.
            Assert.AreEqual("readme", PathUtils.GetFilenameNoExt("docs.v2/readme"));
        }

        [Test]
        public void CopyFileReplacesAReadOnlyTargetOnlyWhenTold()
        {
            string src = Write("a.txt", "new");
            string dest = Write("out/a.txt", "old");
            File.SetAttributes(dest, FileAttributes.ReadOnly);
            Assert.IsTrue(PathUtils.IsReadOnly(dest));
            // Writing over a read-only target throws when the last argument is false and succeeds
            // when it is true; a missing folder such as made is created.
            Assert.Throws<IOException>(() => PathUtils.CopyFile(src, dest, false));
            PathUtils.CopyFile(src, dest, true);
            Assert.AreEqual("new", File.ReadAllText(dest));
            PathUtils.CopyFile(src, Path.Combine(Root, "made/b.txt"), false);
            Assert.IsTrue(File.Exists(Path.Combine(Root, "made/b.txt")));
        }
    }
}
