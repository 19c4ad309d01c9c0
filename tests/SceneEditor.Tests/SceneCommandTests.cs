/*
 * Drives the scene editor through its own menus inside the test process. The fixture starts one
 * host with the property editor, sound-bank lister, scene config editor, level editor plug-in and
 * SceneFileCommands. Each test reopens plaza.scene in SetUp and closes it in TearDown. Modal
 * dialogs are answered through SceneProject.WhenShown, which has to be armed before the click that
 * shows them. The fixture is NonParallelizable because the host, the static plug-in field and PATH
 * are shared by the whole process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AgeRating;
using NUnit.Framework;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Host;
using SceneEditor;
using SceneEditor.Sound;

namespace SceneEditor.Tests
{
    /// <summary>
    /// The scene commands from the editor's menus (description, age ratings, package, explore), the sound-bank
    /// browser and the validation after load, save and export, on a scene with a sound bank.
    /// </summary>
    [TestFixture, NonParallelizable]
    public class SceneCommandTests
    {
        private string m_project;
        private ApplicationHostService m_host;
        private SceneFileCommands m_commands;
        private SceneDocument m_scene;

        [OneTimeSetUp]
        public void StartEditor()
        {
            m_project = SceneProject.Make();
            m_host = new ApplicationHostService("SceneCommandTests");
            m_commands = new SceneFileCommands();
            // The private static m_plugins field of LevelEditorApplication is set by reflection to
            // this host's plug-in dictionary.
            typeof(LevelEditorApplication).GetField("m_plugins", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, m_host.Plugins);
            m_host.Plugins.Add(new DomPropertyEditor());
            m_host.Plugins.Add(new BankLister());
            m_host.Plugins.Add(new SceneConfigEditor("scene"));
            m_host.Plugins.Add(new LevelEditorPlugin());
            m_host.Plugins.Add(m_commands);
            // The host is started only after every plug-in has been added.
            m_host.Start();
        }

        /// <summary>Opens a scene with a sound bank (sounds door, rain and a hidden one) and an ambient sound "wind" that no bank has.</summary>
        [SetUp]
        public void OpenScene()
        {
            string sounds = Path.Combine(m_project, "build/sounds");
            Directory.CreateDirectory(sounds);
            // The bank lists door and rain as visible sounds and secret as hidden.
            File.WriteAllText(Path.Combine(sounds, "sfx.bank"), "<bank><sounds><sound><name>door</name></sound><sound><name>rain</name></sound>" +
                "<sound><name>secret</name><hide>True</hide></sound></sounds></bank>");
            // sfx.bnk is the file that the scene's sfx asset points to, and that packaging must
            // add.
            File.WriteAllText(Path.Combine(sounds, "sfx.bnk"), "BNK");
            string path = Path.Combine(m_project, "build/scenes/plaza.scene");
            // The bank object refers to asset sfx. The ambient sound wind is listed by no bank,
            // and that is the warning the validation test looks for.
            File.WriteAllText(path, "<gap:game xmlns='http://home.soltaza.net/schema/sceneeditor/1_3_0' xmlns:gap='gap' " +
                "xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' name='Game'><gap:gameObjectFolder name='Game Objects'>" +
                "<gap:gameObject xsi:type='soundBankType' name='bank'><file ref='#sfx'/></gap:gameObject>" +
                "<gap:gameObject xsi:type='ambientSoundType' name='wind' ambient_sound='wind'/></gap:gameObjectFolder>" +
                "<gap:assetFolder name='Assets'><gap:asset xsi:type='gap:scriptedAssetType' name='sfx' " +
                "source='file://resource_root//build/sounds/sfx.bnk'/></gap:assetFolder>" + // a link as the editor writes it
                "<gap:toc><gap:entry name='gameObjectFolder' location='#Game Objects'/><gap:entry name='assetFolder' location='#Assets'/></gap:toc></gap:game>");
            SceneConfigEditor editor = m_host.Plugins.GetPlugin<SceneConfigEditor>();
            m_scene = (SceneDocument)m_commands.OpenDocument(path, editor.EditorInfo.FileType);
            // Activating with a control whose Tag is the document makes this scene the one the
            // menu commands act on.
            editor.Activate(new Control { Tag = m_scene });
        }

        [TearDown]
        public void CloseScene()
        {
            m_host.Plugins.GetPlugin<SceneConfigEditor>().CloseDocument(m_scene);
        }

        private string ScenePath(string extension)
        {
            return Path.Combine(m_project, "build/scenes/plaza" + extension);
        }

        private void Click(string menu, string item)
        {
            // Menu text is matched with the '&' access-key markers removed. Single fails the test
            // if a menu or item is missing or appears twice.
            ToolStripMenuItem top = m_host.MainForm.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(m => m.Text.Replace("&", "") == menu);
            top.DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == item).PerformClick();
        }

        [Test]
        public void TheSoundBrowserListsTheBanksVisibleSounds()
        {
            BankLister banks = m_host.Plugins.GetPlugin<BankLister>();
            // A visible sound resolves to a root type, while the hidden sound gives null.
            Assert.AreEqual("ScreamBank", banks.GetRootType("door"));
            Assert.IsNull(banks.GetRootType("secret"));
        }

        [Test]
        public void EditDescriptionWritesTheLanguagesNameToTheSdc()
        {
            // The handler is armed before Click, because Click does not return until the modal
            // dialog is closed.
            SceneProject.WhenShown<SdcForm>(form =>
            {
                ((SdcData)form.Controls.OfType<PropertyGrid>().Single().SelectedObject).Name = "Plaza";
                form.DialogResult = DialogResult.OK;
            });
            // The .sdc file is written beside the scene, with the same name.
            Click("Edit", "Edit Description");

            Assert.That(File.ReadAllText(ScenePath(".sdc")), Does.Contain("<LANGUAGE REGION=\"en-GB\">").And.Contain("<NAME>Plaza</NAME>"));
        }

        [Test]
        public void EditAgeRatingsSavesThemWithTheSceneAndTheSdc()
        {
            SceneProject.WhenShown<AgeRatingForm>(form =>
            {
                ((Button)form.Controls.Find("AddNewButton", true).Single()).PerformClick();
                // The age box is a private field, reached through reflection, and its text is set
                // to 12 before Save is clicked.
                AgeRatingItemControl entry = form.Controls.Find("flowLayoutPanel1", true).Single().Controls.OfType<AgeRatingItemControl>().Single();
                ((TextBox)typeof(AgeRatingItemControl).GetField("m_minAgeTextBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(entry)).Text = "12";
                ((Button)form.Controls.Find("SaveButton", true).Single()).PerformClick();
            });
            Click("Edit", "Edit Age Ratings");

            // The rating is stored in both files: as an attribute of age_rating in the scene and
            // as MINIMUM_AGE in the .sdc.
            Assert.That(File.ReadAllText(ScenePath(".scene")), Does.Contain("<age_rating minimum_age=\"12\""));
            Assert.That(File.ReadAllText(ScenePath(".sdc")), Does.Contain("MINIMUM_AGE=\"12\""));
        }

        [Test]
        public void PackageSceneValidatesThenArchivesIntoThePackageFolder()
        {
            // The archive goes to the PackageOutputFolder from the tools config that
            // SceneProject.Make wrote.
            string zip = Path.Combine(Home.Core.Config.Instance.PackageOutputFolder, "plaza.zip");
            bool packaged = false;
            m_commands.OnScenePackaged += (s, e) => packaged = true;
            Click("File", "Package Scene");
            // Packaging completes later, so the loop pumps window messages every 50 ms for up to
            // 60 s until OnScenePackaged fires.
            for (Stopwatch watch = Stopwatch.StartNew(); !packaged && watch.Elapsed.TotalSeconds < 60; Thread.Sleep(50))
                Application.DoEvents();

            Assert.IsTrue(packaged);
            // The scene's log text is the failure message, so a missing archive shows why it is
            // missing.
            Assert.IsTrue(File.Exists(zip), File.ReadAllText(ScenePath(".log.txt")));
            // The wind warning is still present, yet the log must report 0 errors.
            Assert.That(File.ReadAllText(ScenePath(".log.txt")), Does.Contain("Added sounds/sfx.bnk").And.Contain("0 errors"));
        }

        [Test]
        public void ExploreStartsTheFileManagerOnTheScenesFolder()
        {
            // the stand-in for explorer.exe, found on PATH
            string stub = Path.GetFullPath(Path.Combine(TestContext.CurrentContext.TestDirectory, "../../../../../stubs/explorer"));
            // The directory is put first on PATH, so its explorer is found before any other.
            Environment.SetEnvironmentVariable("PATH", stub + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));

            // Only checks that the command runs without an exception.
            Assert.DoesNotThrow(() => Click("File", "Explore..."));
        }

        [Test]
        public void ValidationRunsAfterLoadSaveAndExport()
        {
            string log = Path.Combine(m_project, "build/scenes/validations.xml");
            const string warning = "Sound wind is referenced in an object but it isn't in a referenced SoundBank";
            // Opening the scene in SetUp already ran validation, so the log exists at this point.
            Assert.That(File.ReadAllText(log), Does.Contain(warning));

            // The log is deleted before each step, so finding it again proves that this step wrote
            // it. Dirty is set so that Save has changes to write.
            File.Delete(log);
            m_scene.Dirty = true;
            Assert.IsTrue(m_commands.Save(m_scene));
            Assert.That(File.ReadAllText(log), Does.Contain(warning));

            File.Delete(log);
            Assert.IsTrue(m_commands.ExportToScene(false, true), "warnings don't stop an export");
            Assert.That(File.ReadAllText(log), Does.Contain(warning));
        }
    }
}
