/*
 * Starts the object editor: it keeps the user's culture in the shared config and switches the UI
 * thread to invariant culture, then builds the application host and loads the object schema. It
 * then sets up logging and registers the plugins, and runs the main form until it closes.
 * LoadPlugins, InitialiseLogs and PostInitialise are called in that order from Main. LoadPlugins
 * stores the document editor in a static field, and the Editor property returns it, so
 * PostInitialise and other classes can only use it after that point.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Pridaren.Dom.Editors;
using Pridaren.Dom;
using Pridaren.Utilities;
using Pridaren.Editors.Host;
using Pridaren.Editors.Plugins;
using Shared;
using Pridaren.Editors.Services;
using Home.Core;
using System.Threading;
using System.Globalization;
using Home.Core.Logging;
using Home.Object.Search;

namespace Home.ObjectEditor
{
    public class ObjectEditorApplication
    {
        [STAThread]
        static void Main()
        {

            // The user's culture is saved before the thread culture is replaced, so it is still
            // available through Config after the switch.
            Home.Core.Config.Instance.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            // From here on, parsing and formatting on the UI thread use the invariant culture, for
            // example a decimal point rather than a comma, whatever the machine locale is.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            new ApplicationLocalisation();

            Application.EnableVisualStyles();
            Application.DoEvents();

            // The host has to exist before anything else, because plugin registration and the icon
            // assignment both go through it.
            m_host = new ApplicationHostService(ApplicationName);
            m_host.MainForm.Icon = Home.ObjectEditor.Properties.Resources.ObjectEditor;

            Home.Core.FileUtils.Primer.Initialise();

            // The schema folder sits beside the startup folder, one level up.
            string path = Path.Combine(Application.StartupPath, "../Schema");

            // The resolver is set before Load because Load finds "ObjectEditor.xsd" through it,
            // relative to the schema folder.
            DomSchemaRegistry.SchemaResolver = new FileStreamResolver(path);
            DomSchemaRegistry.Load("ObjectEditor.xsd");

            DomXmlPersister.ResourceRoot = PathUtils.GetProjectRoot();

            InitialiseLogs();

            // Plugins are registered before m_host.Start, and m_editor is set here, before
            // PostInitialise reads it through Editor.
            m_editor = LoadPlugins(m_host.Plugins);

            m_host.Start();
            PostInitialise(m_host);

            // This call blocks until the main form closes; Finder is closed only after that.
            Application.Run(m_host.MainForm);

            Finder.Close();
        }

        /// <summary>
        /// The shell, output service, document editor, script client and Python service are added
        /// in that order. The plugin manager is then pointed at the "plugins" folder and given its
        /// assembly list, and the shared image service is passed to Images.
        /// </summary>
        static ObjectDocumentEditor LoadPlugins(PluginDictionary plugins)
        {
            plugins.Add(new EditorShell());
            plugins.Add(new OutputService());

            ObjectDocumentEditor editor = new ObjectDocumentEditor();
            plugins.Add(editor);
            plugins.Add(new Home.Editors.ScriptCommandClient());
            plugins.Add(new Home.Editors.EditorPythonService("HdkApiObjectEditor"));

            // bootstrap plugin manager
            IPluginManagerService pluginManager = plugins.GetPlugin<IPluginManagerService>();
            pluginManager.PluginPath = Path.Combine(Application.StartupPath, "plugins");
            pluginManager.AssemblyList = "Pridaren.Perforce.pll";

            plugins.GetPlugin<EditorShell>();
            plugins.GetPlugin<Pridaren.Dom.Editors.DomEditor>();

            Images.Init(plugins.GetPlugin<IImageService>());

            return editor;
        }

        /// <summary>
        /// Chooses a log file that can be opened, then attaches a trace appender and a file
        /// appender to the object manager's logger.
        /// </summary>
        static void InitialiseLogs()
        {
            // Check that the log folder + file exist
            string logsPath = Path.Combine(PathUtils.GetToolsRoot(), "log/");

            if (!Directory.Exists(logsPath)) Directory.CreateDirectory(logsPath);

            string logFile = Path.Combine(logsPath, "objecteditor.log");

            // The counter starts at 1, so the first fallback name is objecteditor_2.log.
            int fileNameAppend = 1;
            System.IO.FileStream fs = null;

            // Each IOException moves to the next numbered name. If objecteditor.log and
            // objecteditor_2.log both fail to open, objecteditor_3.log is used. Other exception
            // types are not caught, so they leave the method.
            while (fs == null)
            {
                try
                {
                    // OpenOrCreate creates the file if it is missing, and the stream is closed
                    // straight away, so this only checks that the file can be opened.
                    fs = new System.IO.FileStream(logFile, System.IO.FileMode.OpenOrCreate);
                    fs.Close();
                }
                catch (System.IO.IOException)
                {
                    fileNameAppend++;
                    logFile = Path.Combine(logsPath, string.Format("objecteditor_{0}.log", fileNameAppend));
                }
            }

            // Add Logging
            Helpers.Initialize();

            log4net.ILog log = log4net.LogManager.GetLogger(Home.Object.ObjectManager.LoggerName);
            Helpers.AddTraceAppender(log);
            Helpers.AddFileAppender(log, logFile, false);
        }

        /// <summary>
        /// Runs after m_host.Start. It reads the plugins through the static Editor property, which
        /// LoadPlugins has already set.
        /// </summary>
        static void PostInitialise(ApplicationHostService appHost)
        {
            // initialise source control
            if (Config.Instance.SourceControl == Home.Core.Config.SourceControlType.Perforce)
                Home.Object.ObjectManager.Instance.SourceControlService = appHost.Plugins.TryGetPlugin<ISourceControlService>();

            IImageService iis = Editor.Plugins.GetPlugin<IImageService>();

            // The 16-pixel image list is assigned before Initialise is called on the tree lister.
            Editor.TreeLister.ImageList = iis.GetImageList16();
            Editor.TreeLister.Initialise();

            m_host.MainForm.FormClosing += new FormClosingEventHandler(MainForm_FormClosing);

        }

        static void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Home.ObjectEditor.Commands.ObjectEditorFileCommands c = m_host.Plugins.GetPlugin<Home.ObjectEditor.Commands.ObjectEditorFileCommands>();
            // When Close returns false for the active document, the close is cancelled and the
            // main form stays open.
            if (DomDocument.ActiveDocument != null && !c.Close(DomDocument.ActiveDocument)) //prompts the save wizard if the current document has been modified
                e.Cancel = true;
        }

        static void CreateInitialDocument(ObjectDocumentEditor editor)
        {
            Uri uri = new Uri(Directory.GetCurrentDirectory() + "/untitled." + editor.EditorInfo.Extensions[0]);
            DomCollection collection = editor.CreateCollection(uri, true);
            editor.OpenDocument(collection, false);
        }

        public static ObjectDocumentEditor Editor
        {
            get { return m_editor; }
        }

        public static ApplicationHostService Host
        {
            get { return m_host; }
        }

        public static string ApplicationName
        {
            // Gives the product name, then " v", then the product version.
            get { return Application.ProductName + " v" + Application.ProductVersion; }
        }

        static ObjectDocumentEditor m_editor;
        static ApplicationHostService m_host;
    }
}
