/*
 * Drives the export wizard's forms as a user would, clicking buttons and ticking pipeline boxes,
 * then checks the preset XML they save and the messages the recording host receives. Two further
 * tests feed alias strings to the animation options forms and check the joints and aliases they
 * give back. One RecordingHost, registered under the id the wizard is started with, answers host
 * queries for the whole fixture. Before any test, a temporary tools tree becomes the working
 * folder, and each test gets its own copy of the data presets to save into.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DccComms;
using NUnit.Framework;

namespace ExportWizard.Tests
{
    /// <summary>
    /// Windows Forms controls and their modal dialogs need a single-threaded apartment.
    /// </summary>
    [TestFixture, Apartment(ApartmentState.STA)]
    public class ExportWizardTests
    {
        static TestHosts.RecordingHost Host;
        /// <summary>
        /// Full paths of the host's four joints: arm lies below spine, and tail sits beside spine
        /// under root.
        /// </summary>
        static readonly Dictionary<string, string> Paths = new Dictionary<string, string>
            { { "root", "|root" }, { "spine", "|root|spine" }, { "arm", "|root|spine|arm" }, { "tail", "|root|tail" } };
        string dir;

        [OneTimeSetUp]
        public void PublishHost()
        {
            // The host answers HIPC_GetJoints with all four joint names, HIPC_GetObjectFullPath
            // with that joint's path from Paths, and every other call with 0.
            Host = new TestHosts.RecordingHost("ExportWizardTests", (f, a) =>
                f == "HIPC_GetJoints" ? "root,spine,arm,tail" : f == "HIPC_GetObjectFullPath" ? Paths[(string)a[0]] : (object)0);
            // The options forms run inside a tools tree (found from the working folder) whose config names the user's profile.
            string tools = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            foreach (string folder in new[] { "ArtTools", "config", "Pipeline" })
                Directory.CreateDirectory(Path.Combine(tools, folder));
            File.WriteAllText(Path.Combine(tools, "config/HomeToolsConfig.xml"), "<HomeToolsConfig><Profile ProfileName=\"Internal\" /></HomeToolsConfig>");
            // The working folder stays changed for the rest of the run; nothing sets it back.
            Directory.SetCurrentDirectory(tools);
        }

        [SetUp]
        public void MakeFolder()
        {
            // Presets are copied from the data folder so that each test can save over and change
            // them freely.
            dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(dir, "presets"));
            foreach (string file in Directory.GetFiles(Data("presets")))
                File.Copy(file, Path.Combine(dir, "presets", Path.GetFileName(file)));
        }

        [TearDown]
        public void DeleteFolder() { Directory.Delete(dir, true); }

        static string Data(string name) { return Path.Combine(TestContext.CurrentContext.TestDirectory, "data", name); }

        ExportWizard Open()
        {
            // -dccCommsId matches the id the host was registered under in PublishHost.
            ExportWizard wizard = new ExportWizard(new[] { "-localisationFilePath", Data("localisation.xml"), "-pipelineFile", Data("pipelines.xml"),
                "-exportWizardConfigFilePath", Data("ExportWizardConfig.xml"), "-presetDir", Path.Combine(dir, "presets"),
                "-profilePresetFileOut", Path.Combine(dir, "out.xml"), "-defaultProfile", "Prop", "-profile", "internal",
                "-dccCommsId", "ExportWizardTests", "-hostWnd", "0" });
            wizard.Show();
            return wizard;
        }

        static Dictionary<string, string> PipelinesToRun(string presetFile)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(presetFile);
            // Maps each pipeline id under the pipelineIds object to its value, "1" to run or "0"
            // to skip; a repeated key would make ToDictionary throw.
            return doc.SelectNodes("/Obj/Objects/Object[@type='pipelineIds']/Param").Cast<XmlElement>()
                .ToDictionary(p => p.GetAttribute("key"), p => p.GetAttribute("value"));
        }

        [Test]
        public void ExportSavesTheCompletedPresetAndTellsTheHost()
        {
            using (ExportWizard wizard = Open())
            {
                // Find searches all nested controls, and indexing [0] throws if no control has
                // that name.
                Button export = (Button)wizard.Controls.Find("exportButton", true)[0];
                export.PerformClick();
            }
            Dictionary<string, string> run = PipelinesToRun(Path.Combine(dir, "out.xml"));
            // With nothing changed, the preset runs Export, Build and Validate and skips Thumbnail
            // and Checkin.
            Assert.AreEqual(new[] { "Export", "Build", "Thumbnail", "Validate", "Checkin" }, run.Keys.ToArray());
            Assert.AreEqual("1,1,0,1,0", string.Join(",", run.Values));
            Assert.IsTrue(Host.Received("HomeOnExportWizardComplete 1,1"));
        }

        [Test]
        public void TickingAPipelineMakesACustomPresetThatIsExported()
        {
            using (ExportWizard wizard = Open())
            {
                Control panel = wizard.Controls.Find("pipelineListPanel", true)[0];
                SinglePipelinePanel thumbnail = panel.Controls.Cast<SinglePipelinePanel>().First(p => p.PipelineId == "Thumbnail");
                // Ticking a pipeline that the preset leaves off makes the choice stop matching it,
                // so the exported preset is named "Custom".
                thumbnail.CheckBox.Checked = true;
                ((Button)wizard.Controls.Find("exportButton", true)[0]).PerformClick();
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(dir, "out.xml"));
            Assert.AreEqual("Custom", doc.SelectSingleNode("/Obj/Param[@key='presetName']/@value").Value);
            Assert.AreEqual("1", PipelinesToRun(Path.Combine(dir, "out.xml"))["Thumbnail"]);
            // The preset file on disk keeps Thumbnail off, so the tick changes only the exported
            // output.
            Assert.AreEqual("0", PipelinesToRun(Path.Combine(dir, "presets", "Prop_Low.xml"))["Thumbnail"]);
        }

        [Test]
        public void SavingACustomPresetUnderATakenFilenameKeepsItCustom()
        {
            using (ExportWizard wizard = Open())
            {
                Control panel = wizard.Controls.Find("pipelineListPanel", true)[0];
                panel.Controls.Cast<SinglePipelinePanel>().First(p => p.PipelineId == "Build").CheckBox.Checked = false;
                // the name dialog is answered "High" (Prop_High.xml exists), then the refusal is dismissed
                System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 100 };
                answer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms)
                    {
                        if (f == wizard)
                            continue;
                        if (f is GetPresetNameAndLocation)
                            f.Controls.OfType<TextBox>().First().Text = "High";
                        f.DialogResult = f is GetPresetNameAndLocation ? DialogResult.OK : DialogResult.Cancel;
                        return;
                    }
                };
                answer.Start();
                ((Button)wizard.Controls.Find("saveCustomPreset", true)[0]).PerformClick();
                // Disposed once the save click returns, so no tick can close a dialog during the
                // export.
                answer.Dispose();
                ((Button)wizard.Controls.Find("exportButton", true)[0]).PerformClick();
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(dir, "out.xml"));
            Assert.AreEqual("Custom", doc.SelectSingleNode("/Obj/Param[@key='presetName']/@value").Value);
            // After the refused save, the name stays "Custom" and the unticked Build stays off.
            Assert.AreEqual("0", PipelinesToRun(Path.Combine(dir, "out.xml"))["Build"]);
        }
    
        [Test]
        public void AJointGroupWithDescendantsReachesTheJointsBelowItsJoints()
        {
            using (OptionsForms.NonAvatarAnimOptionsForm form = new OptionsForms.NonAvatarAnimOptionsForm(DccComms.DccComms.Get("ExportWizardTests")))
            {
                // Groups are separated by ";" and their fields by "|", each written as name+value;
                // group 1 gives spine compression 40, and group 0 gives arm 70.
                form.SetAliases(new Dictionary<string, string> { { OptionsForms.NonAvatarAnimOptionsForm.NAC,
                    "num+1|enable+True|include+True|comp+40|joints+spine,;num+0|enable+True|include+False|comp+70|joints+arm,;" } });
                Dictionary<string, OptionsForms.JointCompInfo> joints = form.GetJointCompInfoList().ToDictionary(j => j.Name);
                Assert.AreEqual(40, joints["spine"].CompressionValue);
                Assert.AreEqual(70, joints["arm"].CompressionValue);
                // tail lies below neither spine nor arm, so no group reaches it and it stays
                // disabled; arm, though below spine, keeps its own group's 70.
                Assert.IsFalse(joints["tail"].Enable);
                // The alias string comes back exactly as it was set.
                Assert.AreEqual("num+1|enable+True|include+True|comp+40|joints+spine,;num+0|enable+True|include+False|comp+70|joints+arm,;",
                    form.GetAliases()[OptionsForms.NonAvatarAnimOptionsForm.NAC]);
            }
        }

        [Test]
        public void TheAvatarFormReadsAndWritesItsOptionsAndAFilterPresetSetsItsJoints()
        {
            // The avatar form comes from OptionsConfig rather than a constructor; GetForm gives
            // the form that the using block disposes.
            OptionsForms.IGroupOptionsForm form = OptionsForms.OptionsConfig.GetOptionsDialog(OptionsForms.OptionsConfig.AvatarAnimation, null);
            using (form.GetForm())
            {
                form.SetAliases(new Dictionary<string, string> { { OptionsForms.AnimOptionsForm.ACP, "HeadNeck, 2, True; Hips,3,true" },
                    { OptionsForms.AnimOptionsForm.PRESET, "LowerBody" } });
                Dictionary<string, string> aliases = form.GetAliases();
                // The written list covers every body part in a fixed order, each entry ending in
                // ";". Given parts are lower-cased, stripped of spaces and get their flag written
                // as "True", while each part not given is added as 0,False.
                Assert.AreEqual("headneck,2,True;leftarm,0,False;lefthand,0,False;leftfingers,0,False;leftleg,0,False;rightarm,0,False;"
                    + "righthand,0,False;rightfingers,0,False;rightleg,0,False;hips,3,True;spine,0,False;pelvis,0,False;", aliases[OptionsForms.AnimOptionsForm.ACP]);
                // The LowerBody filter preset sets the root to Pelvis, prunes at Spine3 and
                // ignores nothing.
                Assert.AreEqual(new[] { "LowerBody", "Pelvis", "Spine3", "" }, new[] { OptionsForms.AnimOptionsForm.PRESET, OptionsForms.AnimOptionsForm.SETROOT,
                    OptionsForms.AnimOptionsForm.PRUNE, OptionsForms.AnimOptionsForm.IGNORE }.Select(k => aliases[k]).ToArray());
            }
        }
    }
}
