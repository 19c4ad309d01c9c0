using System;
using System.IO;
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
            // lower case: the editor lower-cases scene paths (for case-blind disks)
            string top = Path.Combine(Path.GetTempPath(), "sceneeditortests" + Guid.NewGuid().ToString("N"));
            string tools = Path.Combine(top, "Tools");
            string project = Path.Combine(top, "project");
            foreach (string dir in new[] { "ArtTools", "config", "Pipeline" })
                Directory.CreateDirectory(Path.Combine(tools, dir));
            Directory.CreateDirectory(Path.Combine(project, "build/scenes"));
            File.WriteAllText(Path.Combine(tools, "config/HomeToolsConfig.xml"),
                "<HomeToolsConfig><Profile ProfileName=\"External\" /><ProjectRoots><Path>[HDKRoot]/../project/</Path></ProjectRoots>" +
                "<SourceControl>None</SourceControl><SceneVersion>1.3.0</SceneVersion></HomeToolsConfig>");
            Home.Core.FileUtils.Primer.Initialise(tools);

            DomSchemaRegistry.SchemaResolver = new Pridaren.Utilities.FileStreamResolver(Path.Combine(TestContext.CurrentContext.TestDirectory, "Schema") + "/");
            DomSchemaRegistry.Load("sceneeditor.xsd");
            DomXmlPersister.ResourceRoot = Home.Core.PathUtils.Simplify(Home.Core.PathUtils.GetProjectRoot());
            return project;
        }
    }
}
