/*
 * Tests ConfigurationManager against a copy of a small install in a temporary folder. OneTimeSetUp
 * copies the shipped files and writes the tools config. It then moves the current directory into
 * Tools/work and only after that creates the one Manager that every test shares. The tests cover
 * creating a content folder from the manifest, checking and upgrading an existing copy,
 * ManifestFilter matching, and the recent-projects list. Recent projects are cleared in setup and
 * teardown so these tests leave none behind.
 */
using System.IO;
using System.Linq;
using Home.Core;
using NUnit.Framework;
using Manager = ConfigurationManager.ConfigurationManager;

namespace ConfigurationManager.Tests
{
    /// <summary>
    /// One install for the fixture (the tools root is found once a process): &lt;top&gt;/HDK holds
    /// the shipped small install and its tools root Tools; content folders go beside it.
    /// </summary>
    [TestFixture]
    public class ConfigurationManagerTests
    {
        private string m_top;
        private string m_install;
        private Manager m_manager;

        [OneTimeSetUp]
        public void MakeInstall()
        {
            m_top = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            m_install = Path.Combine(m_top, "HDK");
            string shipped = Path.Combine(TestContext.CurrentContext.TestDirectory, "install");
            foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
                PathUtils.CopyFile(file, m_install + file.Substring(shipped.Length), false);
            foreach (string dir in new[] { "ArtTools", "config", "Pipeline", "work" })
                Directory.CreateDirectory(Path.Combine(m_install, "Tools", dir));
            File.WriteAllText(Path.Combine(m_install, "Tools/config/HomeToolsConfig.xml"),
                "<HomeToolsConfig><Profile ProfileName=\"External\" /><ProjectRoots><Path>[HDKRoot]/../Project/</Path></ProjectRoots><HdkVersion>1.55</HdkVersion></HomeToolsConfig>");
            // The Manager is created only after the current directory is inside the tools tree.
            Directory.SetCurrentDirectory(Path.Combine(m_install, "Tools/work"));
            m_manager = new Manager();
            m_manager.ClearRecentProjects();
        }

        [OneTimeTearDown]
        public void RemoveInstall()
        {
            m_manager.ClearRecentProjects();
            // The current directory is moved out of the tree before the tree is deleted.
            Directory.SetCurrentDirectory(TestContext.CurrentContext.TestDirectory);
            PathUtils.DeleteDirectory(m_top, true);
        }

        private string[] ManifestFiles(ManifestFilter filter)
        {
            // Reads the manifest at the install root and keeps only the paths the filter's
            // RunFilter accepts.
            return ManifestReader.GetManifestFiles(Path.Combine(m_install, Manager.ManifestFile), new Filter(filter.RunFilter)).ToArray();
        }

        private static ManifestFilter CreateFilter()
        {
            ManifestFilter filter = new ManifestFilter();
            filter.FilterDirectories = new string[] { "artsource", "build", "intermediate" };
            return filter;
        }

        [Test]
        public void CreateCopiesTheManifestFilesAndSwitchesToTheNewFolder()
        {
            // Simplify normalizes the path so it matches the values written to the config and
            // returned by ProjectPath.
            string content = PathUtils.Simplify(Path.Combine(m_top, "Created"));
            string[] files = ManifestFiles(CreateFilter());

            m_manager.UpdateConfigPath(content, files);

            // Four files pass the filter: two readme files, hubstartup.txt and localscenelist.xml.
            Assert.AreEqual(4, files.Length);
            foreach (string file in files)
                FileAssert.AreEqual(Path.Combine(m_install, file), Path.Combine(content, file));
            // The manifest itself is also copied into the new build folder.
            FileAssert.Exists(Path.Combine(content, "build", Manager.ManifestFile));
            StringAssert.Contains("<Path>" + content + "</Path>", File.ReadAllText(Path.Combine(m_install, "Tools/config/HomeToolsConfig.xml")));
            Assert.AreEqual(content, m_manager.ProjectPath);
            // Recent-project lookups ignore case and a trailing slash.
            Assert.IsTrue(m_manager.IsRecentProject(content.ToUpperInvariant() + "/"));
        }

        [Test]
        public void UpgradeFindsChangedAndMissingFilesAndOverwritesThemButNotReadOnlyOnesRefused()
        {
            string content = Path.Combine(m_top, "Upgraded");
            string[] files = ManifestFiles(CreateFilter());
            // After a clean copy, the copy is changed three ways: one file edited, one deleted and
            // one edited and made read-only.
            m_manager.CopyFiles(m_install, content, files, false);
            File.WriteAllText(Path.Combine(content, "artsource/readme.txt"), "mine");
            File.Delete(Path.Combine(content, "intermediate/readme.txt"));
            string readOnly = Path.Combine(content, "build/scripts/hubstartup.txt");
            File.WriteAllText(readOnly, "my hub");
            File.SetAttributes(readOnly, FileAttributes.ReadOnly);

            Entry[] entries = ManifestReader.GetManifestEntries(Path.Combine(m_install, Manager.ManifestFile), null);
            // AnalyseFiles lists the files that differ from the install or are missing, as
            // relative paths.
            CollectionAssert.AreEquivalent(new[] { "artsource/readme.txt", "intermediate/readme.txt", "build/scripts/hubstartup.txt" },
                m_manager.AnalyseFiles(content, entries));

            // Returning false from OnFileReadOnly refuses to overwrite a read-only target, so it
            // keeps "my hub" and is still reported.
            m_manager.OnFileReadOnly += (source, dest) => false;
            m_manager.CopyFiles(m_install, content, files, false);
            Assert.AreEqual("my hub", File.ReadAllText(readOnly));
            Assert.AreEqual(new[] { "build/scripts/hubstartup.txt" }, m_manager.AnalyseFiles(content, entries));
        }

        [Test]
        public void FilterTakesWholeFoldersAndLeavesOutTheExcludedOnes()
        {
            ManifestFilter upgrade = CreateFilter();
            // Exclusions can name single files; removing these two leaves the two readme files.
            upgrade.ExcludeDirectories = new string[] { "build/scripts/hubstartup.txt", "build/environments/localscenelist.xml" };
            CollectionAssert.AreEquivalent(new[] { "artsource/readme.txt", "intermediate/readme.txt" }, ManifestFiles(upgrade));

            ManifestFilter build = new ManifestFilter();
            build.FilterDirectories = new string[] { "BUILD/" };
            // Matching ignores case, a trailing slash and backslashes, but needs a whole folder
            // name, so "buildtools" does not match.
            Assert.IsTrue(build.RunFilter("build\\scripts\\a.txt"));
            Assert.IsFalse(build.RunFilter("buildtools/a.txt"));
        }

        [Test]
        public void RecentProjectsKeepOneOfEachFolderUntilCleared()
        {
            m_manager.ClearRecentProjects();
            m_manager.AddRecentProject("/data/One");
            m_manager.AddRecentProject("/data/Two/");
            m_manager.AddRecentProject("/DATA/one/");
            // "/DATA/one/" counts as the same folder as "/data/One", and the first spelling is
            // kept.
            Assert.AreEqual(new[] { "/data/One", "/data/Two/" }, m_manager.GetRecentProjects());
            m_manager.ClearRecentProjects();
            // After clearing, the list is null rather than empty.
            Assert.IsNull(m_manager.GetRecentProjects());
        }
    }
}
