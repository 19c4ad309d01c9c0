/*
 * Attaches a Python service to the editor's plug-in startup. Initialize takes the output service,
 * loads three assemblies from the program's folder and imports their types marked for public
 * script access. It then adds a command-line text box under the Output control. Script output goes
 * to the output service by message type, and each line typed on the command line is echoed and
 * then run. The imported types, grouped by assembly, feed the help command. m_output is set only
 * in Initialize, so nothing may print before it runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Home.Scripting.Attributes;
using Home.Scripting.ServiceHelper;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Utilities;
using Sce.Atf.Applications;

namespace Home.Editors
{
    /// <summary>
    /// The editors' Python service, a plug-in: it loads HdkApi.Core, HdkApi.Data and the editor's
    /// script API from beside the program and imports their Public types, as the script console
    /// does. Scripts print to the Output window; the script command line under it runs a line
    /// on Enter (a file with exec(open('x.py').read())).
    /// </summary>
    public class EditorPythonService : BasicPythonService, IPlugin
    {
        /// <param name="apiAssembly">The editor's script API, e.g. "HdkApiObjectEditor".</param>
        public EditorPythonService(string apiAssembly)
        {
            m_apiAssembly = apiAssembly;
        }

        bool IPlugin.Initialize(PluginDictionary plugins)
        {
            m_output = plugins.GetPlugin<IOutputService>();
            string folder = Path.GetDirectoryName(typeof(EditorPythonService).Assembly.Location);
            // A missing assembly is reported as an error and skipped, and Initialize still returns
            // true.
            foreach (string name in new[] { "HdkApi.Core", "HdkApi.Data", m_apiAssembly })
            {
                string file = Path.Combine(folder, name + ".dll");
                if (!File.Exists(file))
                {
                    m_output.Out(MessageType.Error, file + " was not built: scripts cannot use it" + Environment.NewLine);
                    continue;
                }
                // Each assembly is handed to LoadAssembly before its types are imported one at a
                // time by namespace and name.
                Assembly assembly = Assembly.LoadFrom(file);
                LoadAssembly(assembly);
                List<Type> types = assembly.GetTypes().Where(IsPublic).ToList();
                foreach (Type type in types)
                    ImportType(type.Namespace, type.Name.Split('`')[0]);
                // Assemblies with no public script types are left out of m_types, so the help
                // command sees only assemblies that have some.
                if (types.Count > 0)
                    m_types[assembly] = types;
            }

            // the command line goes into the Output window's tab, below it
            Control output = plugins.GetPlugin<IControlHostService>().MainForm.Controls.Find("Output", true).FirstOrDefault();
            // Without a control named Output, the command line is never added and the Enter
            // handler is never attached.
            if (output != null)
            {
                m_line.KeyDown += line_KeyDown;
                // The box goes into the Output control's parent, where its bottom docking places
                // it below the output.
                output.Parent.Controls.Add(m_line);
            }
            return true;
        }

        void IPlugin.AfterInitialization(PluginDictionary plugins)
        {
        }

        private static bool IsPublic(Type type)
        {
            var access = (HdkAccessAttribute)type.GetCustomAttributes(typeof(HdkAccessAttribute), false).FirstOrDefault();
            // Delegate types are excluded even when marked Public. A type without the attribute is
            // never imported.
            return type.BaseType != typeof(MulticastDelegate) && access != null && access.ScriptAccessType == HdkAccessType.Public;
        }

        private void line_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter)
                return;
            // This keeps the Enter key press from being handled by the text box itself.
            e.SuppressKeyPress = true;
            string command = m_line.Text;
            m_line.Clear();
            // The command is echoed with a ">>> " prefix before it runs, so its output appears
            // after it.
            m_output.Out(MessageType.Info, ">>> " + command + Environment.NewLine);
            ProcessCommand(command);
        }

        public override void Print(string message)
        {
            m_output.Out(MessageType.Info, message);
        }

        public override void PrintError(string message)
        {
            m_output.Out(MessageType.Error, message);
        }

        /// <summary>
        /// Plain messages are shown with the Warning type, not Info.
        /// </summary>
        public override void PrintMessage(string message)
        {
            m_output.Out(MessageType.Warning, message);
        }

        public override void Clear()
        {
            m_output.Clear();
        }

        public override void Focus()
        {
            m_line.Focus();
        }

        public override void ProcessHelpCommand(string command)
        {
            // A new help provider is built on each call over the current m_types. m_stream comes
            // from the base service.
            new HelpServiceProvider(m_types).HandleHelpCommand(this, new PythonHelpCommandArgs(m_stream, command));
        }

        private readonly string m_apiAssembly;
        private readonly Dictionary<Assembly, List<Type>> m_types = new Dictionary<Assembly, List<Type>>();
        /// <summary>
        /// The box is created with the service, in a monospace 9-point font, and is docked at the
        /// bottom of whichever control it is added to.
        /// </summary>
        private readonly TextBox m_line = new TextBox { Name = "Script", Dock = DockStyle.Bottom, Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9f) };
        private IOutputService m_output;
    }
}
