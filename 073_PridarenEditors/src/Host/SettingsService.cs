using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Utilities;

namespace Pridaren.Editors.Host
{
    /// <summary>
    /// Keeps registered properties in an XML file: Load sets each one that the file holds, Save
    /// writes them all. A property is saved through its type converter as an invariant string.
    /// </summary>
    public class SettingsService : PluginBase, ISettingsService
    {
        /// <param name="path">The settings file; it need not exist yet.</param>
        public SettingsService(string path)
        {
            m_path = path;
        }

        public event EventHandler Reloaded;

        public void RegisterSettings(Guid id, PropertyDescriptorCollection properties)
        {
            m_settings[id.ToString("B")] = properties;
        }

        public void RegisterUserSettings(string name, PropertyDescriptorCollection properties)
        {
            m_settings[name] = properties;
        }

        /// <summary>Sets every registered property that the file (if any) holds a value for, then raises Reloaded.</summary>
        public void Load()
        {
            // with no file yet (the first start) the defaults stand and Reloaded is raised all the same
            var document = new XmlDocument();
            if (File.Exists(m_path))
                document.Load(m_path);
            else
                document.AppendChild(document.CreateElement("Settings"));
            foreach (XmlElement group in document.DocumentElement.SelectNodes("Group"))
            {
                PropertyDescriptorCollection properties;
                if (!m_settings.TryGetValue(group.GetAttribute("Key"), out properties))
                    continue;
                foreach (XmlElement setting in group.SelectNodes("Property"))
                {
                    PropertyDescriptor property = properties.Find(setting.GetAttribute("Name"), false);
                    if (property == null || property.IsReadOnly)
                        continue;
                    try
                    {
                        property.SetValue(null, property.Converter.ConvertFromInvariantString(setting.InnerText));
                    }
                    catch (Exception e)
                    {
                        OutDevice.OutLine(MessageType.Warning, "Setting " + property.Name + " not restored: " + e.Message);
                    }
                }
            }
            var handler = Reloaded;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public void Save()
        {
            var document = new XmlDocument();
            XmlElement root = document.CreateElement("Settings");
            document.AppendChild(root);
            foreach (KeyValuePair<string, PropertyDescriptorCollection> entry in m_settings)
            {
                XmlElement group = document.CreateElement("Group");
                group.SetAttribute("Key", entry.Key);
                root.AppendChild(group);
                foreach (PropertyDescriptor property in entry.Value)
                {
                    XmlElement setting = document.CreateElement("Property");
                    setting.SetAttribute("Name", property.Name);
                    setting.InnerText = property.Converter.ConvertToInvariantString(property.GetValue(null)) ?? string.Empty;
                    group.AppendChild(setting);
                }
            }
            string folder = Path.GetDirectoryName(m_path);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            document.Save(m_path);
        }

        private readonly string m_path;
        private readonly Dictionary<string, PropertyDescriptorCollection> m_settings = new Dictionary<string, PropertyDescriptorCollection>();
    }
}
