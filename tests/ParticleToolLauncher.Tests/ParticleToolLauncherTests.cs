/*
 * Builds a tools tree with an External profile and a project beside it, and copies a test editor
 * into the place the launcher looks. It then runs ParticleToolLauncher under mono with a file name
 * containing quotes. Finally it waits for the editor's log and checks two things: the registry
 * value the launcher wrote, and the file and resource path the editor received.
 */
using System.IO;
using Microsoft.Win32;
using NUnit.Framework;
using Run = AnimCompressionPreset.Tests.Run;

namespace ParticleToolLauncher.Tests
{
    [TestFixture]
    public class ParticleToolLauncherTests
    {
        [Test]
        public void LauncherSetsTheResourcePathAndStartsTheEditorWithTheFile()
        {
            // A tools tree with its config, a project beside it, and the editor in its place.
            string top = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string tools = Path.Combine(top, "Tools");
            foreach (string dir in new[] { "ArtTools", "config", "Pipeline", "work" })
                Directory.CreateDirectory(Path.Combine(tools, dir));
            File.WriteAllText(Path.Combine(tools, "config/HomeToolsConfig.xml"),
                "<HomeToolsConfig><Profile ProfileName=\"External\" /><ProjectRoots><Path>[HDKRoot]/../Project/</Path></ProjectRoots></HomeToolsConfig>");
            string editorDir = Path.Combine(tools, "External/ZALLENIX/ZALLENIXTools/ZALLENIXParticleTool");
            Directory.CreateDirectory(editorDir);
            File.Copy(Path.Combine(TestContext.CurrentContext.TestDirectory, "effecttool.exe"), Path.Combine(editorDir, "effecttool.exe"));

            // The launcher is expected to pass the name on without its quotes, as the log check
            // below shows.
            Run.Mono("ParticleToolLauncher.exe", Path.Combine(tools, "work"), "fire \"big\".efx");

            string log = Path.Combine(editorDir, "effecttool.log");
            // The editor runs on its own, so the log is polled up to 100 times, 100 ms apart,
            // about 10 seconds in all.
            for (int i = 0; i < 100 && !File.Exists(log); i++)
                System.Threading.Thread.Sleep(100);
            // The expected value keeps the double slash exactly as the launcher writes it.
            string expectedResources = Path.Combine(top, "Project") + "//Build";
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\SOLROLIATools\ZALLENIXEffectTool\"))
                Assert.AreEqual(expectedResources, key.GetValue("ResourcePath"));
            StringAssert.Contains("file=fire big.efx resources=" + expectedResources, File.ReadAllText(log));
        }
    }
}
