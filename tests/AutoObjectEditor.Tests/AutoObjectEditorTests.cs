/*
 * Runs AutoObjectEditor.exe under mono, the way the export step does, against a temporary tools
 * and project tree. SetUp builds that tree and copies in the schema files, and TearDown deletes
 * it. Run passes the export and options files along with fixed source names and output paths. The
 * single test runs the export twice. The first run creates an object folder named by its uuid,
 * which the test checks, together with the response file and the default inventory. The second run
 * puts that uuid into the options so the same object is updated instead of a new one being made.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using NUnit.Framework;

namespace AutoObjectEditor.Tests
{
    /// <summary>
    /// Runs the export step as the exporter does, in a tools tree (Tools: ArtTools, config,
    /// Pipeline, schema) beside a project (Project/build) that the test makes.
    /// </summary>
    public class AutoObjectEditorTests
    {
        /// <summary>
        /// Root of this test's temporary tree; each test gets a new one and TearDown deletes it.
        /// </summary>
        private string m_top;
        private string m_objects;

        /// <summary>
        /// Resolves a name against the test output folder, where the exe, schema and data files
        /// are.
        /// </summary>
        private static string Here(string name)
        {
            return Path.Combine(TestContext.CurrentContext.TestDirectory, name);
        }

        [SetUp]
        public void MakeTree()
        {
            m_top = Path.Combine(Path.GetTempPath(), "aoe-" + Guid.NewGuid().ToString("N"));
            string tools = Path.Combine(m_top, "Tools");
            foreach (string dir in new[] { "ArtTools", "config", "Pipeline" })
                Directory.CreateDirectory(Path.Combine(tools, dir));
            File.WriteAllText(Path.Combine(tools, "config/HomeToolsConfig.xml"),
                "<HomeToolsConfig><Profile ProfileName=\"Coder\" /><ProjectRoots><Path>[HDKRoot]/../Project/</Path></ProjectRoots></HomeToolsConfig>");
            foreach (string schema in Directory.GetFiles(Here("schema"), "*.xsd", SearchOption.AllDirectories))
            {
                // Takes the path below the schema folder (the +1 skips the separator) and
                // recreates it under Tools/schema, subfolders included.
                string copy = Path.Combine(tools, "schema", schema.Substring(Here("schema").Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(schema, copy);
            }
            m_objects = Path.Combine(m_top, "Project/build/objects");
            Directory.CreateDirectory(m_objects);
        }

        [TearDown]
        public void RemoveTree()
        {
            Directory.Delete(m_top, true);
        }

        private void Run(string exportFile, string optionsFile)
        {
            // The response file files.txt is checked later for the object files the run wrote;
            // -useDefaultInventory 1 makes the run add the object to Default.xml.
            string args = string.Format("\"{0}\" -configfile \"{1}\" -projectRoot \"{2}\" -objecttype Prop -objectoptionsfile \"{3}\" "
                + "-localisationFile \"{4}\" -sourceRel furniture/chairs/ -sourceFile armchair -sourceExt .ma "
                + "-p4responseFile \"{5}\" -perforceManagerPath \"{6}\" -useDefaultInventory 1",
                Here("AutoObjectEditor.exe"), exportFile, Path.Combine(m_top, "Project"), optionsFile,
                Here("data/localisation.xml"), Path.Combine(m_top, "files.txt"), Here("PerforceManager.exe"));
            ProcessStartInfo start = new ProcessStartInfo("mono", args);
            start.WorkingDirectory = Path.Combine(m_top, "Tools");
            start.UseShellExecute = false;
            // MONO_IOMAP=all makes mono ignore differences in path case and separators when
            // resolving files.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(start))
            {
                // Waits up to two minutes; if the process does not exit in time, the test fails
                // with this message.
                Assert.That(process.WaitForExit(120000), "the export step did not end");
                Assert.That(process.ExitCode, Is.EqualTo(0));
            }
        }

        private static XmlNodeList Seats(string objectFolder)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(objectFolder, "object.xml"));
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("o", "http://home.scedev.net/schema/object");
            // Returns the position of every seat under the object's furniture element.
            return doc.SelectNodes("/o:objectdef/o:furniture/o:seats/o:seat/o:position", ns);
        }

        [Test]
        public void ExportCreatesTheObjectThenUpdatesIt()
        {
            Run(Here("data/chair_export.xml"), Here("data/chair_options.xml"));

            // The only object folder is named after the new object's uuid.
            string folder = Directory.GetDirectories(m_objects)[0];
            string uuid = Path.GetFileName(folder);
            Assert.That(Seats(folder).Count, Is.EqualTo(2));
            Assert.That(File.ReadAllText(Path.Combine(folder, "metadata.xml")), Does.Contain(">Chair<"));
            Assert.That(File.ReadAllText(Path.Combine(m_top, "files.txt")), Does.Contain(Path.Combine(folder, "object.xml")));
            Assert.That(File.ReadAllText(Path.Combine(m_top, "Project/Build/OfflineContent/Inventory/Default.xml")), Does.Contain(uuid));

            string options = Path.Combine(m_top, "options.xml");
            // Replacing ">New<" with the uuid makes the second run update the existing object
            // rather than create another.
            File.WriteAllText(options, File.ReadAllText(Here("data/chair_options.xml")).Replace(">New<", ">" + uuid + "<"));
            string export = Path.Combine(m_top, "export.xml");
            // A single seat "2 0 2 45"; only its first three numbers come back as the position.
            File.WriteAllText(export, "<Info><Seating><Seat>2 0 2 45</Seat></Seating></Info>");
            Run(export, options);

            // Still only one folder, so the second run did not create a new object.
            Assert.That(Directory.GetDirectories(m_objects), Has.Length.EqualTo(1));
            XmlNodeList seats = Seats(folder);
            Assert.That(seats.Count, Is.EqualTo(1));
            Assert.That(seats[0].InnerText, Is.EqualTo("2 0 2"));
        }
    }
}
