using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace HdkApiSceneEditor.Tests
{
    /// <summary>PS3 > Launch Home in the scene editor starts the target's run tool on the open scene.</summary>
    [TestFixture, NonParallelizable]
    public class TargetLaunchTests
    {
        [DllImport("libc")]
        private static extern int symlink(string target, string link);

        [Test]
        public void LaunchHomeStartsTheRunToolWithTheScene()
        {
            ScriptEditor.OpenScene("launched").Dirty = true;   // a new scene: Launch saves it first
            string sn = Path.Combine(ScriptEditor.Project, "../sn");
            Directory.CreateDirectory(Path.Combine(sn, "bin"));
            File.Copy(Path.Combine(TestContext.CurrentContext.TestDirectory, "ps3run.exe"), Path.Combine(sn, "bin/ps3run.exe"));
            Environment.SetEnvironmentVariable("SN_PS3_PATH", sn);
            // the launch names the build folder "Build/" (as on a case-blind disk): linked to build/, as README says
            symlink("build", Path.Combine(ScriptEditor.Project, "Build"));
            File.WriteAllText(Path.Combine(ScriptEditor.Project, "build/HomeDeveloper.self"), "");

            ScriptEditor.Host.MainForm.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(m => m.Text == "PS3")
                .DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == "Launch Home").PerformClick();
            string log = Path.Combine(sn, "bin/ps3run.log");
            for (int i = 0; i < 100 && !File.Exists(log); i++)
                Thread.Sleep(100);
            string build = Path.Combine(ScriptEditor.Project, "Build/");
            StringAssert.Contains("-r -f " + build + " -h " + build + " " + build + "HomeDeveloper.self --scene scenes/launched.scene", File.ReadAllText(log));
        }
    }
}
