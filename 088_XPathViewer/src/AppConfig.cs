/*
 * Holds display settings for each XML node type in a file beside the executable, read and written
 * with XmlSerializer. A single shared instance, reached through Get, is replaced by the
 * deserialized one on the first LoadConfig call. GetImageList triggers that load and builds one
 * image per setting in list order, so a setting's position in the list is also its image index.
 * GetImageIndex and GetNodeTypeConfig pick the first setting whose node type matches and otherwise
 * fall back to the first setting; FormatNode uses that setting to colour a tree node.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;
using System.Drawing;

namespace XPathViewer
{
    public class AppConfig
    {
        /// <summary>
        /// Order matters: an entry's position is its image index, and when several entries share a
        /// node type the earliest one wins.
        /// </summary>
        private List<NodeTypeConfig> m_nodeTypeConfigs = new List<NodeTypeConfig>();
        public static AppConfig Get { get { return ms_singleton; } set { ms_singleton = value; } }
        /// <summary>
        /// Static, so the file is read at most once per process; it is set before the file is
        /// opened, so later calls return at once even if this read threw.
        /// </summary>
        private static bool ms_configLoaded = false;
        private static AppConfig ms_singleton = new AppConfig();
        private static string ms_configFilePath = Application.StartupPath + "/config.xml";

        public void LoadConfig()
        {
            if (ms_configLoaded)
            {
                return;
            }
            ms_configLoaded = true;
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(AppConfig));
            FileStream fs = new FileStream(ms_configFilePath, FileMode.Open, FileAccess.Read);
            // Replaces the shared instance rather than filling this one, so settings must be read
            // through Get afterwards.
            Get = xmlSerializer.Deserialize(fs) as AppConfig;
            fs.Close();
        }
        public void SaveConfig()
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(AppConfig));
            // FileMode.Create truncates an existing file; the shared instance is written, which
            // need not be this one.
            FileStream fs = new FileStream(ms_configFilePath, FileMode.Create);
            xmlSerializer.Serialize(fs, AppConfig.Get);
            fs.Close();
        }

        public List<NodeTypeConfig> NodeTypeConfigs
        {
            get
            {
                return m_nodeTypeConfigs;
            }
            set
            {
                m_nodeTypeConfigs = value;
            }
        }

        public int GetImageIndex(XmlNodeType nodeType)
        {
            for (int i = 0; i < this.NodeTypeConfigs.Count; i++)
            {
                if (this.NodeTypeConfigs[i].XmlNodeType == nodeType)
                {
                    return i;
                }
            }
            // No match falls back to the first image: with entries Element, Attribute, Text, a
            // Text node gets 2 and a Comment node gets 0.
            return 0;
        }

        public NodeTypeConfig GetNodeTypeConfig(XmlNodeType nodeType)
        {
            foreach (NodeTypeConfig ntc in this.NodeTypeConfigs)
            {
                if (ntc.XmlNodeType == nodeType)
                {
                    return ntc;
                }
            }
            // Returns null only when the list is empty, a case FormatNode checks for.
            if (NodeTypeConfigs.Count > 0)
            {
                return NodeTypeConfigs[0];
            }
            return null;
        }

        public void FormatNode(XmlNodeType nodeType, TreeNode node)
        {
            NodeTypeConfig ntc = GetNodeTypeConfig(nodeType);
            if (ntc != null)
            {
                node.BackColor = ntc.BackColour;
                node.ForeColor = ntc.ForeColour;
            }
        }

        public ImageList GetImageList()
        {
            LoadConfig();
            ImageList imageList = new ImageList();
            foreach (NodeTypeConfig ntc in Get.NodeTypeConfigs)
            {
                try
                {
                    FileInfo imageFile = new FileInfo(Application.StartupPath + "/" + ntc.Image);
                    Bitmap bm = new Bitmap(imageFile.FullName);
                    imageList.Images.Add(bm);
                }
                catch (Exception)
                {
                    // A 1x1 placeholder keeps one image per entry when a file is missing or
                    // unreadable, so later indices still line up with the list.
                    Bitmap b = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format16bppRgb555);
                    imageList.Images.Add(b);
                }
            }
            return imageList;
        }
    }

    public class NodeTypeConfig
    {
        private XmlNodeType m_xmlNodeType;
        private string m_image;
        private string m_foreColourName;
        private string m_backColourName;

        /// <summary>
        /// XmlSerializer runs this constructor before applying the file's values, so these defaults
        /// fill any element an entry omits.
        /// </summary>
        public NodeTypeConfig()
        {
            m_xmlNodeType = XmlNodeType.Element;
            m_image = "Element.gif";
            m_foreColourName = Color.Lavender.Name;
            m_backColourName = Color.Gray.Name;
        }

        public XmlNodeType XmlNodeType
        {
            get
            {
                return m_xmlNodeType;
            }
            set
            {
                m_xmlNodeType = value;
            }
        }
        public string Image
        {
            get
            {
                return m_image;
            }
            set
            {
                m_image = value;
            }
        }
        public string ForeColourName
        {
            get
            {
                return m_foreColourName;
            }
            set
            {
                m_foreColourName = value;
            }
        }
        public string BackColourName
        {
            get
            {
                return m_backColourName;
            }
            set
            {
                m_backColourName = value;
            }
        }

        /// <summary>
        /// Read-only, so XmlSerializer skips it and only the name is stored; a name Color.FromName
        /// does not know gives a colour whose ARGB value is 0.
        /// </summary>
        public Color ForeColour
        {
            get
            {
                return Color.FromName(m_foreColourName);
            }
        }
        public Color BackColour
        {
            get
            {
                return Color.FromName(m_backColourName);
            }
        }
    }
}
