using System.Collections.Generic;
using System.Linq;

namespace Home.Video
{
    /// <summary>
    /// Set of tested properties of a video - based upon the XmlValidation setting
    /// </summary>
    public class VideoDescriptor
    {

        /// <summary>
        /// kVideoOk is the starting state. The validator moves a video away from it but never back.
        /// </summary>
        public enum Status
        {
            kVideoOk = 0,
            kInvalidType,
            kMissingProperties,
            kInvalidProperties,
            kPropertyWarnings
        };

        /// <summary>
        /// current status of the video props etc
        /// </summary>
        private VideoDescriptor.Status m_status;

        /// <summary>
        /// required properties as defined from XmlValidation file
        /// </summary>
        private Dictionary<string, string> m_requiredProperties;

        /// <summary>
        /// all properties read from the video clip
        /// </summary>
        private Dictionary<string, VideoProperty> m_properties;

        /// <summary>
        /// full scoped file path
        /// </summary>
        private string m_filePath;

        /// <summary>
        /// XmlValidation file used to validate video clip
        /// </summary>
        private string m_videoType;

        public VideoDescriptor.Status VideoStatus
        {
            get { return m_status; }
            set { m_status = value; }
        }

        /// <summary>
        /// Properties are keyed by the exact exiftool name, so rule files must use the same
        /// spelling and case.
        /// </summary>
        public Dictionary<string, VideoProperty> Properties
        {
            get { return m_properties; }
        }

        public string FilePath
        {
            get { return m_filePath; }
        }
        
        public string VideoType
        {
            get { return m_videoType; }
            set { m_videoType = value; }
        }

        public VideoDescriptor(string fullPath)
        {
            m_filePath = fullPath;
            m_properties = new Dictionary<string, VideoProperty>();
            // Nothing shown adds entries here. While it stays empty, ShowHidden applies to every
            // property.
            m_requiredProperties = new Dictionary<string, string>();
            m_status = Status.kVideoOk;
            m_videoType = "";
        }

        public void AddProperty(VideoProperty prop)
        {
            // The first property added under a name wins, and later ones are silently dropped.
            if (!m_properties.ContainsKey(prop.Name))
            {
                m_properties.Add(prop.Name, prop);
            }
            
        }

        /// <summary>
        /// Returns null for an unknown name. Callers use that to tell a missing property apart.
        /// </summary>
        public VideoProperty GetProperty(string name)
        {
            if (m_properties.ContainsKey(name))
            {
                return m_properties[name];
            }

            return null;
        }

        /// <summary>
        /// hides/shows properties that are not defined in the config file
        /// </summary>
        public void ShowHidden(bool show)
        {
            // Setting Hidden on every non-required property also overrides the visibility given by
            // the validator to properties it tested.
            foreach (VideoProperty prop in m_properties.Values)
            {
                if (!m_requiredProperties.ContainsKey(prop.Name))
                {
                    prop.Hidden = !show;
                }
            }
        }
    }
}
