using System.Collections.Generic;

namespace Home.Plugin
{
    /// <summary>
    /// A validation plug-in: a set of components (checks), each named by a key, run over one input.
    /// </summary>
    public interface IPlugin
    {
        /// <summary>The keys of every registered component (a new list each time).</summary>
        List<object> ComponentKeys { get; }

        List<PluginComponent> Components { get; }

        /// <summary>Runs the components whose keys are in the list over the input.</summary>
        PluginResult Run(string inputPath, string resourceRoot, List<object> components);
    }
}
