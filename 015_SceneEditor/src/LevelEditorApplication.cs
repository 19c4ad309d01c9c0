using System;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;
using System.IO;

using Home.Object;
using Home.Object.Search;
using Home.Core;

using Pridaren.Dom;
using Pridaren.Editors;
using Pridaren.Editors.Services;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Host;
using Pridaren.Games.Editors;
using Pridaren.Games.Viewers;
using Pridaren.Dom.Editors;
using Pridaren.Utilities;
using LayerLister = Pridaren.Games.Editors.LayerLister;
using PrototypeLister = Pridaren.Games.Editors.PrototypeLister;
using AssetDropConverter = Pridaren.Games.Editors.AssetDropConverter;
using PrototypeDropConverter = Pridaren.Games.Editors.PrototypeDropConverter;

namespace SceneEditor
{
    /// <summary>
    /// Program entry point and static access to plugins, settings, version numbers and the schema
    /// namespace.
    /// </summary>
    public class LevelEditorApplication
    {
        // NOTE: Changing the namespace and version in this file should also update the schemas and sample scenes

        // attributes
        static bool m_initialising;
        private static int m_majorVersionNumber;
        private static int m_minorVersionNumber;
        private static int m_revisionVersionNumber;
        /// <summary>
        /// Schema types are looked up under this namespace, so it must match the target namespace
        /// of the loaded schemas.
        /// </summary>
        public const string m_schemaNamespace = "http://home.soltaza.net/schema/sceneeditor/1_3_0";

        private static PluginDictionary m_plugins;
        private static SceneEditorSettingsPlugin m_settings;

        /// <summary>
        /// starts the editor; Program.Main chooses the mode from the command line
        /// </summary>
        public static void Run(ApplicationMode mode, string path)
        {
            // The user's culture is kept in Config before the thread switches to the invariant
            // culture, so the original stays available.
            Config.Instance.CurrentCulture = Thread.CurrentThread.CurrentCulture;

            // set the culture to static, so no language can use different decimal separators etc
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            
            // start the editor
            m_initialising = true;

            // Initialise the product version numbers
            InitVersion();

            // Initialise the FileUtils prior to app load
            Home.Core.FileUtils.Primer.Initialise();

            // Get the Pridaren application service, which is initalised with us as a plugin now
            Application.EnableVisualStyles();

            IApplicationHostService appHost = new ApplicationHostService(ApplicationName);
            // The hosting service and main form exist before schemas and plugins are set up.
            appHost.MainForm.Icon = Properties.Resources.SE48x48;

            // Sort out XML Schema files
            InitSchemas();
            
            // initalise the editor.
            InitPlugins(appHost.Plugins);
            // Lets pending window messages run before the resource root is set and the host is
            // started.
            Application.DoEvents();

            // Set the resource root
            DomXmlPersister.ResourceRoot = PathUtils.Simplify(PathUtils.GetProjectRoot());

            // Start the editor context.
            appHost.Start();

            // Create the object manager
            InitObjects();

            // A scene named on the command line opens once the host has started.
            if (mode != ApplicationMode.NewScene)
                m_plugins.GetPlugin<SceneFileCommands>().OpenDocument(Path.GetFullPath(path), m_plugins.GetPlugin<SceneConfigEditor>().EditorInfo.FileType);
            if (mode == ApplicationMode.Testing)
            {
                Finder.Close();
                return;
            }
     
            // Initialising is cleared just before the message loop, so events during startup can
            // be told apart.
            m_initialising = false;
            try
            {
                Application.Run(appHost.MainForm);
            }
            catch (InvalidOperationException e)
            {
                // Only these two exception types are shown to the user; Finder.Close still runs
                // after either.
                MessageBox.Show("Invalid Operation: " + e.Message);
            }
            catch (FileNotFoundException e)
            {
                MessageBox.Show("File not found: " + e.FileName);
            }

            Finder.Close();
        
        }

        /// <summary>
        /// ProductVersion needs at least three numeric dot-separated parts; fewer makes indexing
        /// throw, and non-numbers make int.Parse throw.
        /// </summary>
        static void InitVersion()
        {
            String version = Application.ProductVersion;

            String[] versions = version.Split(new char[] { '.' });

            m_majorVersionNumber = int.Parse(versions[0]);
            m_minorVersionNumber = int.Parse(versions[1]);
            m_revisionVersionNumber = int.Parse(versions[2]);
        }

