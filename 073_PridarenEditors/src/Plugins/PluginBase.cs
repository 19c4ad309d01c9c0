namespace Pridaren.Editors.Plugins
{
    /// <summary>
    /// The usual base of a plug-in: subclasses override Init (calling the base) and, when they
    /// need every other plug-in started, OnAfterInitialization.
    /// </summary>
    public abstract class PluginBase : IPlugin
    {
        /// <summary>The dictionary that started this plug-in; null before Init.</summary>
        public PluginDictionary Plugins { get; private set; }

        protected virtual bool Init(PluginDictionary plugins)
        {
            Plugins = plugins;
            return true;
        }

        protected virtual void OnAfterInitialization(PluginDictionary plugins)
        {
        }

        bool IPlugin.Initialize(PluginDictionary plugins)
        {
            Plugins = plugins;
            return Init(plugins);
        }

        void IPlugin.AfterInitialization(PluginDictionary plugins)
        {
            OnAfterInitialization(plugins);
        }
    }
}
