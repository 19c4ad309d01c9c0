using System;
using System.Collections.Generic;

namespace Home.Plugin
{
    /// <summary>
    /// Base of the validation plug-ins: holds the registered checks (components) and their keys.
    /// </summary>
    [Serializable]
    public abstract class PluginBase : IPlugin
    {
        protected string m_resourceRoot;

        private readonly List<PluginComponent> m_components = new List<PluginComponent>();

        public List<PluginComponent> Components
        {
            get { return m_components; }
        }

        public List<object> ComponentKeys
        {
            get { return m_components.ConvertAll(component => component.Key); }
        }

        protected void RegisterComponent(PluginComponent component)
        {
            m_components.Add(component);
        }

        public abstract PluginResult Run(string inputPath, string resourceRoot, List<object> components);
    }
}