        /// <summary>
        /// Initalises the scene editor, register xml schemas
        /// </summary>
        static void InitSchemas()
        {
            // Add the staring schemas.
            string schemaPath = Path.Combine(Application.StartupPath, "../Schema/");

            // Set the schema resolver to load files from the startup directory
            DomSchemaRegistry.SchemaResolver = new Pridaren.Utilities.FileStreamResolver(schemaPath);

            // Load all the schemas found in the schema directory.
            string[] toLoad = new string[] 
            {
                "sceneeditor.xsd",
                "scene.xsd",
                "itscene1.xsd",
                "scripting.xsd"
            };

            // The schema folder is "../Schema/" relative to the startup folder. A file that is in
            // the list and also has "velvabex" in its path is loaded twice.
            string[] xsds = System.IO.Directory.GetFiles(schemaPath, "*.xsd");
            try
            {
                foreach (string s in xsds)
                {
                    // The file name is lower-cased so that a differently cased name still matches
                    // the list.
                    if (toLoad.Contains<string>(Path.GetFileName(s).ToLower()))
                    {
                        System.Xml.Schema.XmlSchema schema;
                        schema = DomSchemaRegistry.Load(s);
                        if (s.EndsWith("velvabex.xsd"))
                        {
                            MdlXmlPersister.Namespace = schema.TargetNamespace;
                        }
                    }

                    // Any file with "velvabex" in its path is loaded; the persister namespace comes
                    // from the file ending in "velvabex.xsd".
                    if (s.Contains("velvabex"))
                    {
                        System.Xml.Schema.XmlSchema schema;
                        schema = DomSchemaRegistry.Load(s);
                        if (s.EndsWith("velvabex.xsd"))
                        {
                            MdlXmlPersister.Namespace = schema.TargetNamespace;
                        }
                    }
                }
            } 
            catch(FileNotFoundException e)
            {
                MessageBox.Show("Required file: " + e.FileName + " not found.");
            }
        }

        /// <summary>
        /// initalises the object manager, this is necissary for getting the objects that can be placed in the scene
        /// </summary>
        static void InitObjects()
        {
            // Sort out the ObjectManager
            if (ObjectManager.Instance == null)
                ObjectManager.Create();
        }

        /// <summary>
        /// initalises all the plugins.
        /// </summary>
        /// <param name="plugins"></param>
        static void InitPlugins(PluginDictionary plugins)
        {
            // Stored first so that code running during plugin setup can reach
            // LevelEditorApplication.Plugins.
            m_plugins = plugins;

            #region Viewers

            plugins.Add(new ShowCommands());
            plugins.Add(new RenderCommands());
            plugins.Add(new CameraCommands());
            
            // Scene
            plugins.Add(new SceneEditor.Controls.SceneLister());
            plugins.Add(new AssetLister());
            plugins.Add(new LayerLister());

            // Editors
            // Also determines tab layout / position within the editor
            plugins.Add(new SceneEditor.Controls.SceneDesignView());

            #endregion

            OutputService outputService = new OutputService();
            // Output routed through OutDevice goes to this service from this point on.
            OutDevice.Set(outputService);
            plugins.Add(outputService);

            // velvabex game support
            plugins.Add(new PrototypeLister());
            plugins.Add(new GroupCommands());
            plugins.Add(new SceneAssetCommands());
            plugins.Add(new AssetDropConverter());
            plugins.Add(new AssetLocatorDropConverter());
            plugins.Add(new PrototypeDropConverter());
            plugins.Add(new Pridaren.Games.Viewers.RenderContextService());
            plugins.Add(new StandardPickModes());
            plugins.Add(new PickModeService());
            plugins.Add(new ThumbnailService());
            plugins.Add(new PivotCommands());
            plugins.Add(new Pridaren.Games.Editors.Linears.LinearManipulatorCommands());
            plugins.Add(new ContentTypeService());

            plugins.Add(new TargetCommands());

            // Add some sound hacks
            plugins.Add(new SceneEditor.Sound.BankLister());

            plugins.Add(new EditorShell.EditorShell());

            plugins.Add(new SceneConfigEditor("scene"));
            // Lets scripts (016's API) register menu commands.
            plugins.Add(new Home.Editors.ScriptCommandClient());
            // Runs scripts with 016's API: the script command line under the Output window.
            plugins.Add(new Home.Editors.EditorPythonService("HdkApiSceneEditor"));
            plugins.Add(new LevelEditorPlugin());
            plugins.Add(new SceneEditor.Controls.ScenePalette());

            // Needs SceneLister, DomPalette and DesignView from other plugins when modes switch.
            plugins.Add(new SceneEditor.Modes.SceneEditorModePlugin());

            if (Config.Instance.SourceControl != Config.SourceControlType.NONE)
            {
                plugins.Add(new SourceControlCommands());
            }


            // Initialise the toolbars from XML.
            EditorShell.EditorShell toolbarPlugin;
            toolbarPlugin = plugins.GetPlugin<EditorShell.EditorShell>(); //<---- this is important, oherwise we have no toolbars

            // User settings.
            m_settings = new SceneEditorSettingsPlugin();
            plugins.Add(m_settings);

            IPluginManagerService pluginManager = plugins.GetPlugin<IPluginManagerService>();
            // Extra plugin assemblies are loaded from the "plugins" folder under the startup
            // folder, as a list separated by semicolons.
            pluginManager.PluginPath = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, "plugins");

            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                // Edit In Place support included by default
                sb.Append("Pridaren.Velvabex.pll");

