using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;

using Home.Core;
using Home.Object;
using Home.Project;
using Pridaren.Dom;
using Home.Assets;
using Home.Assets.Packaging;

namespace Home.Build
{
    /// <summary>
    /// This class validates and builds a <see cref="Home.Project.Project"/> class instance
    /// </summary>
    public class Builder : IBuilder
    {
        /// <summary>
        /// Set by Build; Validate reads this path, so it only works after Build has run.
        /// </summary>
        private string m_projectPath;
        private string m_projectRoot;
        private IProjectWalker m_projectWalker;
        private IProjectReader m_projectReader;

        /// <summary>
        /// Main Build method, builds the objects and scenes of a project file
        /// </summary>
        /// <param name="projectPath">The path to the project (.proj) file</param>
        public void Build(string projectPath)
        {
            this.m_projectPath = projectPath;
            // Object and scene tags are resolved against this folder in PackageItem.
            this.m_projectRoot = Path.GetDirectoryName(projectPath);
            this.m_projectWalker = new ProjectWalker();
            this.m_projectReader = new ProjectReader();
            // Only the nodes under this project's root are packaged; PackageItem rebuilds its own
            // project instance from the root folder.
            Project.Project p = this.m_projectReader.Read(this.m_projectPath);

            // Build the objects first because scenes depend upon them
            Node[] objects = this.m_projectWalker.GetNodesOfType<ObjectNode>(p.Root);
            Console.WriteLine(String.Format("Building 0bjects: {0}", objects.Length));
            foreach(Node node in objects)
            {
                // The cast cannot fail because GetNodesOfType returned only ObjectNode entries.
                ObjectNode o = (ObjectNode)node;
                this.PackageItem(o);
            }

            // Build the scenes next - the objects that they reference exist now in package form
            Node[] scenes = this.m_projectWalker.GetNodesOfType<SceneNode>(p.Root);
            Console.WriteLine(String.Format("Building Scenes: {0}", scenes.Length));
            foreach(Node node in scenes)
            {
                SceneNode s = (SceneNode)node;
                this.PackageItem(s);
            }
        }

        /// <summary>
        /// Packages a supported HDK type
        /// </summary>
        /// <param name="obj"></param>
        public void PackageItem(Node obj)
        {
            Packager p = null;
            // Clearing the singleton lets ObjectManager.Create below start fresh for each item
            // instead of reusing state from the previous package.
            Home.Object.ObjectManager.Instance = null;

            string gameRoot = this.m_projectRoot;
            string buildRoot = Path.Combine(gameRoot, "build");
            string buildObjectsDir = Path.Combine(buildRoot, "objects");
            string archiveTempDir = Path.Combine(Path.GetTempPath(), "HDK_ArchiveTemp");
            string finalOutputZipDir = Config.Instance.PackageOutputFolder;


            // The primer and persister are set up again on every call, once per object and once
            // per scene.
            Home.Core.FileUtils.Primer.Initialise(); 
            Pridaren.Dom.DomPersister.RegisterPersister(new ObjectFilePersister("oxml"));

            // This checks if the schema directory exists and if it doesn't, throws an exception
            string schemaDir = Path.Combine(PathUtils.GetToolsRoot(), "schema");
            if (!Directory.Exists(schemaDir))
            {
                throw new Exception(String.Format("Schema directory {0} doesn't exist", schemaDir));
            }
            
            // Schema lookups are resolved from the tools schema folder checked just above.
            DomSchemaRegistry.SchemaResolver = new Pridaren.Utilities.FileStreamResolver(schemaDir);

            ObjectManager.Create(buildObjectsDir, gameRoot, schemaDir, false);

            Project.Project currentProject = new Project.Project();
            currentProject.Location = this.m_projectRoot;
            currentProject.ProjectRoot = this.m_projectPath;
            // The node tag holds the item path relative to the project root.
            string path = Project.Project.ToAbsolutePath(currentProject, obj.Tag.ToString());
            // A node that is neither an object nor a scene leaves p null, and setting its options
            // then throws.
            if (obj is ObjectNode)
            {
                p = Factory.CreateObjectPackager(path, buildRoot, archiveTempDir, null, null, null, false);
            }
            if (obj is SceneNode)
            {
                p = Factory.CreateScenePackager(path, buildRoot, archiveTempDir, null, null, null, false, null);
            }

            // Set the options on the packager
            p.Options.DeleteArchive = true;
            // With DeleteArchive set, the temporary archive is removed and only the zip in this
            // folder remains.
            p.Options.ZipOutputDirectory = finalOutputZipDir;

            // Call create to build the package
            p.Create();
        }

   
        /// <summary>
        /// Validate the HDK project (.xml) file against it's xml schema (.xsd) file
        /// </summary>
        private void Validate()
        {
            if (!File.Exists(this.m_projectPath))
            {
                throw new Exception(String.Format("The HDK Project file: {0} does not exist", this.m_projectPath));
            }

            try
            {
                // Create an XMlReaderSettings object and set the schema 
                XmlReaderSettings schemaSettings = new XmlReaderSettings();
                // Only elements in this namespace are checked against the fixed schema file.
                schemaSettings.Schemas.Add("http://home.hdk", Path.Combine(Path.Combine(PathUtils.GetToolsRoot(), "schema"), "Project.xsd"));
                schemaSettings.ValidationType = ValidationType.Schema;
                
                XmlReader reader = XmlReader.Create(this.m_projectPath, schemaSettings);

                // Create the XmlDocument adn then validate it
                XmlDocument doc = new XmlDocument();
                // Loading through the validating reader already raises schema errors while
                // reading.
                doc.Load(reader);

                System.Xml.Schema.ValidationEventHandler eventHandler = new System.Xml.Schema.ValidationEventHandler(Builder.ValidationEventHandler);
                // Schema errors are only printed by the handler, so an invalid file does not stop
                // the build.
                doc.Validate(eventHandler);

                // Cleanup
                doc = null;
                reader.Close();
                reader = null;
            }
            catch (XmlException)
            {
                // Malformed XML is reported as an unrecognised format, and the original exception
                // is not kept.
                throw new Exception("HDK Project file is not of a recognised format");
            }
        }


        /// <summary>
        /// Only errors and warnings are printed; other severities are ignored.
        /// </summary>
        private static void ValidationEventHandler(object sender, System.Xml.Schema.ValidationEventArgs e)
        {
            switch (e.Severity)
            {
                case System.Xml.Schema.XmlSeverityType.Error:
                    Console.WriteLine("Error: {0}", e.Message);
                    break;
                case System.Xml.Schema.XmlSeverityType.Warning:
                    Console.WriteLine("Warning {0}",e.Message);
                    break;
            }
        }
    }
}
