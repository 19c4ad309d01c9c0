using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Home.Object;
using Home.ObjectEditor;
using Home.ObjectEditor.Commands;
using NUnit.Framework;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Host;
using Pridaren.Utilities;

namespace HomeObjectEditor.Tests
{
    /// <summary>
    /// Starts the object editor as ObjectEditorApplication.Main does (on its own UI thread, its
    /// plug-ins loaded by its own LoadPlugins and PostInitialise) in a tools root and project the
    /// fixture makes; each test runs a job on the UI thread through the editor's own commands.
    /// </summary>
    [TestFixture, NonParallelizable]
    public class EditorTests
    {
        private string m_tools, m_project, m_workingFolder;
        private Thread m_ui;
        private Uuid m_chair;

        [OneTimeSetUp]
        public void Start()
        {
            string top = Path.Combine(Path.GetTempPath(), "oe-" + Guid.NewGuid().ToString("N"));
            m_tools = Path.Combine(top, "Tools");
            m_project = Path.Combine(top, "Project");
            foreach (string dir in new[] { "ArtTools", "config", "Pipeline" })
                Directory.CreateDirectory(Path.Combine(m_tools, dir));
            CopyFolder(Path.Combine(TestContext.CurrentContext.TestDirectory, "schema"), Path.Combine(m_tools, "schema"));
            File.WriteAllText(Path.Combine(m_tools, "config/HomeToolsConfig.xml"),
                "<HomeToolsConfig><Profile ProfileName=\"Coder\" /><ProjectRoots><Path>[HDKRoot]/../Project/</Path></ProjectRoots><SourceControl>None</SourceControl></HomeToolsConfig>");
            Directory.CreateDirectory(Path.Combine(m_project, "build/objects"));
            Directory.CreateDirectory(Path.Combine(m_project, "Build/OfflineContent/Objects"));
            File.WriteAllText(Path.Combine(m_project, "Build/OfflineContent/Objects/ObjectCatalogue.xml"), "<object_catalogue xmlns=\"http://home.scedev.net/schema/objectcatalogue\" />");
            m_workingFolder = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(m_tools);

            // Main's steps, with the schema folder of this tools root in place of <program>/../Schema
            m_ui = new Thread(() =>
            {
                new Home.ObjectEditor.ApplicationLocalisation();
                ApplicationHostService host = new ApplicationHostService(ObjectEditorApplication.ApplicationName);
                Home.Core.FileUtils.Primer.Initialise();
                DomSchemaRegistry.SchemaResolver = new FileStreamResolver(Path.Combine(m_tools, "schema"));
                DomSchemaRegistry.Load("ObjectEditor.xsd");
                DomXmlPersister.ResourceRoot = Home.Core.PathUtils.GetProjectRoot();
                Static("m_host").SetValue(null, host);
                Static("m_editor").SetValue(null, Call("LoadPlugins", host.Plugins));
                host.Start();
                Call("PostInitialise", host);
                Application.Run(host.MainForm);
            });
            m_ui.SetApartmentState(ApartmentState.STA);
            m_ui.Start();
            for (int i = 0; i < 600 && (ObjectEditorApplication.Host == null || !ObjectEditorApplication.Host.MainForm.IsHandleCreated || ObjectManager.Instance == null); i++)
                Thread.Sleep(100);

            m_chair = OnUi(() =>
            {
                IObjectDef chair = ObjectManager.Instance.CreateObject();
                ObjectLocalisedItem name = chair.CreateLocalisedItem("chair_name");
                name.SetLocalisedPhrase("en-GB", "Chair");
                chair.AddLocalisedItem(name);
                chair.AddComponent(chair.CreateComponent("furniture"));
                chair.AddLocalResource(chair.CreateLocalResource("model", "furniture/chair.mdl"));
                chair.Write();
                File.WriteAllText(Path.Combine(chair.Uri.LocalPath, ObjectManager.EditorFilename), "<editor xmlns=\"http://home.scedev.net/schema/object\" />");
                ObjectEditorApplication.Host.Plugins.GetPlugin<ObjectEditorFileCommands>().OpenObject(chair.Uuid);
                return chair.Uuid;
            });
        }

        [OneTimeTearDown]
        public void Stop()
        {
            if (ObjectEditorApplication.Host != null)
                OnUi(() => { DomDocument.ActiveDocument.Dirty = false; ObjectEditorApplication.Host.MainForm.Close(); return 0; });
            m_ui.Join(10000);
            Home.Object.Search.Finder.Close();
            Directory.SetCurrentDirectory(m_workingFolder);
            Directory.Delete(Path.GetDirectoryName(m_tools), true);
        }

        private static FieldInfo Static(string name)
        {
            return typeof(ObjectEditorApplication).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
        }

        private static object Call(string name, params object[] args)
        {
            return typeof(ObjectEditorApplication).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        private static T OnUi<T>(Func<T> job)
        {
            return (T)ObjectEditorApplication.Host.MainForm.Invoke(job);
        }

