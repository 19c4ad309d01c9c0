using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Home.Object
{
    /// <summary>
    /// Wrapper class for the odc xml data/language sectio.
    /// </summary>
    /// <remarks>
    /// This class can be serialised and deserialised using the XMLSerializer class.
    /// </remarks>
    public partial class OdcData
    {
        /// <summary>
        /// One language section of the catalogue record; each setter marks the parent record dirty
        /// once one is linked.
        /// </summary>
        private string m_name;
        private string m_language;
        private string m_description;
        private string m_maker;
        private string m_makerImage;
        private string m_smallImage;
        private string m_largeImage;

        private Odc m_odc;

        /// <summary>
        /// Constructor.
        /// </summary>
        public OdcData()
        {
            // Used by XmlSerializer and CreateData; no dirty flag is passed on until Initialise or
            // Uuid links a parent.
            m_odc = null;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public OdcData(Odc odc)
        {
            m_odc = odc;
        }

        /// <summary>
        /// 2-stage construction - works around the use of empty constructors for
        /// serialised classes and still allows dirty propogation up the composite
        /// classes.
        /// </summary>
        /// <param name="odc"></param>
        public void Initialise(Odc odc)
        {
            // Until this runs, edits made through the setters do not mark the parent record dirty.
            m_odc = odc;
        }

        /// <summary>
        /// Property to access the localised name for the object.
        /// </summary>
        [XmlElement("name")]
        public string Name
        {
            get { return m_name; }
            set 
            { 
                m_name = value;
                Dirty = true;
            }
        }

        /// <summary>
        /// Property to access the langauge id.
        /// </summary>
        [XmlAttribute("type")]
        public string Language
        {
            get { return m_language; }
            set 
            { 
                m_language = value;
                Dirty = true;
            }
        }

        /// <summary>
        /// Property to access the description string.
        /// </summary>
        [XmlElement("description")]
        public string Description
        {
            get { return m_description; }
            set 
            { 
                m_description = value;
                Dirty = true;
            }
        }

        /// <summary>
        /// Property to access the maker string.
        /// </summary>
        [XmlElement("maker")]
        public string Maker
        {
            get { return m_maker; }
            set 
            { 
                m_maker = value;
                Dirty = true;
            }
        }

        /// <summary>
        /// Property to access the maker image string - doesn't strip or
        /// append [BUILD_ROOT].
        /// </summary>
        [XmlElement("maker_image")]
        public string MakerImageInternal
        {
            // Used for serialisation and copying; it stores the raw text and does not mark the
            // record dirty.
            get { return m_makerImage; }
            set
            {
                m_makerImage = value;
            }
        }

        /// <summary>
        /// Property to access the maker image string.
        /// </summary>
        [XmlIgnore]
        public string MakerImage
        {
            get
            {
                // Throws if BuildFolder is null.
                String bf = ObjectManager.BuildFolder;
                if (m_makerImage != null)
                {
                    // Only the upper-case marker is expanded, to the lower-cased build folder, so
                    // the result is lower case where the marker stood.
                    return m_makerImage.Replace("[BUILD_ROOT]", bf.ToLower());
                }

                return m_makerImage;
            }
            set 
            {
                if (value != null)
                {
                    String bf = ObjectManager.BuildFolder;
                    // The whole path is lower-cased before the build folder is replaced, so case
                    // is lost. For example, with build folder "C:\Build", "C:\Build\Img\A.PNG"
                    // becomes "[BUILD_ROOT]\img\a.png".
                    m_makerImage = value.ToLower().Replace(bf.ToLower(), "[BUILD_ROOT]");
                    // Restores the upper-case marker, which the lower-casing step above would have
                    // changed.
                    m_makerImage = m_makerImage.Replace("[build_root]", "[BUILD_ROOT]");
                }

                // A null value is ignored: the old path stays, but the record is still marked
                // dirty.
                Dirty = true;
            }
        }

        /// <summary>
        /// Property to access the small image string - doesn't strip or
        /// append [BUILD_ROOT].
        /// </summary>
        [XmlElement("small_image")]
        public string SmallImageInternal
        {
            get { return m_smallImage; }
            set
            {
                m_smallImage = value;
            }
        }

        /// <summary>
        /// Property to access the small image string.
        /// </summary>
        [XmlIgnore]
        public string SmallImage
        {
            get
            {
                String bf = ObjectManager.BuildFolder;
                if (m_smallImage != null)
                {
                    return m_smallImage.Replace("[BUILD_ROOT]", bf.ToLower());
                }

                return m_smallImage;
            }
            set 
            {
                if (value != null)
                {
                    String bf = ObjectManager.BuildFolder;
                    // Same lower-casing and marker rule as MakerImage.
                    m_smallImage = value.ToLower().Replace(bf.ToLower(), "[BUILD_ROOT]");
                    m_smallImage = m_smallImage.Replace("[build_root]", "[BUILD_ROOT]");
                }

                Dirty = true;
                if (SmallImageChanged != null) SmallImageChanged(this);
            }
        }

        /// <summary>
        /// Property to access the large image string - doesn't strip or
        /// append [BUILD_ROOT].
        /// </summary>
        [XmlElement("large_image")]
        public string LargeImageInternal
        {
            get { return m_largeImage; }
            set
            {
                m_largeImage = value;
            }
        }

        /// <summary>
        /// Property to access the large image string.
        /// </summary>
        [XmlIgnore]
        public string LargeImage
        {
            get
            {
                String bf = ObjectManager.BuildFolder;
                if (m_largeImage != null)
                {
                    return m_largeImage.Replace("[BUILD_ROOT]", bf.ToLower());
                }

                return m_largeImage;
            }
            set 
            {
                if (value != null)
                {
                    String bf = ObjectManager.BuildFolder;
                    // Same lower-casing and marker rule as MakerImage.
                    m_largeImage = value.ToLower().Replace(bf.ToLower(), "[BUILD_ROOT]");
                    m_largeImage = m_largeImage.Replace("[build_root]", "[BUILD_ROOT]");
                }

                Dirty = true;
            }
        }

        /// <summary>
        /// Write-only: it passes changes on to the parent record, and does nothing while the
        /// section is unlinked.
        /// </summary>
        [XmlIgnore]
        private bool Dirty
        {
            set
            {
                if (m_odc != null)
                {
                    m_odc.Dirty = value;
                }
            }
        }
    }

    /// <summary>
    /// The ComponentData deals with serialisation of component data. Used for
    /// the Add Remove plugin options.
    /// </summary>
    public class ComponentData
    {
        /// <summary>
        /// One group of add/remove option values per component type; only elements with values are
        /// serialised.
        /// </summary>
        private string m_componentName;
        private List<ComponentDataElement> m_dataElements;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ComponentData()
        {
            m_componentName = "";
            m_dataElements = new List<ComponentDataElement>();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="componentName">The name of the component that this
        /// ComponentData object is for</param>
        public ComponentData(String componentName)
        {
            m_componentName = componentName;
            m_dataElements = new List<ComponentDataElement>();
        }

        /// <summary>
        /// Property to access the component name.
        /// </summary>
        [XmlAttribute("component")]
        public String ComponentName
        {
            get { return m_componentName; }
            set { m_componentName = value; }
        }

        /// <summary>
        /// Property that serialises all element data that has content in it.
        /// </summary>
        [XmlElement("element")]
        public List<ComponentDataElement> NonEmptyElements
        {
            get
            {
                List<ComponentDataElement> stripped = RemoveEmptyElements(m_dataElements);
                return stripped.Count == m_dataElements.Count ? m_dataElements : stripped;
            }
            // XmlSerializer fills elements through this property when reading; the getter returns
            // the stored list when no element is empty, so those additions are kept.
            set { m_dataElements = value; }
        }

        /// <summary>
        /// Property to access all of the element data. Not used for the
        /// seriaisation.
        /// </summary>
        [XmlIgnore]
        public List<ComponentDataElement> Elements
        {
            get { return m_dataElements; }
            set { m_dataElements = value; }
        }

        /// <summary>
        /// Property that searches for the element with the specified name.
        /// </summary>
        /// <param name="name">The name of the element to return.</param>
        /// <returns>The element with the specified name or null if not found.</returns>
        public ComponentDataElement GetElement(String name)
        {
            foreach (ComponentDataElement element in Elements)
            {
                if (element.Name == name)
                {
                    return element;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns true if the ComponentData object has any element data stored
        /// for serialisation.
        /// </summary>
        /// <returns>bool true if there are element available for serialisation.</returns>
        public bool HasNonEmptyElements()
        {
            foreach (ComponentDataElement element in m_dataElements)
            {
                // Null and "" count as empty; whitespace counts as content.
                if (element.Value != null && element.Value != "")
                {
                    return true;
                }
            }

            return false;
        }

        private List<ComponentDataElement> RemoveEmptyElements(List<ComponentDataElement> list)
        {
            List<ComponentDataElement> strippedList = new List<ComponentDataElement>();

            foreach (ComponentDataElement element in list)
            {
                if (element.Value != null && element.Value != "")
                {
                    strippedList.Add(element);
                }
            }

            return strippedList;
        }
    }
}
