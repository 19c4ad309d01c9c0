/*
 * Reads the tools' settings from one XML file. The file is loaded on the first property access and
 * then kept in memory. Each setting is an XPath query under the root element, and text settings
 * give null when their node is missing. ProjectPath can change the in-memory document, and only
 * Save writes it, to whatever path is given.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Xml;

namespace Home.Core
{
    /// <summary>
    /// The tools' settings, read on first use from the tools config file
    /// (&lt;tools root&gt;/config/HomeToolsConfig.xml), the file PathUtils.GetProjectRoot reads.
    /// </summary>
    public class Config
    {
        /// <summary>
        /// The profile named by Profile/@ProfileName; the callers' other spellings of one
        /// profile share its value.
        /// </summary>
        public enum ProfileType
        {
            /// <summary>
            /// Each alias shares the value of the name before it, so Enum.Parse of either spelling,
            /// in any case, gives the same profile.
            /// </summary>
            External, kExternal = External,
            Internal, INTERNAL = Internal,
            Coder,
            Testing_Release,
            Anim,
            GLOBAL,
            TrainWreck
        }

        public enum SourceControlType
        {
            None, kNone = None, NONE = None,
            Perforce, PERFORCE = Perforce
        }

        private XmlDocument m_doc;
        /// <summary>
        /// Captured when the instance is built, so calling SetInvariantCulture before
        /// Config.Instance is first used makes this the invariant culture too.
        /// </summary>
        private CultureInfo m_currentCulture = Thread.CurrentThread.CurrentCulture;

        public static Config Instance
        {
            get { return Singleton<Config>.Instance; }
        }

        public static string ConfigPath
        {
            get { return PathUtils.GetToolsRoot() + "/config/HomeToolsConfig.xml"; }
        }

        /// <summary>
        /// Numbers and dates are read and written the same way on every machine.
        /// </summary>
        public static void SetInvariantCulture()
        {
            // Affects only the calling thread.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// The user's language, for localised names; set by the programs at start.
        /// </summary>
        public CultureInfo CurrentCulture
        {
            get { return m_currentCulture; }
            set { m_currentCulture = value; }
        }

        private XmlElement Root
        {
            get
            {
                // Loaded once; later reads and ProjectPath changes share this document, so edits
                // last until Save.
                if (m_doc == null)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(ConfigPath);
                    m_doc = doc;
                }
                return m_doc.DocumentElement;
            }
        }

        private string Read(string xpath)
        {
            XmlNode node = Root.SelectSingleNode(xpath);
            return node == null ? null : node.InnerText;
        }

        public ProfileType Profile
        {
            // Parsed without regard to case; a missing ProfileName attribute or an unknown name
            // makes Enum.Parse throw.
            get { return (ProfileType)Enum.Parse(typeof(ProfileType), Read("Profile/@ProfileName"), true); }
        }

        public SourceControlType SourceControl
        {
            get
            {
                string value = Read("SourceControl");
                // A missing element means no source control; "perforce" and "PERFORCE" both parse
                // to Perforce.
                return value == null ? SourceControlType.None : (SourceControlType)Enum.Parse(typeof(SourceControlType), value, true);
            }
        }

        public string SceneVersion { get { return Read("SceneVersion"); } }
        public string HdkVersion { get { return Read("HdkVersion"); } }
        public string HomeVersion { get { return Read("HomeVersion"); } }
        public string PackageOutputFolder { get { return Read("PackageOutputFolder"); } }
        public string VelvabexNamespace { get { return Read("VelvabexNamespace"); } }
        public string SceneEditorNamespace { get { return Read("SceneEditorNamespace"); } }

        public string[] SupportedLanguages
        {
            get
            {
                // Read in document order; no Language elements give an empty array.
                XmlNodeList nodes = Root.SelectNodes("SupportedLanguages/Language");
                string[] languages = new string[nodes.Count];
                for (int i = 0; i < nodes.Count; i++)
                    languages[i] = nodes[i].InnerText;
                return languages;
            }
        }

        /// <summary>
        /// The last ProjectRoots/Path, as stored ("[HDKRoot]" not replaced).
        /// </summary>
        public string ProjectPath
        {
            get { return Read("ProjectRoots/Path[last()]"); }
            set
            {
                XmlNode path = Root.SelectSingleNode("ProjectRoots/Path[last()]");
                if (path == null)
                {
                    // Root has already loaded m_doc by this point, so CreateElement has a document
                    // to use; missing ProjectRoots and Path elements are appended at the end of
                    // the root.
                    XmlNode roots = Root.SelectSingleNode("ProjectRoots") ?? Root.AppendChild(m_doc.CreateElement("ProjectRoots"));
                    path = roots.AppendChild(m_doc.CreateElement("Path"));
                }
                path.InnerText = value;
            }
        }

        public void Save(string path)
        {
            // Writes the whole in-memory document, including any ProjectPath change, to the given
            // path, which need not be ConfigPath.
            Root.OwnerDocument.Save(path);
        }
    }
}
