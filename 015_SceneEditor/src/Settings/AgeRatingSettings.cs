/*
 * Wraps a DOM object of the legal settings schema type and exposes its age-rating attributes as
 * typed properties, each of which reads or writes the wrapped object through InternalObject. The
 * static metadata fields are tied by their attributes to the attribute names of that schema type,
 * and the properties pass these fields to GetAttribute and SetAttribute. Any attribute change asks
 * the scene file commands plugin to reload the scene description. CopyFrom and the
 * AgeRatingDataItem overload of CopyTo convert to and from a data item, storing its content
 * descriptor list as one comma-joined string. The LegalData overload of CopyTo turns empty strings
 * into null.
 */
using System;

using Pridaren.Dom;
using AgeRating;
using SceneInterfaces;

namespace SceneEditor.Settings
{
    public class AgeRatingSettings : DomObjectInterface
    {
        /// <summary>
        /// The DomComplexType attribute ties this field to the schema type whose attributes the
        /// meta attribute fields below are declared on.
        /// </summary>
        [DomComplexType("legalSettingsType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomComplexType Type;

        //age rating elements
        //age rating
        [DomMetaAttribute("name", "legalSettingsType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomMetaAttribute NameAttribute;

        [DomMetaAttribute("country", "legalSettingsType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomMetaAttribute CountryAttribute;

        [DomMetaAttribute("rating_system", "legalSettingsType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomMetaAttribute RatingSystemAttribute;

        [DomMetaAttribute("rating", "legalSettingsType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomMetaAttribute RatingAttribute;

        [DomMetaAttribute("minimum_age", "legalSettingsType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomMetaAttribute MinimumAgeAttribute;

        [DomMetaAttribute("parental_control_level", "legalSettingsType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomMetaAttribute ParentalLevelAttribute;

        [DomMetaAttribute("content_type", "legalSettingsType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomMetaAttribute ContentTypeAttribute;

        [DomMetaAttribute("additional_data", "legalSettingsType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomMetaAttribute AdditionalDataAttribute;

        public string Name
        {
            get
            {
                // Each string getter turns the stored value into text with ToString, and each
                // setter stores the string unchanged.
                return InternalObject.GetAttribute(NameAttribute).ToString();
            }
            set
            {
                InternalObject.SetAttribute(NameAttribute, value);
            }
        }
        public string Country
        {
            get
            {
                return InternalObject.GetAttribute(CountryAttribute).ToString();
            }
            set
            {
                InternalObject.SetAttribute(CountryAttribute, value);
            }
        }
        public string RatingSystem
        {
            get
            {
                return InternalObject.GetAttribute(RatingSystemAttribute).ToString();
            }
            set
            {
                InternalObject.SetAttribute(RatingSystemAttribute, value);
            }
        }
        public string Rating
        {
            get
            {
                return InternalObject.GetAttribute(RatingAttribute).ToString();
            }
            set
            {
                InternalObject.SetAttribute(RatingAttribute, value);
            }
        }
        public int MinimumAge
        {
            get
            {
                // The stored value is cast straight to int, not parsed. This getter and
                // ParentalControlLevel both depend on the value having been stored as an int, as
                // their setters do.
                return (int)InternalObject.GetAttribute(MinimumAgeAttribute);
            }
            set
            {
                InternalObject.SetAttribute(MinimumAgeAttribute, value);
            }
        }
        public int ParentalControlLevel
        {
            get
            {
                return (int)InternalObject.GetAttribute(ParentalLevelAttribute);
            }
            set
            {
                InternalObject.SetAttribute(ParentalLevelAttribute, value);
            }
        }
        public string ContentType
        {
            get
            {
                return InternalObject.GetAttribute(ContentTypeAttribute).ToString();
            }
            set
            {
                InternalObject.SetAttribute(ContentTypeAttribute, value);
            }
        }
        public string AdditionalData
        {
            get
            {
                return InternalObject.GetAttribute(AdditionalDataAttribute).ToString();
            }
            set
            {
                InternalObject.SetAttribute(AdditionalDataAttribute, value);
            }
        }

        /// <summary>
        /// Every attribute change triggers a reload, so one CopyFrom call can cause several
        /// reloads, one per assignment it makes.
        /// </summary>
        protected override void OnAttributeChanged(AttributeEventArgs e)
        {
            SceneFileCommands sfc = LevelEditorApplication.Plugins.GetPlugin<SceneFileCommands>();
            sfc.LoadSceneDescription();
        }

        /// <summary>
        /// Null optional level and age values become 0 through GetValueOrDefault. The descriptors
        /// are joined by appending each one with a trailing comma and then trimming commas: "A" and
        /// "B" give "A,B," and then "A,B", and an empty list leaves "".
        /// </summary>
        public void CopyFrom(AgeRatingDataItem item)
        {
            Country = item.CountryCode;
            RatingSystem = item.RatingSystem;
            Rating = item.Rating;
            ParentalControlLevel = item.ParentalControlLevel.GetValueOrDefault();
            MinimumAge = item.MinimumAge.GetValueOrDefault();

            // Resetting to "" first makes the loop's concatenation start from nothing instead of
            // from the previous value.
            ContentType = "";

            foreach (string descriptor in item.ContentDescriptors)
            {
                ContentType += descriptor + ",";
            }
            // Trim removes commas at both ends, so a leading empty descriptor also loses its
            // separator.
            ContentType = ContentType.Trim(',');

            AdditionalData = item.AdditionalData;
        }

        /// <summary>
        /// Reverses CopyFrom. The two levels go back as plain ints, so a null that CopyFrom turned
        /// into 0 comes back as 0, not null.
        /// </summary>
        public void CopyTo(AgeRatingDataItem item)
        {
            item.CountryCode = Country;
            item.RatingSystem = RatingSystem;
            item.Rating = Rating;
            item.ParentalControlLevel = ParentalControlLevel;
            item.MinimumAge = MinimumAge;

            // Clear first so the item's list is replaced rather than appended to. An empty
            // ContentType leaves the list empty.
            item.ContentDescriptors.Clear();
            // The explicit empty check is needed because Split on "" returns one empty entry, not
            // none. "A,B" splits into two descriptors.
            string[] descriptors = ContentType == "" ? new string[0] : ContentType.Split(',');
            foreach (string descriptor in descriptors)
            {
                item.ContentDescriptors.Add(descriptor);
            }

            item.AdditionalData = AdditionalData;
        }

        /// <summary>
        /// Each string field maps "" to null, so an unset value reaches LegalData as null. The two
        /// int fields are copied with no such check, so 0 stays 0.
        /// </summary>
        public void CopyTo(LegalData data)
        {
            if (Country == "")
            {
                data.Country = null;
            }
            else
            {
                data.Country = Country;
            }
            if (RatingSystem == "")
            {
                data.RatingSystem = null;
            }
            else
            {
                data.RatingSystem = RatingSystem;
            }
            if (Rating == "")
            {
                data.RatingValue = null;
            }
            else
            {
                data.RatingValue = Rating;
            }
            data.ParentalControlLevel = ParentalControlLevel;
            data.MinimumAge = MinimumAge;
            if (ContentType == "")
            {
                data.ContentType = null;
            }
            else
            {
                data.ContentType = ContentType;
            }
            if (AdditionalData == "")
            {
                data.AdditionalData = null;
            }
            else
            {
                data.AdditionalData = AdditionalData;
            }
        }
    }
}
