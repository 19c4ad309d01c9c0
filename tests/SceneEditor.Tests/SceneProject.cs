using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NUnit.Framework;
using Pridaren.Dom;

namespace SceneEditor.Tests
{
    public static class SceneProject
    {
        /// <summary>
        /// A tools tree (ArtTools, config, Pipeline) with the project beside it, as the editor finds them, and, as
        /// LevelEditorApplication.Run sets them, the schemas and the resource root; returns the project folder.
        /// </summary>
        public static string Make()
        {
            // once a run: the tools config, tools root and resource root are read once and kept
            if (s_project != null)
                return s_project;
            // lower case: the editor lower-cases scene paths (for case-blind disks)
            string top = Path.Combine(Path.GetTempPath(), "sceneeditortests" + Guid.NewGuid().ToString("N"));
            string tools = Path.Combine(top, "Tools");
            string project = Path.Combine(top, "project");
            foreach (string dir in new[] { "ArtTools", "config", "Pipeline" })
                Directory.CreateDirectory(Path.Combine(tools, dir));
            Directory.CreateDirectory(Path.Combine(project, "build/scenes"));
            File.WriteAllText(Path.Combine(tools, "config/HomeToolsConfig.xml"),
                "<HomeToolsConfig><Profile ProfileName=\"External\" /><ProjectRoots><Path>[HDKRoot]/../project/</Path></ProjectRoots>" +
                "<SourceControl>None</SourceControl><SceneVersion>1.3.0</SceneVersion>" +
                "<PackageOutputFolder>" + Path.Combine(top, "packages") + "</PackageOutputFolder></HomeToolsConfig>");
            Home.Core.FileUtils.Primer.Initialise(tools);

            DomSchemaRegistry.SchemaResolver = new Pridaren.Utilities.FileStreamResolver(Path.Combine(TestContext.CurrentContext.TestDirectory, "Schema") + "/");
            DomSchemaRegistry.Load("sceneeditor.xsd");
            DomXmlPersister.ResourceRoot = Home.Core.PathUtils.Simplify(Home.Core.PathUtils.GetProjectRoot());
            return s_project = project;
        }

        private static string s_project;

        /// <summary>Acts on the next dialog of type T that the editor shows, while its modal loop runs.</summary>
        public static void WhenShown<T>(Action<T> act) where T : Form
        {
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null)
                    return;
                timer.Stop();
                act(form);
            };
            timer.Start();
        }

        /// <summary>The plug-in of type T that an earlier fixture added to the editor's (process-wide) plug-ins, else a new one added.</summary>
        public static T Plugin<T>(Pridaren.Editors.Plugins.PluginDictionary plugins, Func<T> create) where T : class, Pridaren.Editors.Plugins.IPlugin
        {
            T plugin = plugins.TryGetPlugin<T>();
            if (plugin == null)
                plugins.Add(plugin = create());
            return plugin;
        }
    }
}
