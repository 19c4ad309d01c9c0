/*
 * Runs the ObjCatManConsole program under mono as a separate process, against a tools tree and
 * project built inside a depot workspace. The one-time setup writes the tools config and the
 * console's ocmconfig.xml, then creates two objects through ObjectManager and keeps their uuids.
 * It then closes the search finder and deletes object.db so the console builds its own. Each test
 * calls Run, which fails on timeout or a non-zero exit and returns standard output, then checks
 * files under the objects folder or the depot's fstat output. All tests share one tree, so files
 * one test adds or changes stay for the rest.
 */
using System;
using System.Diagnostics;
using System.IO;
using Home.Object;
using NUnit.Framework;

namespace ObjCatManConsole.Tests
{
    /// <summary>
    /// Makes a tools tree and a project with two objects, then runs the console in a working
    /// folder whose resources/ocm/ocmconfig.xml points at them.
    /// </summary>
    [TestFixture]
    public class CatalogueTests
    {
        /// <summary>
        /// m_top is the workspace root, m_work is the console's working folder, and m_objects is
        /// the project's objects folder.
        /// </summary>
        string m_top, m_work, m_objects;
        Games.Tests.TestDepot m_depot;
        /// <summary>
        /// Filled during setup with the two objects' uuids, in creation order.
        /// </summary>
        Uuid[] m_uuids = new Uuid[2];

        [OneTimeSetUp]
        public void MakeObjects()
        {
            // The project sits in a Perforce workspace (the stand-in's depot) for the source-control jobs.
            m_depot = new Games.Tests.TestDepot();
            m_top = m_depot.Workspace;
            string tools = Path.Combine(m_top, "Tools");
            foreach (string dir in new[] { "ArtTools", "config", "Pipeline", "work/resources/ocm" })
                Directory.CreateDirectory(Path.Combine(tools, dir));
            File.WriteAllText(Path.Combine(tools, "config/HomeToolsConfig.xml"),
                "<HomeToolsConfig><Profile ProfileName=\"Coder\" /><ProjectRoots><Path>[HDKRoot]/../Project/</Path></ProjectRoots></HomeToolsConfig>");
            string project = Path.Combine(m_top, "Project") + "/";
            m_objects = Path.Combine(project, "build/objects");
            Directory.CreateDirectory(m_objects);
            string schema = Path.Combine(TestContext.CurrentContext.TestDirectory, "schema");
            m_work = Path.Combine(tools, "work");
            File.WriteAllText(Path.Combine(m_work, "resources/ocm/ocmconfig.xml"),
                "<ocmconfig><resource_root>" + project + "</resource_root><object_folder>build/objects/</object_folder><schema_folder>" + schema + "</schema_folder></ocmconfig>");

            // The primer is initialised on the tools folder before ObjectManager.Create, which
            // takes the objects folder, the project root and the schema folder.
            Home.Core.FileUtils.Primer.Initialise(tools);
            ObjectManager.Create(m_objects, project, schema);
            for (int i = 0; i < m_uuids.Length; i++)
            {
                IObjectDef created = ObjectManager.Instance.CreateObject();
                created.GetComponent("header").SetValue("author", "Ann");
                created.Write();
                m_uuids[i] = created.Uuid;
            }
            Home.Object.Search.Finder.Close();
            // The console builds its own index, so this process's database is out of its way.
            File.Delete(Path.Combine(m_objects, "object.db"));
        }

        [OneTimeTearDown]
        public void Remove()
        {
            Directory.Delete(m_depot.Root, true);
        }

