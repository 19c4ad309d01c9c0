using System;
using System.IO;
using System.Reflection;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Utilities;

namespace Pridaren.Editors.Host
{
    /// <summary>
    /// Loads the plug-in assemblies named in AssemblyList from PluginPath and adds an instance
    /// of each public plug-in class they hold (one with a constructor taking nothing); names with
    /// no file are skipped.
    /// </summary>
    public class PluginManagerService : PluginBase, IPluginManagerService
    {
        public string PluginPath { get; set; }
        public string AssemblyList { get; set; }

        public event EventHandler<PluginEventArgs> PluginLoaded;

        /// <summary>Adds the plug-ins of the listed assemblies to the dictionary.</summary>
        public void LoadAssemblies(PluginDictionary plugins)
        {
            if (string.IsNullOrEmpty(AssemblyList) || string.IsNullOrEmpty(PluginPath))
                return;
            foreach (string name in AssemblyList.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string path = Path.Combine(PluginPath, name.Trim());
                if (!File.Exists(path))
                    continue;
                Assembly assembly = Assembly.LoadFrom(path);
                foreach (Type type in assembly.GetExportedTypes())
                {
                    if (type.IsAbstract || !typeof(IPlugin).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null)
                        continue;
                    var plugin = (IPlugin)Activator.CreateInstance(type);
                    plugins.Add(plugin);
                    OutDevice.OutLine(MessageType.Info, "Loaded plug-in " + type.FullName + " from " + name);
                    var handler = PluginLoaded;
                    if (handler != null)
                        handler(this, new PluginEventArgs(plugin));
                }
            }
        }
    }
}
