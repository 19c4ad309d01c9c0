/*
 * One language's entry in a scene description: name, description and three image paths. Each image
 * has a raw property serialized as an element and an XmlIgnore property that converts paths. The
 * converting setter simplifies the path, lowercases it and replaces the build folder with
 * "[BUILD_ROOT]"; the getter puts the lowercased build folder back. For example, with build folder
 * C:\Build, a value that simplifies to C:\Build\img\a.png is stored as "[BUILD_ROOT]\img\a.png"
 * and read back as "c:\build\img\a.png".
 */
using System;
using System.Xml.Serialization;
using Home.Object;

namespace SceneEditor
{
    public class SdcData
    {
        // fields
        private string m_language;
        private string m_name;
        private string m_description;
        private string m_makerImage;
        private string m_smallImage;
        private string m_largeImage;

        /// <summary>
        /// Written as the REGION attribute; this is the value GetData matches against.
        /// </summary>
        [XmlAttribute("REGION")]
        public string Language { get { return m_language; } set { m_language = value; } }

        [XmlElement("NAME")]
        public string Name { get { return m_name; } set { m_name = value; } }

        [XmlElement("DESCRIPTION")]
        public string Description { get { return m_description; } set { m_description = value; } }

        /// <summary>
        /// Holds the stored placeholder form, so the XML file keeps "[BUILD_ROOT]" rather than the
        /// local build folder.
        /// </summary>
        [XmlElement("MAKER_IMAGE")]
        public string MakerImageInternal { get { return m_makerImage; } set { m_makerImage = value; } }

        [XmlIgnore]
        public string MakerImage
        {
            get
            {
                string basePath = PathUtilities.GetBuildFolder();
                if (m_makerImage != null)
                {
                    // The folder is lowercased to match the rest of the path, which the setter
                    // lowercased.
                    return m_makerImage.Replace("[BUILD_ROOT]", basePath.ToLower());
                }
                else
                {
                    return m_makerImage;
                }
            }
            set
            {
                var fixedPath = Home.Core.PathUtils.Simplify(value);
                string basePath = PathUtilities.GetBuildFolder();
                // The whole path is lowercased before replacing, so its original casing is not
                // kept; a path outside the build folder is stored without the placeholder.
                m_makerImage = fixedPath.ToLower().Replace(basePath.ToLower(), "[BUILD_ROOT]");
            }
        }

        [XmlElement("SMALL_IMAGE")]
        public string SmallImageInternal { get { return m_smallImage; } set { m_smallImage = value; } }

        /// <summary>
        /// Converts paths the same way as MakerImage, over the SMALL_IMAGE value.
        /// </summary>
        [XmlIgnore]
        public string SmallImage
        {
            get
            {
                string basePath = PathUtilities.GetBuildFolder();
                if (m_smallImage != null)
                {
                    return m_smallImage.Replace("[BUILD_ROOT]", basePath.ToLower());
                }
                else
                {
                    return m_smallImage;
                }
            }
            set
            {
                var fixedPath = Home.Core.PathUtils.Simplify(value);
                string basePath = PathUtilities.GetBuildFolder();
                m_smallImage = fixedPath.ToLower().Replace(basePath.ToLower(), "[BUILD_ROOT]");
            }
        }

        [XmlElement("LARGE_IMAGE")]
        public string LargeImageInternal { get { return m_largeImage; } set { m_largeImage = value; } }

        /// <summary>
        /// Converts paths the same way as MakerImage, over the LARGE_IMAGE value.
        /// </summary>
        [XmlIgnore]
        public string LargeImage 
        {
            get
            {
                string basePath = PathUtilities.GetBuildFolder();
                if (m_largeImage != null)
                {
                    return m_largeImage.Replace("[BUILD_ROOT]", basePath.ToLower());
                }
                else
                {
                    return m_largeImage;
                }
            }
            set
            {
                var fixedPath = Home.Core.PathUtils.Simplify(value);
                string basePath = PathUtilities.GetBuildFolder();
                m_largeImage = fixedPath.ToLower().Replace(basePath.ToLower(), "[BUILD_ROOT]");
            }
        }
    }
}
