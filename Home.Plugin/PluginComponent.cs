using System;

namespace Home.Plugin
{
    /// <summary>
    /// One check of a plug-in, known by its key (an enum value of the plug-in).
    /// </summary>
    [Serializable]
    public class PluginComponent
    {
        public PluginComponent(object key, string description)
        {
            Key = key;
            Description = description;
        }

        public object Key { get; private set; }

        public string Description { get; private set; }
    }
}
