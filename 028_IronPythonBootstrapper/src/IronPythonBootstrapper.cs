/*
 * A console scripting host: Main loads a fixed set of framework assemblies and the HdkApi
 * assemblies into a ConsolePythonService, importing each HdkApi type that passes IsTypeEligible
 * and recording it per assembly in s_registeredTypes. That map is handed to a HelpServiceProvider,
 * whose handler is attached to the service's OnHelpCommand event. After printing a header and
 * parsing arguments, custom options are copied into environment variables, and then either the
 * scripts named by the "s" option run or an interactive read-eval loop starts. Service output goes
 * to the console behind a ">>> " prefix, with errors in red and messages in yellow.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

using Sce.Atf.Applications;

using Home.Core.CommandLine;
using Home.Scripting.ServiceHelper;
using Home.Scripting.Attributes;
using Home.Scripting.Documentation;

namespace IronPythonBootstrapper
{
    /// <summary>
    /// Console-backed BasicPythonService that writes output to standard output and forwards help
    /// requests to any OnHelpCommand handlers.
    /// </summary>
    public class ConsolePythonService : BasicPythonService
    {
        public ConsolePythonService()
        {
            // Captures the colour in effect at construction so that PrintError and PrintMessage
            // can restore it after writing their own coloured line.
            m_defaultColor = Console.ForegroundColor;
        }

        public override void Print(string message)
        {
            // Null, empty and a bare newline are dropped, and other messages are trimmed, so "
            // x\n" prints as ">>> x".
            if (!string.IsNullOrEmpty(message) && message != System.Environment.NewLine)
            {
                Console.WriteLine(s_consoleStartLine + message.Trim());
            }
        }

        public override void PrintError(string message)
        {
            if (!string.IsNullOrEmpty(message) && message != System.Environment.NewLine)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine(s_consoleStartLine + message.Trim());
                // The colour is reset after each line so that later plain Print output and the
                // prompt return to the captured default.
                Console.ForegroundColor = m_defaultColor;
            }
        }

        public override void PrintMessage(string message)
        {
            if (!string.IsNullOrEmpty(message) && message != System.Environment.NewLine)
            {
                Console.ForegroundColor = ConsoleColor.Yellow;
                Console.WriteLine(s_consoleStartLine + message.Trim());
                Console.ForegroundColor = m_defaultColor;
            }
        }

        public override void Clear()
        {
            Console.Clear();
        }

        public override void Focus()
        {
        }

        public event EventHandler<PythonHelpCommandArgs> OnHelpCommand;

        /// <summary>
        /// Nothing happens when no handler is attached; otherwise the handler gets a fresh standard
        /// output stream as sender and args carrying m_stream and the command text.
        /// </summary>
        public override void ProcessHelpCommand(string command)
        {
            if (OnHelpCommand != null)
            {
                PythonHelpCommandArgs args = new PythonHelpCommandArgs(m_stream, command);
                OnHelpCommand(Console.OpenStandardOutput(), args);
            }
        }

        private static string s_consoleStartLine = ">>> ";
        private ConsoleColor m_defaultColor;
    }

    class Program
    {
        private static string s_consoleStartLine = ">>> ";

        /// <summary>
        /// HdkApi assemblies are scanned type by type for script access, while the core assemblies
        /// below are only loaded whole.
        /// </summary>
        private static List<Assembly> s_hdkApiAssemblies = new List<Assembly>();
        private static List<Assembly> s_coreAssemblies = new List<Assembly>();
        /// <summary>
        /// Keys exist only for assemblies that yielded at least one eligible type, because entries
        /// are created lazily in LoadHdkApiTypes.
        /// </summary>
        private static Dictionary<Assembly, List<Type>> s_registeredTypes = new Dictionary<Assembly, List<Type>>();

        private static CommandLineFramework s_commandLine;
        private static ConsolePythonService s_pythonService;
        private static HelpServiceProvider s_helpServiceProvider;

        /// <summary>
        /// A type is eligible only if it is not a delegate (its direct base is MulticastDelegate)
        /// and it carries a non-inherited HdkAccessAttribute set to Public; types without the
        /// attribute are rejected.
        /// </summary>
        private static bool IsTypeEligible( Type type )
        {
            // exclude any special purpose types of class Type
            if ( type.BaseType == typeof( System.MulticastDelegate ) )
                return false;

            object[] customAttributes = type.GetCustomAttributes( typeof( HdkAccessAttribute ), false );
            if ( customAttributes.Length > 0 )
            {
                // Only the first returned attribute is consulted.
                HdkAccessAttribute attrib = customAttributes[0] as HdkAccessAttribute;
                if ( attrib.ScriptAccessType == HdkAccessType.Public )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Works on s_hdkApiAssemblies and s_pythonService: each assembly is loaded into the
        /// service, then each eligible type is imported by namespace and name and appended to that
        /// assembly's list.
        /// </summary>
        private static void LoadHdkApiTypes( ConsolePythonService service, List<Assembly> assemblies )
        {
            foreach (var asm in s_hdkApiAssemblies)
            {
                s_pythonService.LoadAssembly( asm );

                Type[] types = asm.GetTypes();
                foreach ( Type t in types )
                {
                    if ( IsTypeEligible(t) )
                    {
                        // Generic names carry an arity suffix after a backtick, so "Pool`1" is
                        // imported as "Pool".
                        string[] tokens = t.Name.Split('`');
                        s_pythonService.ImportType( t.Namespace, tokens[0] );

                        if ( !s_registeredTypes.ContainsKey( asm ) )
                        {
                            s_registeredTypes[asm] = new List<Type>();
                        }

                        s_registeredTypes[asm].Add( t );
                    }
                }
            }
        }

        private static void PrintHeader()
        {
            // Disposing the writer at the end of the using block also flushes it, so the header is
            // written before any later console output.
            var stdout = new StreamWriter(Console.OpenStandardOutput());
            using (stdout)
            {
                s_commandLine.PrintHeader(stdout);
            }
        }
        static int Main( string[] args )
        {
            s_pythonService = new ConsolePythonService();

            s_hdkApiAssemblies.Add( typeof( HdkApi.Data.Object.ObjectManager ).Assembly );
            s_hdkApiAssemblies.Add( typeof( HdkApi.Core.Maths.Vector3 ).Assembly );

            s_coreAssemblies.Add( typeof( System.String ).Assembly );
            s_coreAssemblies.Add( typeof( System.Drawing.Point ).Assembly );
            s_coreAssemblies.Add( typeof( System.Windows.Forms.Application ).Assembly );
            s_coreAssemblies.Add( typeof( System.Uri ).Assembly );
            s_coreAssemblies.Add( typeof( System.Xml.XmlReader ).Assembly );

            foreach ( Assembly asm in s_coreAssemblies )
            {
                s_pythonService.LoadAssembly( asm );
            }

            LoadHdkApiTypes( s_pythonService, s_hdkApiAssemblies );

            // Created after LoadHdkApiTypes so that the map it receives is already filled.
            s_helpServiceProvider = new HelpServiceProvider( s_registeredTypes );
            s_pythonService.OnHelpCommand += s_helpServiceProvider.HandleHelpCommand;

            Version runtimeVersion = Assembly.GetExecutingAssembly().GetName().Version;
            s_commandLine = new CommandLineFramework("HdkApi", "A console for running Hdk Api scripts", new Version( runtimeVersion.Major, runtimeVersion.Minor ) );
            PrintHeader();
            Option scriptPathOption = new Option("s", "script", "The script to execute", true, false, new FilepathValidation());
            s_commandLine.Options.Register(scriptPathOption);

            s_commandLine.Run( args );

            // Each custom option is exported as an environment variable named by its long key, so
            // the scripts that run afterwards can read it.
            foreach (var option in s_commandLine.Options.RegisteredOptions)
                if (option.IsCustom)
                    Environment.SetEnvironmentVariable(option.LongKey, option.Value);

            bool scriptOptionProvided = s_commandLine.Options.OptionProvided("s");

            if ( scriptOptionProvided )
            {
                scriptPathOptionProvided( scriptPathOption );
            }
            else
            {
                // REPL loop
                while ( true )
                {
                    // The loop ends on the exact input "exit" or at end of input; the process
                    // returns 0 afterwards in either mode.
                    Console.Write( s_consoleStartLine );
                    string input = Console.ReadLine();
                    if ( input == null || input == "exit" )
                        break;

                    // Each line is passed whole as one command, and "exit" is matched exactly, so
                    // "Exit" or " exit" is processed as code.
                    s_pythonService.ProcessCommand(input);
                }
            }

            return 0;
        }

        /// <summary>
        /// Prints the Documentation overview built from the registered types, clearing the console
        /// first unless verbose output is on.
        /// </summary>
        private static void supportedApiOptionProvided( Option option )
        {
            if ( s_commandLine.Verbose == false )
                Console.Clear();
            
            Documentation doc = new Documentation( s_registeredTypes );
            if ( doc != null )
            {
                Console.Write( doc.Overview() );
            }

            Console.Write( Environment.NewLine );
        }

        /// <summary>
        /// The paths from SplitString run in order. Relative ones resolve against the executable's
        /// directory, not the working directory, so "tools\a.py" becomes "&lt;exe
        /// dir&gt;\tools\a.py". An exception stops the remaining scripts, and only its message is
        /// printed, with no trailing newline.
        /// </summary>
        private static void scriptPathOptionProvided( Option option )
        {
            try
            {
                if ( option.HasValue )
                {
                    string filepath = option.Value;
                    string[] paths = SplitString( filepath );
                    Assembly executingAssembly = Assembly.GetExecutingAssembly();
                    string currentAssemblyPath = executingAssembly.Location;
                    currentAssemblyPath = Path.GetDirectoryName(currentAssemblyPath);
                    foreach (var path in paths)
                    {
                        string filePath = path;
                        if (!Path.IsPathRooted(path))
                            filePath = Path.Combine(currentAssemblyPath, path);

                        s_pythonService.RunFile(filePath, false);
                    } 
                }
            }
            catch (Exception ex)
            {
                Console.Write( "Error: " + ex.Message );
            }
        }


        /// <summary>
        /// Splits on commas without trimming, so "a.py, b.py" yields "a.py" and " b.py"; a value
        /// with no comma comes back as a single element.
        /// </summary>
        private static string[] SplitString(string val)
        {
            List<string> paths = new List<string>();
            paths.Add(val);
            if (val.Contains(","))
            {
                paths.Clear();
                string[] scriptPaths = val.Split(new char[] { ',' });
                paths.AddRange(scriptPaths);
            }
            return paths.ToArray();
        }

    }
}
