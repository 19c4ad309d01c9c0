using System.Windows.Forms;
using Pridaren.Editors.Plugins;

namespace Pridaren.Editors.Services
{
    /// <summary>The application: its main window and plug-ins.</summary>
    public interface IApplicationHostService
    {
        Form MainForm { get; }
        PluginDictionary Plugins { get; }

        /// <summary>Starts the plug-ins and builds the window from what they registered.</summary>
        void Start();
    }
}
