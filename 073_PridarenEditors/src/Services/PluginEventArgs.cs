/*
 * Wraps a single IPlugin reference as event data. The field is readonly and is set only by the
 * constructor.
 */
using System;
using Pridaren.Editors.Plugins;

namespace Pridaren.Editors.Services
{
    /// <summary>
    /// Encapsulates a plugin event.
    /// </summary>
    public class PluginEventArgs : EventArgs
    {
        public readonly IPlugin Plugin;

        public PluginEventArgs(IPlugin plugin)
        {
            Plugin = plugin;
        }
    }
}
