using System;

namespace Pridaren.Editors.Services
{
    /// <summary>
    /// Loads optional plug-in assemblies: each name in AssemblyList (";"-separated) that exists
    /// in PluginPath is loaded and its plug-ins are added to the application.
    /// </summary>
    public interface IPluginManagerService
    {
        string PluginPath { get; set; }
        string AssemblyList { get; set; }

        event EventHandler<PluginEventArgs> PluginLoaded;
    }
}
