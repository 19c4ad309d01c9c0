/*
 * Keeps named values in an XML file beside the executing assembly, as Setting elements under a
 * Settings root, each with a name attribute and the value as text. Every get and set loads the
 * whole file again, and each set saves it, so nothing is cached between calls. Values go through
 * Convert with the invariant culture in both directions.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace ConfigurationManager
{
    /// <summary>
    /// Named values kept between runs in ConfigurationManager.settings.xml beside the program,
    /// where its log goes too.
    /// </summary>
    public static class SimpleSettings
    {
        private static string SettingsFile
        {
            get
            {
                // Location is the assembly's own file, so the settings sit in the program's folder
                // whatever the working directory is.
                string folder = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                return Path.Combine(folder, "ConfigurationManager.settings.xml");
            }
        }

        private static XmlDocument Load()
        {
            XmlDocument doc = new XmlDocument();
            if (File.Exists(SettingsFile))
            {
                doc.Load(SettingsFile);
            }
            else
            {
                // A missing file starts as an empty Settings root, which SetSetting then saves.
                doc.AppendChild(doc.CreateElement("Settings"));
            }
            return doc;
        }

        private static XmlElement Find(XmlDocument doc, string name)
        {
            // The first child whose name attribute matches is used; SetSetting removes before it
            // adds, so each name is stored at most once.
            foreach (XmlElement setting in doc.DocumentElement.ChildNodes)
            {
                if (setting.GetAttribute("name") == name)
                {
                    return setting;
                }
            }
            return null;
        }

        /// <summary>
        /// The stored value, or default(T) when there is none.
        /// </summary>
        public static T GetSetting<T>(string name)
        {
            XmlElement setting = Find(Load(), name);
            if (setting == null)
            {
                return default(T);
            }
            // Convert.ChangeType turns stored text such as "42" into 42 for an int T; text that
            // cannot convert to T throws.
            return (T)Convert.ChangeType(setting.InnerText, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Stores the value; null removes the setting.
        /// </summary>
        public static void SetSetting(string name, object value)
        {
            XmlDocument doc = Load();
            XmlElement setting = Find(doc, name);
            if (setting != null)
            {
                // Removing and then appending moves a changed setting to the end rather than
                // editing it in place.
                doc.DocumentElement.RemoveChild(setting);
            }
            if (value != null)
            {
                setting = doc.CreateElement("Setting");
                setting.SetAttribute("name", name);
                // The invariant culture keeps 1.5 as "1.5" on any locale, which matches the parse
                // in GetSetting.
                setting.InnerText = Convert.ToString(value, CultureInfo.InvariantCulture);
                doc.DocumentElement.AppendChild(setting);
            }
            doc.Save(SettingsFile);
        }
    }
}