                // Add in any source Control plugins.
                Config.SourceControlType type = Config.Instance.SourceControl;
                switch (type)
                {
                    // Only Perforce adds an assembly; other source control types add nothing here.
                    case Config.SourceControlType.PERFORCE:
                        sb.Append(";Pridaren.Perforce.pll");
                        break;
                }

                pluginManager.AssemblyList = sb.ToString();
            }

        }

        /// <summary>
        /// Initalise user settings for the editor. Should not add any plugins, but rather
        /// capture them for use later at app startup (after plugins are loaded)
        /// </summary>
        /// <param name="plugin"></param>
        static void InitSceneEditorSettings(SceneEditorSettingsPlugin plugin)
        {
            
        }

        // properties
        public static String ApplicationName
        {
            // Example: product "Editor" with version 1.3.0 gives "Editor v1.3.0".
            get { return Application.ProductName + " v" + VersionString;  }
        }

        public static PluginDictionary Plugins
        {
            get { return m_plugins; }
        }

        public static String VersionString
        {
            get { return m_majorVersionNumber.ToString() + "." + m_minorVersionNumber.ToString() + "." + m_revisionVersionNumber; }
        }

        public static string SchemaNamespace
        {
            get { return m_schemaNamespace; }
        }

        public static int MajorVersion
        {
            get { return m_majorVersionNumber; }
        }
 
        public static int MinorVersion
        {
            get { return m_minorVersionNumber; }
        }

        public static int RevisionVersion
        {
            get { return m_revisionVersionNumber; }
        }

        public static SceneEditorSettingsPlugin Settings
        {
            get { return m_settings; }
        }

        // Static property used to identify whether the editor is initialising
        // Used in (for example) filters to block any initial events
        public static bool Initialising
        {
            get { return m_initialising; }
        }
 
    }

    #region Exception Classes

    /// <summary>
    /// Thrown with the document, its version string and the result of the version check.
    /// </summary>
    public class SceneDocumentVersionException : InvalidOperationException
    {
        public SceneDocumentVersionException() : base()
        {
        }

        public SceneDocumentVersionException(string message, SceneDocument document, string version, SceneDocument.VersionResult result) : base(message)
        {
            m_document = document;
            m_documentVersion = version;
            m_versionResult = result;
        }

        public SceneDocument Document
        {
            get { return m_document; }
        }

        public string DocumentPath
        {
            // Throws if the parameterless constructor was used, because the document is then null.
            get { return m_document.PathName; }
        }

        public string CurrentVersion
        {
            get { return m_documentVersion; }
        }

        public SceneDocument.VersionResult Result
        {
            get { return m_versionResult; }
        }


        private SceneDocument m_document;

        private string m_documentVersion;

        private SceneDocument.VersionResult m_versionResult;
    }

    /// <summary>
    /// Thrown for a scene that is not under the project root; DocumentPath needs a non-null
    /// document.
    /// </summary>
    public class SceneNotUnderProjectRootException : InvalidOperationException
    {
        public SceneNotUnderProjectRootException() : base()
        {
        }

        public SceneNotUnderProjectRootException(string message, SceneDocument document) : base(message)
        {
            m_document = document;
        }

        public SceneDocument Document
        {
            get { return m_document; }
        }

        public string DocumentPath
        {
            get { return m_document.PathName; }
        }

        private SceneDocument m_document;
    }

    #endregion
}
