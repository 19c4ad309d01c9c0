using System.Collections.Generic;

namespace Home.Plugin
{
    /// <summary>
    /// A validation plug-in: a set of checks (components), each known by a key, run on one input.
    /// </summary>
    public interface IPlugin
    {
        /// <summary>The keys of every check the plug-in has; a new list on each call.</summary>
        List<object> ComponentKeys { get; }

        /// <summary>Runs the checks whose keys are in components on the input.</summary>
        PluginResult Run(string inputPath, string resourceRoot, List<object> components);
    }
}
