/*
 * Gives each test fixture based on it a fresh tools tree under a random temporary folder, with a
 * config whose ProjectRoots name the Project folder. Primer is started from a nested folder so the
 * root must be found by searching upward. The cached tools root is cleared before and after each
 * test, and the tree is deleted afterward.
 */
using System.IO;
using NUnit.Framework;

namespace Home.Core.Tests
{
    /// <summary>
    /// Each test gets a fresh tools tree: root/{ArtTools,config,Pipeline}, a project beside it
    /// and a config file naming it.
    /// </summary>
    public abstract class ToolsTree
    {
        protected string Root;
        protected string Project;

        [SetUp]
        public void MakeTree()
        {
            // A random folder name per test keeps trees from colliding.
            string top = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Root = Path.Combine(top, "Tools");
            Project = Path.Combine(top, "Project");
            // ProjectRoots lists "old" first, then [HDKRoot]/../Project/, which the tests expect
            // to win.
            foreach (string dir in new[] { "ArtTools", "config", "Pipeline", "sub/deeper" })
                Directory.CreateDirectory(Path.Combine(Root, dir));
            Directory.CreateDirectory(Path.Combine(Project, "build"));
            File.WriteAllText(Path.Combine(Root, "config/HomeToolsConfig.xml"),
                "<HomeToolsConfig><Profile ProfileName=\"Coder\" /><SourceControl>Perforce</SourceControl>" +
                "<ProjectRoots><Path>old</Path><Path>[HDKRoot]/../Project/</Path></ProjectRoots></HomeToolsConfig>");
            // Clearing ToolsRoot keeps a root cached by an earlier test from being reused.
            PathUtils.ToolsRoot = null;
            FileUtils.Primer.Initialise(Path.Combine(Root, "sub/deeper"));
        }

        [TearDown]
        public void RemoveTree()
        {
            PathUtils.ToolsRoot = null;
            // The parent of Root is deleted, which also removes Project.
            PathUtils.DeleteDirectory(Path.GetDirectoryName(Root), true);
        }

        /// <summary>
        /// Creates any missing folders, writes the text under Root and returns the full path.
        /// </summary>
        protected string Write(string relative, string text)
        {
            string path = Path.Combine(Root, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }
    }
}
