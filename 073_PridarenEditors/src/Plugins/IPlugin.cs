namespace Pridaren.Editors.Plugins
{
    /// <summary>
    /// A part of an application that a PluginDictionary holds and starts: Initialize once all
    /// plug-ins it needs can be found, then AfterInitialization once every plug-in has started.
    /// </summary>
    public interface IPlugin
    {
        /// <summary>Starts the plug-in; false when something it needs is missing.</summary>
        bool Initialize(PluginDictionary plugins);

        void AfterInitialization(PluginDictionary plugins);
    }
}
