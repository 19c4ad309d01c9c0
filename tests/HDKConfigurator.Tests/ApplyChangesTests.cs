/*
 * Tests HDKConfiguration.ApplyChanges on a throwaway HDK, where the HDK root is <tmp>/Tools and
 * the project resolves through "[HDKRoot]/../Project/" to <tmp>/Project. SetUp builds a fresh
 * random temp folder for each test and TearDown deletes it. With a ProjectTemplate folder present,
 * the template is copied and its Excel batch file is pointed at the HDK. Without one, artsource,
 * intermediate and build are copied, but other folders are not.
 */
using System.IO;
using NUnit.Framework;

namespace HDKConfigurator.Tests
{
    [TestFixture]
    public class ApplyChangesTests
    {
        private string _hdk;
        private HDKConfiguration _config;

        [SetUp]
        public void MakeHdk()
        {
            // <hdk>/Tools is the HDK root; the project goes beside it.
            _hdk = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(_hdk, "Tools"));
            // The configuration is read from a minimal XML stream that has a single project root.
            using (Stream s = new MemoryStream(System.Text.Encoding.UTF8.GetBytes("<HomeToolsConfig><ProjectRoots><Path>x</Path></ProjectRoots></HomeToolsConfig>")))
                _config = new HDKConfiguration(s);
            _config.HdkRoot = Path.Combine(_hdk, "Tools");
            _config.LastPath = "[HDKRoot]/../Project/";
        }

        [TearDown]
        public void RemoveHdk()
        {
            Directory.Delete(_hdk, true);
        }

        private void Write(string relative, string text)
        {
            string path = Path.Combine(_hdk, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        private string Read(string relative)
        {
            // Removing \r lets the comparisons hold whether the files were written with CRLF or LF
            // line endings.
            return File.ReadAllText(Path.Combine(_hdk, relative)).Replace("\r", "");
        }

        [Test]
        public void TemplateIsCopiedIntoTheProjectAndTheExcelScriptPointedAtTheHdk()
        {
            Write("ProjectTemplate/readme.txt", "read me");
            // After ApplyChanges, the expected copy keeps the rem [FIND_ME] line and echo done,
            // and replaces old.exe on the next line with the HDK's ExcelLocalisation.exe, leaving
            // %INPUT% as it is.
            Write("ProjectTemplate/build/Localisation/excel_to_master.bat", "rem [FIND_ME]\nold.exe %INPUT%\necho done\n");

            _config.ApplyChanges();

            Assert.IsTrue(_config.ApplyFinished);
            Assert.AreEqual("read me", Read("Project/readme.txt"));
            // The expected path includes "bin\\ExcelLocalisation.exe" as written, backslash and
            // all, on whatever OS the test runs.
            string exe = Path.Combine(_config.HdkRoot, "bin\\ExcelLocalisation.exe");
            Assert.AreEqual("rem [FIND_ME]\n" + exe + " %INPUT%\necho done\n", Read("Project/build/Localisation/excel_to_master.bat"));
        }

        [Test]
        public void WithoutTemplateTheShippedFoldersAreCopied()
        {
            Write("artsource/scenes/hub.scene", "hub");
            Write("intermediate/cache.txt", "cache");
            Write("build/environments/list.xml", "<list/>");
            Write("other/not.txt", "not");

            _config.ApplyChanges();

            Assert.AreEqual("hub", Read("Project/artsource/scenes/hub.scene"));
            Assert.AreEqual("cache", Read("Project/intermediate/cache.txt"));
            Assert.AreEqual("<list/>", Read("Project/build/environments/list.xml"));
            // Only the shipped folders are copied, so other/ must not appear in the project.
            Assert.IsFalse(Directory.Exists(Path.Combine(_hdk, "Project/other")));
        }
    }
}
