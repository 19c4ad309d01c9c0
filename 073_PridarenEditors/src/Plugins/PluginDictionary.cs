using System;
using System.Collections.Generic;
using Pridaren.Utilities;

namespace Pridaren.Editors.Plugins
{
    /// <summary>
    /// The plug-ins of an application, found by type. A plug-in is initialized when it is first
    /// asked for; Start initializes the rest in the order they were added, including those added
    /// meanwhile (from another plug-in's Init). A plug-in whose Init returns false is tried again
    /// after the others, until no more succeed.
    /// </summary>
    public class PluginDictionary
    {
        public void Add(IPlugin plugin)
        {
            m_plugins.Add(plugin);
        }

        /// <summary>The first plug-in of type T, initialized if it was not.</summary>
        public T GetPlugin<T>() where T : class
        {
            T plugin = TryGetPlugin<T>();
            if (plugin == null)
                throw new InvalidOperationException("No plug-in of type " + typeof(T).FullName + " was added");
            return plugin;
        }

        /// <summary>As GetPlugin, but null when there is none.</summary>
        public T TryGetPlugin<T>() where T : class
        {
            foreach (IPlugin plugin in m_plugins.ToArray())
            {
                T found = plugin as T;
                if (found != null)
                {
                    EnsureInitialized(plugin);
                    return found;
                }
            }
            return null;
        }

        /// <summary>Every plug-in of type T, in the order they were added.</summary>
        public IEnumerable<T> GetPlugins<T>() where T : class
        {
            var result = new List<T>();
            foreach (IPlugin plugin in m_plugins.ToArray())
            {
                T found = plugin as T;
                if (found != null)
                {
                    EnsureInitialized(plugin);
                    result.Add(found);
                }
            }
            return result;
        }

        public bool IsInitialized(IPlugin plugin)
        {
            return m_initialized.Contains(plugin);
        }

        /// <summary>
        /// Initializes every plug-in, then calls AfterInitialization on each that succeeded.
        /// Returns the plug-ins whose Init kept failing.
        /// </summary>
        public IList<IPlugin> Start()
        {
            bool progress = true;
            while (progress)
            {
                progress = false;
                for (int i = 0; i < m_plugins.Count; i++)
                {
                    IPlugin plugin = m_plugins[i];
                    if (m_initialized.Contains(plugin) || m_tried.Contains(plugin))
                        continue;
                    if (Initialize(plugin))
                        progress = true;
                }
                if (!progress && m_tried.Count > 0)
                {
                    // Plug-ins that failed may succeed now that later ones have started.
                    int before = m_initialized.Count;
                    foreach (IPlugin plugin in new List<IPlugin>(m_tried))
                    {
                        m_tried.Remove(plugin);
                        Initialize(plugin);
                    }
                    progress = m_initialized.Count > before;
                }
            }
            var failed = new List<IPlugin>(m_tried);
            foreach (IPlugin plugin in failed)
                OutDevice.OutLine(MessageType.Error, "Plug-in " + plugin.GetType().Name + " could not be initialized");
            foreach (IPlugin plugin in m_plugins.ToArray())
                if (m_initialized.Contains(plugin))
                    plugin.AfterInitialization(this);
            return failed;
        }

        private void EnsureInitialized(IPlugin plugin)
        {
            if (!m_initialized.Contains(plugin) && !m_tried.Contains(plugin))
                Initialize(plugin);
        }

        private bool Initialize(IPlugin plugin)
        {
            if (m_initializing.Contains(plugin))
                return false;
            m_initializing.Add(plugin);
            try
            {
                if (plugin.Initialize(this))
                {
                    m_initialized.Add(plugin);
                    return true;
                }
                m_tried.Add(plugin);
                return false;
            }
            finally
            {
                m_initializing.Remove(plugin);
            }
        }

        private readonly List<IPlugin> m_plugins = new List<IPlugin>();
        private readonly HashSet<IPlugin> m_initialized = new HashSet<IPlugin>();
        private readonly HashSet<IPlugin> m_initializing = new HashSet<IPlugin>();
        private readonly List<IPlugin> m_tried = new List<IPlugin>();
    }
}