        private static void CopyFolder(string from, string to)
        {
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(to, file.Substring(from.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }

        [Test]
        public void OpeningAnObjectBindsTheTreeAndOverview()
        {
            Assert.AreEqual(m_chair, OnUi(() => ObjectEditorApplication.Editor.CurrentObject.Uuid));
            Assert.Greater(OnUi(() => ObjectEditorApplication.Editor.TreeLister.Nodes.Count), 0);
        }

        [Test]
        public void SaveWritesTheObjectAndItsValidationLog()
        {
            string objectFile = OnUi(() =>
            {
                ObjectDocumentEditor editor = ObjectEditorApplication.Editor;
                editor.PropertyGrid.SelectItem(editor.CurrentObject.GetComponent("header"));
                new EditProperty(editor.CurrentObject.GetComponent("header"), "author", "", "Ann").Do();
                editor.Plugins.GetPlugin<ObjectEditorFileCommands>().Save(DomDocument.ActiveDocument);
                return editor.CurrentObject.ObjectFileUri.LocalPath;
            });
            StringAssert.Contains(">Ann<", File.ReadAllText(objectFile));
            Assert.IsTrue(File.Exists(Path.Combine(Path.GetDirectoryName(objectFile), ObjectManager.ValidationsFilename)));
        }

        [Test]
        public void DeletingAComponentIsUndone()
        {
            bool[] has = OnUi(() =>
            {
                IObjectDef o = ObjectEditorApplication.Editor.CurrentObject;
                DeleteItem delete = new DeleteItem(o.GetComponent("furniture"), false);
                delete.Do();
                bool afterDelete = o.Components.ContainsKey("furniture");
                delete.Undo();
                return new[] { afterDelete, o.Components.ContainsKey("furniture") };
            });
            CollectionAssert.AreEqual(new[] { false, true }, has);
        }

        [Test]
        public void PastingALocalisedItemRenamesTheCopy()
        {
            string[] references = OnUi(() =>
            {
                IObjectDef o = ObjectEditorApplication.Editor.CurrentObject;
                IParentable copy = ((IObjectClonable)o.GetLocalisedItem("chair_name")).Clone(o);
                new PasteItem(null, copy).Do();
                return o.LocalisedItems.Select(i => i.Reference).ToArray();
            });
            CollectionAssert.Contains(references, "chair_name1");
        }

        [Test]
        public void ResourceOverridesAreWrittenAndTheirDeleteIsUndone()
        {
            string resources = OnUi(() =>
            {
                IObjectDef o = ObjectEditorApplication.Editor.CurrentObject;
                ObjectLocalResource model = (ObjectLocalResource)o.GetResource(o.Resources[0].Name);
                ResourceOverride german = new ResourceOverride("de-DE", "furniture/chair_de.mdl", 12, 3);
                model.AddResourceOverride(german);
                DeleteResourceOverride delete = new DeleteResourceOverride(model, german, false);
                delete.Do();
                delete.Undo();
                o.Write();
                return File.ReadAllText(o.ResourceFileUri.LocalPath);
            });
            StringAssert.Contains("<override locale=\"de-DE\" file=\"furniture/chair_de.mdl\" min_age=\"12\" parental_control_level=\"3\"", resources);
        }
    
        [Test]
        public void PreviewOnTargetStartsTheRunToolWithTheObject()
        {
            string sn = Path.Combine(Path.GetDirectoryName(m_tools), "sn");
            Directory.CreateDirectory(Path.Combine(sn, "bin"));
            File.Copy(Path.Combine(TestContext.CurrentContext.TestDirectory, "ps3run.exe"), Path.Combine(sn, "bin/ps3run.exe"));
            Environment.SetEnvironmentVariable("SN_PS3_PATH", sn);
            OnUi(() => { ObjectEditorApplication.Host.Plugins.GetPlugin<ObjectCommands>().DoCommand(ObjectCommands.Command.kViewOnPS3); return 0; });
            string log = Path.Combine(sn, "bin/ps3run.log");
            for (int i = 0; i < 100 && !File.Exists(log); i++) Thread.Sleep(100);
            StringAssert.Contains("--object " + m_chair + " --context furniture", File.ReadAllText(log));
        }

        [Test]
        public void ImportingLocalisationSetsThePhrasesOfTheTable()
        {
            string table = Path.Combine(m_project, "phrases.xml");
            File.WriteAllText(table, "<PHRASES><PHRASE><TEXT ID=\"REF\">chair_name</TEXT><TEXT ID=\"fr-FR\">Chaise</TEXT></PHRASE></PHRASES>");
            Home.Localisation.Localisation phrases = new Home.Localisation.Localisation();
            phrases.LoadLocalisationsFromFile(table);
            string french = OnUi(() =>
            {
                IObjectDef o = ObjectEditorApplication.Editor.CurrentObject;
                LocalisationExport.LocalisationExportCommandClient.Import(o, phrases);
                return o.GetLocalisedItem("chair_name").GetLocalisedPhrase("fr-FR");
            });
            Assert.AreEqual("Chaise", french);
        }
    }
}
