using System;
using System.Windows.Forms;
using Pridaren.Utilities;
using System.Threading;
using Pridaren.Dom;
using System.Xml.Schema;
using System.Reflection;
using Pridaren.Sled.Shared;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Host;
using Pridaren.Dom.Editors;

namespace Pridaren.Sled
{
    /// <summary>
    /// Sets up the process-wide state in SledShared and the Dom registries, then runs the main
    /// window until it closes.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        public static void Main( string[] argv )
        {
            // Set the gui culture to current culture (http://support.microsoft.com/kb/306162).
            Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CurrentCulture;

            // Visual styles and text rendering must be set before any form or control is created,
            // so these calls come before the host and main form are built.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault( false );

            // Add the event handler for handling UI thread exceptions to the event.
            Application.ThreadException += new ThreadExceptionEventHandler( Application_ThreadException );

            // Set the unhandled exception mode to force all Windows Forms errors to go through our handler.
            // Applies only to default domain/EXE.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler( CurrentDomain_UnhandledException );

            // Set up the path to the SLED folder.
            SledShared.DirectoryPath = Application.StartupPath;
            // These are dotted manifest resource name prefixes, not file paths; the schema and
            // icon names are built by appending to them.
            SledShared.SchemaPath    = "Pridaren.Sled.Schemas";
            SledShared.IconPath      = "Pridaren.Sled.Resources.Icons";

            // Initialize.
            Init( SledShared.SchemaPath + ".SledProjectFiles.xsd" );

            // Set the host.
            ApplicationHostService host = new ApplicationHostService( "SLED" );

            // Create the IDE.
            SledIDE ide = new SledIDE( host.MainForm, host.Plugins, argv );
            // The icon resource name is built from IconPath, so renaming the resource folder or
            // IconPath breaks this lookup.
            host.MainForm.Icon = GdiUtil.GetIcon( SledShared.IconPath + ".Sled.ico" );
            host.Start();

            // This catch only sees exceptions that escape the message loop; UI-thread exceptions
            // raised while it runs go to Application_ThreadException.
            try
            {
                Application.Run( host.MainForm );
            }
            catch( Exception ex )
            {
                MessageBox.Show( string.Format( "SLED has encountered and error and will close!{0}{1}{2}{3}", Environment.NewLine, ex.Message, Environment.NewLine, ex.StackTrace ), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
            }

            // Clean up.
            Application.ThreadException -= new ThreadExceptionEventHandler( Application_ThreadException );
        }

        /// <summary>
        /// Handles the exception when a user thread throws an exception.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void Application_ThreadException( object sender, ThreadExceptionEventArgs e )
        {
            MessageBox.Show( string.Format( "SLED has encountered and error and will close!{0}{1}{2}{3}", Environment.NewLine, e.Exception.Message, Environment.NewLine, e.Exception.StackTrace ), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );

            // Every error that reaches this handler closes the application after the message is
            // shown.
            Application.Exit();
        }

        /// <summary>
        /// Handles the exception when the main user thread throws an exception.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void CurrentDomain_UnhandledException( object sender, UnhandledExceptionEventArgs e )
        {
            // ExceptionObject can hold something that is not an Exception, so only a real
            // Exception gives a message and stack trace.
            if( e.ExceptionObject is Exception )
            {
                Exception exception = ( Exception )e.ExceptionObject;

                MessageBox.Show( string.Format( "SLED has encountered and error and will close!{0}{1}{2}{3}", Environment.NewLine, exception.Message, Environment.NewLine, exception.StackTrace ), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );

            }
            else
            {
                // With no Exception there is nothing to format, so only the fixed text is shown.
                MessageBox.Show( string.Format( "SLED has encountered and error and will close!" ), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
            }

            Application.Exit();
        }

        /// <summary>
        /// Schemas must be registered before the persisters and interfaces that rely on them, and
        /// before the host is created in Main.
        /// </summary>
        private static void Init( string schemaPath )
        {
            // Load the available schema sets.
            XmlSchemaSet schemas = new XmlSchemaSet();
            
            // Load the XmlSchema.
            XmlSchema baseSchema      = XmlSchema.Read( Assembly.GetCallingAssembly().GetManifestResourceStream( schemaPath ), null );
            
            // Set the default namespaces.
            schemas.Add( baseSchema );
            // Read this namespace before the schema lookup below, since
            // DomSchemaRegistry.GetSchema is keyed by it.
            SledShared.SledXmlNamespace = baseSchema.TargetNamespace;

            // Register the schemas.
            DomSchemaRegistry.Register( schemas );

            // Register the persisters.
            DomPersister.RegisterPersister( new DomXmlPersister( "xml" ) );
            // The same XML persister is registered for both the "xml" and "lpf" extensions.
            DomPersister.RegisterPersister( new DomXmlPersister( "lpf" ) );

            // Set the default schemas.
            SledShared.Schema = DomSchemaRegistry.GetSchema( SledShared.SledXmlNamespace );

            // Register the interfaces.
            DomInterfaceRegistry.RegisterInterface<SledProjectFilesBaseType>();
            DomInterfaceRegistry.RegisterInterface<SledProjectFilesBreakpointType>();
            DomInterfaceRegistry.RegisterInterface<SledProjectFilesWatchType>();
            DomInterfaceRegistry.RegisterInterface<SledProjectFilesLanguageType>();
            DomInterfaceRegistry.RegisterInterface<SledProjectFilesFileType>();
            DomInterfaceRegistry.RegisterInterface<SledProjectFilesFolderType>();
            DomInterfaceRegistry.RegisterInterface<SledProjectFilesType>();
            DomInterfaceRegistry.RegisterInterface<SledVarBaseType>();
            DomInterfaceRegistry.RegisterInterface<SledVarLocationType>();
            DomInterfaceRegistry.RegisterInterface<SledProfileInfoType>();
            DomInterfaceRegistry.RegisterInterface<SledProfileInfoListType>();
            DomInterfaceRegistry.RegisterInterface<SledMemoryTraceType>();
            DomInterfaceRegistry.RegisterInterface<SledMemoryTraceListType>();
            DomInterfaceRegistry.RegisterInterface<SledCallStackType>();
            DomInterfaceRegistry.RegisterInterface<SledCallStackListType>();
            DomInterfaceRegistry.RegisterInterface<SledVarBaseWatchListType>();
            // AnnotationProperties is the only interface registered against
            // DomComplexType.BaseOfAllTypes rather than against its own type.
            DomInterfaceRegistry.RegisterInterface<AnnotationProperties>(DomComplexType.BaseOfAllTypes);

            // Create the project repository.
            SledShared.ProjectRepository = new DomRepository();
        }
    }
}
