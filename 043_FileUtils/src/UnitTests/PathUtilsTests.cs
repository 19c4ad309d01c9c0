/*
 * NUnit checks of how Simplify folds ".." terms, how GetRelativeDifference builds relative paths,
 * how TrimPathToLast cuts a path, and that GetToolsRoot finds a mock tools folder.
 */
using System;
using NUnit.Framework;

namespace Home.Core.FileUtils.UnitTests
{
    [TestFixture]
    public class PathUtilsTests
    {
        [Test]
        public void Simplify()
        {
            Assert.That( PathUtils.Simplify("\\A\\..\\X"), Is.EqualTo("/X"));
            // The first ".." pops A; the second finds the stack empty and is kept, giving "/../X"
            // with the input's leading slash restored.
            Assert.That( PathUtils.Simplify("\\A\\..\\..\\X"), Is.EqualTo("/../X"));
            Assert.That( PathUtils.Simplify("\\A\\B\\..\\..\\X"), Is.EqualTo("/X"));
            Assert.That( PathUtils.Simplify("\\A\\B\\C\\..\\..\\X"), Is.EqualTo("/A/X"));
            Assert.That( PathUtils.Simplify("\\A\\B\\..\\A\\B\\..\\X"), Is.EqualTo("/A/A/X"));
            // The drive part before the colon is set aside, and the doubled backslash gives an
            // empty term that PathSplit drops.
            Assert.That( PathUtils.Simplify("d:\\\\A\\B\\..\\A\\B\\..\\X"), Is.EqualTo("d:/A/A/X"));
            Assert.That( PathUtils.Simplify("A\\B\\..\\A\\B\\..\\X"), Is.EqualTo("A/A/X"));
            Assert.That( PathUtils.Simplify("A\\B\\..\\A\\B\\..\\X\\"), Is.EqualTo("A/A/X/"));
            Assert.That( PathUtils.Simplify("D:\\\\"), Is.EqualTo("D:/"));
        }

        [Test]
        public void GetRelativeDifference()
        {
            Assert.That( PathUtils.GetRelativeDifference("",""), Is.EqualTo(""));
            // Terms compare case-insensitively, so "a" and "A" share their only term and nothing
            // is left to add.
            Assert.That(PathUtils.GetRelativeDifference("a", "A"), Is.EqualTo(""));
            Assert.That( PathUtils.GetRelativeDifference("Bob/", "Fred/"), Is.EqualTo("../Fred/"));
            Assert.That( PathUtils.GetRelativeDifference("Bob/", "Bob/Fred/"), Is.EqualTo("Fred/"));
            Assert.That( PathUtils.GetRelativeDifference("Bob/Alf/", "Bob/Fred/"), Is.EqualTo("../Fred/"));
            Assert.That( PathUtils.GetRelativeDifference("C:\\", "C:\\"), Is.EqualTo(""));
            // Different first terms, with the target's ending in a colon, return the simplified
            // target unchanged.
            Assert.That(PathUtils.GetRelativeDifference("C:\\", "D:\\"), Is.EqualTo("D:/"));
            Assert.That( PathUtils.GetRelativeDifference("Bob\\", "\\Fred\\"), Is.EqualTo("/../Fred/"));
            Assert.That( PathUtils.GetRelativeDifference("Bob\\", "\\Fred"), Is.EqualTo("/../Fred"));

        }

        [Test]
        public void TrimPathToLast()
        {
            Assert.That( PathUtils.TrimPathToLast("","") , Is.EqualTo(""));
            Assert.That( PathUtils.TrimPathToLast("Tea/And/Biscuits", "biscuits"), Is.EqualTo("Tea/And/Biscuits"));
            // The last folder matching "and", ignoring case, ends the result, which keeps a
            // trailing slash.
            Assert.That( PathUtils.TrimPathToLast("Tea/And/Biscuits", "and"), Is.EqualTo("Tea/And/"));
        }

        [Test]
        public void ToolsRoot()
        {
            // The relative path resolves from the test run's current directory; Initialise must
            // follow so the Primer records the new folder.
            System.IO.Directory.SetCurrentDirectory(@"../../UnitTests/MockToolsRoot/RandomFolder/RandomSubfolder");
            Primer.Initialise();
            string TR = PathUtils.GetToolsRoot();
            // Should be a folder called MockTools root.
            string[] ps = PathUtils.PathSplit(TR);
            Assert.That( ps[ps.Length - 1], Is.EqualTo("MockToolsRoot"));
            Assert.That( TR.Contains("\\"), Is.False );

        }
    }
}
