/*
 * Starts a real object editor for the tests that derive from this fixture. A temp tools root and
 * project are laid out, the editor's startup steps run on an STA UI thread, and a chair object is
 * created and opened there. Reflection reaches ObjectEditorApplication's private static fields and
 * methods. Work on editor objects goes through OnUi, which marshals it onto the UI thread. Stop
 * closes the form, waits for the thread and deletes the temp tree.
 */
using System;
using System.IO;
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
    public abstract class EditorStart
    {
        /// <summary>
        /// Both sit under one temp top folder, which Stop deletes as the parent of m_tools.
        /// </summary>
        protected string m_tools, m_project;
        /// <summary>
        /// The current directory before Start, restored in Stop.
        /// </summary>
        private string m_workingFolder;
        private Thread m_ui;
        /// <summary>
        /// Uuid of the chair that Start creates and opens in the editor.
        /// </summary>
        protected Uuid m_chair;

        [OneTimeSetUp]
        public void Start()
        {
            string top = Path.Combine(Path.GetTempPath(), "oe-" + Guid.NewGuid().ToString("N"));
            m_tools = Path.Combine(top, "Tools");
            m_project = Path.Combine(top, "Project");
            foreach (string dir in new[] { "ArtTools", "config", "Pipeline" })
                Directory.CreateDirectory(Path.Combine(m_tools, dir));
            CopyFolder(Path.Combine(TestContext.CurrentContext.TestDirectory, "schema"), Path.Combine(m_tools, "schema"));
            // The tools config names a Coder profile, a project root path and no source control.
            File.WriteAllText(Path.Combine(m_tools, "config/HomeToolsConfig.xml"),
                "<HomeToolsConfig><Profile ProfileName=\"Coder\" /><ProjectRoots><Path>[HDKRoot]/../Project/</Path></ProjectRoots><SourceControl>None</SourceControl></HomeToolsConfig>");
            Directory.CreateDirectory(Path.Combine(m_project, "build/objects"));
            Directory.CreateDirectory(Path.Combine(m_project, "Build/OfflineContent/Objects"));
            // An empty object catalogue in its schema namespace.
            File.WriteAllText(Path.Combine(m_project, "Build/OfflineContent/Objects/ObjectCatalogue.xml"), "<object_catalogue xmlns=\"http://home.scedev.net/schema/objectcatalogue\" />");
            m_workingFolder = Directory.GetCurrentDirectory();
            // The tools root becomes the current directory before the editor starts, and stays so
            // until Stop.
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
                // Stores the host in the private static m_host. m_editor gets whatever LoadPlugins
                // returns for the host's plugins.
                Static("m_host").SetValue(null, host);
                Static("m_editor").SetValue(null, Call("LoadPlugins", host.Plugins));
                host.Start();
                Call("PostInitialise", host);
                // Run blocks this thread and pumps its messages until the main form closes.
                Application.Run(host.MainForm);
            });
            // The UI thread must be STA before Start for Windows Forms.
            m_ui.SetApartmentState(ApartmentState.STA);
            m_ui.Start();
            // Polls every 100 ms for up to 600 tries, about 60 seconds, until the host, the form
            // handle and ObjectManager all exist. After that it carries on either way.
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
                // The editor file is written after chair.Write, so the object's folder at
                // chair.Uri.LocalPath already exists.
                File.WriteAllText(Path.Combine(chair.Uri.LocalPath, ObjectManager.EditorFilename), "<editor xmlns=\"http://home.scedev.net/schema/object\" />");
                ObjectEditorApplication.Host.Plugins.GetPlugin<ObjectEditorFileCommands>().OpenObject(chair.Uuid);
                return chair.Uuid;
            });
        }

        [OneTimeTearDown]
        public void Stop()
        {
            // Clearing Dirty before Close avoids an unsaved-changes prompt. Closing the form ends
            // Application.Run on the UI thread.
            if (ObjectEditorApplication.Host != null)
                OnUi(() => { DomDocument.ActiveDocument.Dirty = false; ObjectEditorApplication.Host.MainForm.Close(); return 0; });
            // Waits up to 10 seconds for the UI thread to end before closing the finder and
            // deleting the folders.
            m_ui.Join(10000);
            Home.Object.Search.Finder.Close();
            Directory.SetCurrentDirectory(m_workingFolder);
            Directory.Delete(Path.GetDirectoryName(m_tools), true);
        }

        /// <summary>
        /// Private static field of ObjectEditorApplication by name. A wrong name gives null and
        /// fails at SetValue.
        /// </summary>
        private static FieldInfo Static(string name)
        {
            return typeof(ObjectEditorApplication).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
        }

        /// <summary>
        /// Invokes a private static method of ObjectEditorApplication by name and returns its
        /// result.
        /// </summary>
        private static object Call(string name, params object[] args)
        {
            return typeof(ObjectEditorApplication).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        protected static T OnUi<T>(Func<T> job)
        {
            // Control.Invoke runs the job synchronously on the UI thread and returns its result,
            // cast to T.
            return (T)ObjectEditorApplication.Host.MainForm.Invoke(job);
        }

        private static void CopyFolder(string from, string to)
        {
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                // Cutting from.Length + 1 characters drops the source folder and its separator.
                // For example, ".../schema/sub/a.xsd" becomes "sub/a.xsd" under the target.
                string target = Path.Combine(to, file.Substring(from.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }
    }
}