        string Run(string args, string path = null)
        {
            // The console is started through mono, with its path quoted so spaces in the test
            // directory survive.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(TestContext.CurrentContext.TestDirectory, "ObjCatManConsole.exe") + "\" " + args);
            start.WorkingDirectory = m_work;
            // UseShellExecute must be false to redirect output and to set environment variables
            // for the child process.
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            // The depot's port and client are passed on, so the console's source-control work
            // lands in the test workspace.
            start.EnvironmentVariables["P4PORT"] = m_depot.P4.Port;
            start.EnvironmentVariables["P4CLIENT"] = m_depot.P4.Client;
            // A given folder goes first on PATH, so its p4 is found before any other.
            if (path != null)
                start.EnvironmentVariables["PATH"] = path + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
            using (Process console = Process.Start(start))
            {
                // Output is read asynchronously before waiting, so a full pipe cannot stall the
                // child while the test waits.
                System.Threading.Tasks.Task<string> output = console.StandardOutput.ReadToEndAsync();
                // The limit is 60 seconds; on timeout the process is killed and the test fails.
                if (!console.WaitForExit(60000))
                {
                    console.Kill();
                    Assert.Fail("the console did not finish");
                }
                // The second, untimed WaitForExit lets the redirected output finish after the
                // timed wait returns.
                console.WaitForExit();
                // The captured output is the failure message, so a non-zero exit shows what the
                // console printed.
                Assert.AreEqual(0, console.ExitCode, output.Result);
                return output.Result;
            }
        }

        [Test]
        public void AllWritesTheCatalogueAndTheLuaCatalogueOfEveryObject()
        {
            Run("-all");
            string catalogue = File.ReadAllText(Path.Combine(m_objects, "ObjectCatalogue.xml"));
            string lua = File.ReadAllText(Path.Combine(m_objects, "luacatalogue.lua"));
            foreach (Uuid uuid in m_uuids)
                StringAssert.Contains(uuid.ToString(), catalogue);
            // The Lua table is keyed by name, and both objects are still "Untitled".
            StringAssert.Contains("objectId[ \"Not localised: Untitled\" ] = ", lua);
        }

        [Test]
        public void UWithoutAUuidShowsTheUsage()
        {
            // Run asserts exit code 0, so -u with no uuid must print its usage and still exit
            // normally.
            StringAssert.Contains("-u", Run("-u"));
        }
    

        [Test]
        public void EAddsEachCatalogueEntryToSourceControl()
        {
            Run("-e");
            // Only the first object's entry is checked, at uuid/catalogueentry.xml under the
            // objects folder.
            string entry = Path.Combine(m_objects, m_uuids[0].ToString(), "catalogueentry.xml");
            string[] fstat = m_depot.P4.run("fstat " + entry);
            CollectionAssert.Contains(fstat, "action add");
        }
    

        [Test]
        public void OdcChecksOutTheObjectsOdcAndWritesItAgain()
        {
            string odc = Path.Combine(m_objects, m_uuids[1].ToString(), "object.odc");
            // The odc is added and submitted, then deleted locally, so the console must check it
            // out and write it again.
            m_depot.P4.run("add " + odc);
            m_depot.P4.run("submit -d odc");
            File.Delete(odc);
            Run("-odc " + m_uuids[1]);
            // fstat lines are matched whole, so the file must be open for edit.
            CollectionAssert.Contains(m_depot.P4.run("fstat " + odc), "action edit");
            Assert.That(File.Exists(odc));
        }
    

        [Test]
        public void RodcRenamesTheUuidOdcToObjectOdcThroughTheCommandLine()
        {
            string folder = Path.Combine(m_objects, m_uuids[0].ToString());
            // A copy named after the uuid is added and submitted so that -rodc has something to
            // rename.
            string longName = Path.Combine(folder, m_uuids[0] + ".odc");
            File.Copy(Path.Combine(folder, "object.odc"), longName);
            m_depot.P4.run("add " + longName);
            m_depot.P4.run("submit -d long");
            // The p4 command line (stubs/Perforce/p4) is started for each file and not waited for.
            string output = Run("-rodc", Path.GetFullPath(Path.Combine(TestContext.CurrentContext.TestDirectory, "../../../../../stubs/Perforce/p4")));
            StringAssert.Contains(m_uuids[0] + ".odc#1 - opened for delete", output);
            StringAssert.Contains("object.odc#1 - opened for add", output);
            Assert.That(File.Exists(Path.Combine(folder, "object.odc")));
        }
    }
}
