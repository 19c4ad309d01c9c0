using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Reflection;

namespace LUAPackageEditor
{
    /// <summary>
    /// Saves and deserializes user settings for the application.
    /// </summary>
    public class Settings
    {
        private static string SettingsFile = "app.settings";
        
        private List<string> m_RecentFileList;
        private string m_SCMProvider;

        public static Settings m_Instance = null;

        /// <summary>
        /// Getter for the singleton.
        /// </summary>
        public static Settings Instance
        {
            get
            {
                    // Created on first access, which reads or writes the file; there is no
                    // locking, so this assumes a single UI thread.
                    if (m_Instance == null)
                    {
                        m_Instance = CreateFromFile();
                    }
                    return m_Instance;                
            }
        }

        /// <summary>
        /// Cannot instantiate outside of class.
        /// </summary>
        private Settings()
        {
            // These defaults apply to a fresh file and to any element missing from a loaded file,
            // since deserialization runs this constructor first.
            m_RecentFileList = new List<string>();
            m_SCMProvider = "None";            
        }

        /// <summary>
        /// Create the settings instance by loading from the settings file.
        /// </summary>
        /// <returns>The new settings instance loaded from the file.</returns>
        internal static Settings CreateFromFile()
        {
            Settings newSettings = null;
            // Settings file will be in the same directory as the executing assembly.
            string filePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) +
                    @"\" + SettingsFile;

            // XmlSerializer needs the private parameterless constructor and public read/write
            // properties; only RecentFiles and SCMProvider are written, so any new setting must be
            // a public property with a setter.
            XmlSerializer reader = new XmlSerializer(typeof(Settings));
            // Load the serialized data.
            if (File.Exists(filePath))
            {
                // Opened read-only access is not requested; FileMode.Open with default access asks
                // for read/write.
                FileStream fs = new FileStream(filePath, FileMode.Open);                
                newSettings = (Settings)reader.Deserialize(fs);
                fs.Close();
            }
            else
            {
                // No setting file exists. Create a new settings instance and re-serialize the settings file.
                newSettings = new Settings();
                // Writing defaults straight away means the next start finds a file to load.
                newSettings.Save();
            }

            return newSettings;
        }

        /// <summary>
        /// Serializes this instance.
        /// </summary>
        internal void Save()
        {
            XmlSerializer writer = new XmlSerializer(typeof(Settings));
            // Save to the same directory as the executing assembly.
            string filePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) +
               @"\" + SettingsFile;
            // FileMode.Create truncates an existing file, so a failure during Serialize can leave
            // it partly written.
            FileStream saveFile = new FileStream(filePath, FileMode.Create);
            writer.Serialize(saveFile, this);
            saveFile.Close();    
        }

        /// <summary>
        /// Adds a specific file path to the recent file path list.
        /// </summary>
        /// <param name="filePath">The full path of the new file to add.</param>
        internal void AddToRecentFiles(string filePath)
        {
            // Keeps entries unique by exact string match; paths differing only in case are stored
            // twice.
            if (!m_RecentFileList.Contains(filePath))
            {
                m_RecentFileList.Add(filePath);
            }
        }

        /// <summary>
        /// List of recently edited files.
        /// </summary>
        public List<string> RecentFiles
        {            
           get{return m_RecentFileList;}
           set{m_RecentFileList = value;}           
        }

        /// <summary>
        /// String id for the currently selected SCM provider.
        /// </summary>
        public string SCMProvider
        {
            get { return m_SCMProvider; }
            set { m_SCMProvider = value; }
        }
    }
}
