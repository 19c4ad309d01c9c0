using System.Xml.Serialization;

namespace SceneEditor
{
    /// <summary>
    /// One age rating of the scene as the scene description (.sdc) stores it; a null value is left
    /// out of the file.
    /// </summary>
    public class LegalData
    {
        [XmlAttribute("COUNTRY")]
        public string Country { get; set; }

        [XmlAttribute("RATING_SYSTEM")]
        public string RatingSystem { get; set; }

        [XmlAttribute("RATING")]
        public string RatingValue { get; set; }

        [XmlAttribute("PARENTAL_CONTROL_LEVEL")]
        public int ParentalControlLevel { get; set; }

        [XmlAttribute("MINIMUM_AGE")]
        public int MinimumAge { get; set; }

        [XmlAttribute("CONTENT_TYPE")]
        public string ContentType { get; set; }

        [XmlAttribute("ADDITIONAL_DATA")]
        public string AdditionalData { get; set; }
    }
}
