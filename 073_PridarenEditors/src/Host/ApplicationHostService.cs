using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Pridaren.Collections;
using Pridaren.Editors.Host.Internal;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;

namespace Pridaren.Editors.Host
{
    /// <summary>
    /// The application shell that the editors share: a main window with a menu bar, a toolbar,
    /// docking areas and a status bar, and the process-wide plug-in dictionary already holding
    /// the host's services (commands, control host, controls, images, settings, file and help
    /// dialogs, plug-in manager, type editors, documents, status bar). The program adds its own
    /// plug-ins, calls Start, then runs MainForm.
    /// </summary>
    public class ApplicationHostService : PluginBase, IApplicationHostService
    {
        public ApplicationHostService(string applicationName)
        {
            m_mainForm = new Form { Text = applicationName, Size = new Size(1024, 768), StartPosition = FormStartPosition.WindowsDefaultLocation };
            var controlHost = new ControlHostService(m_mainForm);
            var toolStrip = new ToolStrip { Dock = DockStyle.Top };
            var menuStrip = new MenuStrip { Dock = DockStyle.Top };
            var statusStrip = new StatusStrip();
            m_mainForm.Controls.Add(statusStrip);
            m_mainForm.Controls.Add(toolStrip);
            m_mainForm.Controls.Add(menuStrip);
            m_mainForm.MainMenuStrip = menuStrip;

            m_settings = new SettingsService(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), applicationName, "Settings.xml"));
            m_pluginManager = new PluginManagerService();
            m_mainForm.FormClosed += (s, e) => m_settings.Save();

            Plugins.Add(this);
            Plugins.Add(new CommandService(menuStrip, toolStrip));
            Plugins.Add(controlHost);
            Plugins.Add(new ControlService());
            Plugins.Add(new ImageService());
            Plugins.Add(m_settings);
            Plugins.Add(new FileDialogService(m_mainForm));
            Plugins.Add(new HelpDialogService(m_mainForm));
            Plugins.Add(m_pluginManager);
            Plugins.Add(new TypeEditorService());
            Plugins.Add(new DocumentService());
            Plugins.Add(new StatusService(statusStrip));
        }

        public Form MainForm { get { return m_mainForm; } }

        /// <summary>The application's plug-ins: the same dictionary as Singleton&lt;PluginDictionary&gt;.Instance.</summary>
        public new PluginDictionary Plugins { get { return Singleton<PluginDictionary>.Instance; } }

        /// <summary>
        /// Adds the plug-ins of the assemblies the plug-in manager lists, initializes every
        /// plug-in in order, then sets the saved settings again.
        /// </summary>
        public void Start()
        {
            m_pluginManager.LoadAssemblies(Plugins);
            Plugins.Start();
            m_settings.Load();
        }

        private readonly Form m_mainForm;
        private readonly SettingsService m_settings;
        private readonly PluginManagerService m_pluginManager;
    }
}
