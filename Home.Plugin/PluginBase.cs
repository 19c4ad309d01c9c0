using System.Collections.Generic;

namespace Home.Plugin
{
    /// <summary>
    /// A plug-in that keeps its components in the order they are registered.
    /// </summary>
    [System.Serializable]
    public abstract class PluginBase : IPlugin
    {
        /// <summary>The root the input's resources are found under, set by Run.</summary>
        protected string m_resourceRoot;

        private readonly List<PluginComponent> m_components = new List<PluginComponent>();

        public List<PluginComponent> Components
        {
            get { return new List<PluginComponent>(m_components); }
        }

        public List<object> ComponentKeys
        {
            get { return m_components.ConvertAll(c => c.Key); }
        }

        protected void RegisterComponent(PluginComponent component)
        {
            m_components.Add(component);
        }

        public abstract PluginResult Run(string inputPath, string resourceRoot, List<object> components);
    }
}
