/*
 * Holds the odc XML format for one object and serialises through XmlSerializer. The private
 * constructor builds an Odc from an IObjectDef, Update later merges that object's current state
 * into an existing Odc, and the copy constructor makes a deep copy. The header component supplies
 * the version, name key, description key and company. The name's localised phrases produce one
 * OdcData per language, component OdcData annotations become ComponentData groups keyed by
 * component type, and attributed entitlement_id and category_id metadata become per-territory
 * TerritoryIds. Setters here, and in every OdcData linked back through Initialise, set the shared
 * m_dirty flag.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Home.Object
{
    /// <summary>
    /// Wrapper class for the odc xml format.
    /// </summary>
    /// <remarks>
    /// This class can be serialised and deserialised using the XMLSerializer class.
    /// </remarks>
    [XmlRoot("odc")]
    public class Odc
    {
        private string m_version;
        private string m_uuid;
        private List<OdcData> m_odcData;
        private List<ComponentData> m_componentData;
        private EntitlementData m_entitlements;

        /// <summary>
        /// Each of the three constructors also sets this to true, so a newly built, copied or
        /// deserialised Odc reports unsaved changes until a caller clears Dirty.
        /// </summary>
        private bool m_dirty = true;

        /// <summary>
        /// Constructor - used for writing.
        /// </summary>
        public Odc()
        {
            // The parameterless constructor creates every collection up front, so the list and
            // entitlement properties are never null on a fresh instance.
            m_odcData = new List<OdcData>();
            m_componentData = new List<ComponentData>();
            m_dirty = true;
            m_entitlements = new EntitlementData();
        }

        /// <summary>
        /// Contructor - used for reading
        /// </summary>
        /// <param name="o"></param>
        private Odc(IObjectDef o)
        {
            // Collections must exist before Uuid is assigned, because the Uuid setter walks
            // m_odcData.
            m_odcData = new List<OdcData>();
            m_componentData = new List<ComponentData>();

            // Create the object for each element in the odc file format.
            ObjectComponent header = o.GetComponent("header");

            // Check the header exists
            if (header == null)
            {
                // A missing header aborts construction before any data is read; the message is the
                // localised "MissingHeader" phrase followed by the object's Uuid.
                throw new ObjEdMissingHeaderException(ApplicationLocalisation.Instance.GetPhrase("MissingHeader") + o.Uuid.ToString());
            }

            Version = header.GetData("object_version").ToString();
            Uuid = o.Uuid.ToString();
            // The header must hold a name value; the key it gives is the reference under which
            // GetLocalisedItem finds the localised name.
            string nameKey = header.GetData("name").ToString();
            ObjectLocalisedItem name = o.GetLocalisedItem(nameKey);

            // Phrases has the REF entry plus one entry for each language the item holds, including
            // the blank ones seeded for every supported language. With en-GB and fr-FR supported
            // this produces two OdcData, and one whose phrase is blank gets only its Language set.
            if (name != null)
            {
                // Create a laguage entry per language from the name
                foreach (KeyValuePair<string, string> entry in name.Phrases)
                {
                    if (entry.Key != "REF")
                    {
                        // Create the localised elements.
                        OdcData dataElement = new OdcData();
                        CreateData(o, entry.Key, ref dataElement);
                        m_odcData.Add(dataElement);
                    }
                }
            }
            else
            {
                // Hacky localisation support for build tools.
                OdcData dataElement = new OdcData(this);
                // The fallback produces a single en-GB entry whose name is the "NotLocalised"
                // phrase followed by the raw key.
                dataElement.Name = 
                    ApplicationLocalisation.Instance.GetPhrase("NotLocalised") + nameKey;
                dataElement.Language = "en-GB";
                m_odcData.Add(dataElement);
            }

            // Build the Add Remove plugin options.
            foreach (ObjectComponent comp in o.Components.Values)
            {
                // Hacky support for build tools.
                foreach (string annotation in comp.Annotations.OdcData)
                {
                    // Groups are keyed by component type, so components sharing a type merge into
                    // one ComponentData. If two components of type "x" both annotate "a", the
                    // value read last replaces the earlier one.
                    ComponentData component = GetComponentData(comp.Type);

                    if (component == null)
                    {
                        component = new ComponentData(comp.Type);
                        // The cast requires the annotated component value to be a string or null.
                        component.Elements.Add(new ComponentDataElement(annotation, (string)comp.GetData(annotation)));

                        m_componentData.Add(component);
                    }
                    else
                    {
                        ComponentDataElement element = component.GetElement(annotation);

                        if (element != null)
                        {
                            element.Name = annotation;
                            element.Value = (string)comp.GetData(annotation);
                        }
                        else
                        {
                            component.Elements.Add(new ComponentDataElement(annotation, (string)comp.GetData(annotation)));
                        }
                    }
                }
            }

            m_entitlements = new EntitlementData();
            // Only attributed items take part. They are matched by Name and keyed by
            // AttributeValue alone, whichever attribute name the item carries.
            foreach (ObjectMetadataItem metadata in o.Metadata.All)
            {
                AttributedObjectMetadataItem attrMetadata = metadata as AttributedObjectMetadataItem;
                if (attrMetadata != null)
                {
                    if (attrMetadata.Name == "entitlement_id")
                    {
                        // Reading AttributeValue throws if it was never set. A territory seen
                        // again updates its existing TerritoryId rather than adding a duplicate.
                        TerritoryId entitlementId = m_entitlements.GetEntitlementId(attrMetadata.AttributeValue);
                        if (entitlementId == null)
                        {
                            // TerritoryId takes the value first and the territory second, so
                            // entitlement_id "X" for territory SCEE becomes TerritoryId("X",
                            // "SCEE").
                            m_entitlements.EntitlementIds.Add(new TerritoryId(attrMetadata.Value, attrMetadata.AttributeValue));
                                
                        }
                        else
                        {
                            entitlementId.Value = attrMetadata.Value;
                        }
                    }
                    else if (metadata.Name == "category_id")
                    {
                        TerritoryId categoryId = m_entitlements.GetCategoryId(attrMetadata.AttributeValue);
                        if (categoryId == null)
                        {
                            m_entitlements.CategoryIds.Add(new TerritoryId(attrMetadata.Value, attrMetadata.AttributeValue));

                        }
                        else
                        {
                            categoryId.Value = attrMetadata.Value;
                        }
                    }
                }
            }

            m_dirty = true;
        }

        /// <summary>
        /// Copy-construction.
        /// </summary>
        /// <param name="odc">The Odc to copy from.</param>
        public Odc(Odc odc)
        {
            // Deep copy: every OdcData, ComponentData, element and TerritoryId is recreated, so
            // editing the copy leaves the source untouched.
            m_odcData = new List<OdcData>();
            m_componentData = new List<ComponentData>();

            // Copy all of the simple members.
            Version = odc.Version;
            // Uuid is assigned while m_odcData is still empty, so its relinking loop has no effect
            // here; each copied entry is linked through new OdcData(this) instead.
            Uuid = odc.Uuid;

            // Copy each localised object.
            foreach (OdcData data in odc.OdcData)
            {
                // Create a new data element.
                OdcData newData = new OdcData(this);
                newData.Language = data.Language;
                newData.Name = data.Name;
                newData.Description = data.Description;
                newData.Maker = data.Maker;
                // Images are copied through the Internal properties, so the stored [BUILD_ROOT]
                // token is kept as is rather than expanded with the build folder.
                newData.SmallImageInternal = data.SmallImageInternal;
                newData.LargeImageInternal = data.LargeImageInternal;
                newData.MakerImageInternal = data.MakerImageInternal;

                this.OdcData.Add(newData);
            }

            // Copy the Add Remove plugin options
            foreach (ComponentData data in odc.ComponentData)
            {
                ComponentData newComponentData = new ComponentData(data.ComponentName);

                foreach (ComponentDataElement element in data.Elements)
                {
                    newComponentData.Elements.Add(new ComponentDataElement(element.Name, element.Value));
                }

                this.ComponentData.Add(newComponentData);
            }

            m_entitlements = new EntitlementData();
            foreach (TerritoryId entitlementId in odc.Entitlements.EntitlementIds)
            {
                m_entitlements.EntitlementIds.Add(new TerritoryId(entitlementId.Value, entitlementId.Territory));
            }

            foreach (TerritoryId categoryId in odc.Entitlements.CategoryIds)
            {
                m_entitlements.CategoryIds.Add(new TerritoryId(categoryId.Value, categoryId.Territory));
            }
            
            m_dirty = true;
        }

        /// <summary>
        /// Relinks each OdcData to this Odc so that their setters reach Dirty again. Call it after
        /// OdcData entries are created with the parameterless constructor or after the list is
        /// replaced.
        /// </summary>
        internal void Initialise()
        {
            foreach (OdcData data in m_odcData)
            {
                data.Initialise(this);
            } 
        }

        /// <summary>
        /// Localised data variant retrieval.
        /// </summary>
        /// <param name="lang"></param>
        /// <returns></returns>
        /// <summary>The language whose data every ODC holds (see Update).</summary>
        [XmlIgnore]
        public String DefaultLanguage
        {
            get { return "en-GB"; }
        }

        /// <summary>
        /// Linear search using exact, case-sensitive matching on the language code; returns the
        /// first match, or null when no entry exists.
        /// </summary>
        public OdcData GetLanguageData(String lang)
        {
            foreach (OdcData data in m_odcData)
            {
                if (data.Language == lang)
                {
                    return data;
                }
            }
            return null;
        }

        /// <summary>
        /// Updates this Odc instance for an IObjectDef instance.
        /// </summary>
        /// <param name="o">The IObjectDef to update with.</param>
        internal void Update(IObjectDef o)
        {
            // Update the header component.
            ObjectComponent header = o.GetComponent("header");

            if (header == null)
            {
                // The same header check as the reading constructor, run before anything is
                // changed.
                throw new ObjEdMissingHeaderException(ApplicationLocalisation.Instance.GetPhrase("MissingHeader") + o.Uuid.ToString());
            }

            Version = header.GetData("object_version").ToString();
            // Besides storing the id, the Uuid setter relinks every OdcData currently held,
            // including entries that were deserialised.
            Uuid = o.Uuid.ToString();

            // Build the Add Remove plugin options.
            foreach (ObjectComponent comp in o.Components.Values)
            {
                // Hacky support for build tools.
                foreach (string annotation in comp.Annotations.OdcData)
                {
                    // Repeating Update overwrites values in place rather than duplicating
                    // elements. Groups and elements from components that are no longer present are
                    // kept.
                    ComponentData component = GetComponentData(comp.Type);

                    if (component == null)
                    {
                        component = new ComponentData(comp.Type);
                        component.Elements.Add(new ComponentDataElement(annotation, (string)comp.GetData(annotation)));

                        m_componentData.Add(component);
                    }
                    else
                    {
                        ComponentDataElement element = component.GetElement(annotation);

                        if (element != null)
                        {
                            element.Name = annotation;
                            element.Value = (string)comp.GetData(annotation);
                        }
                        else
                        {
                            component.Elements.Add(new ComponentDataElement(annotation, (string)comp.GetData(annotation)));
                        }
                    }
                }
            }

            // Create the localised items
            string nameKey = header.GetData("name").ToString();            
            {
                ObjectLocalisedItem name = o.GetLocalisedItem(nameKey);
                if (name != null)
                {
                    // Create a laguage entry per language from the name
                    foreach (KeyValuePair<string, string> entry in name.Phrases)
                    {
                        if (entry.Key != "REF")
                        {
                            // Existing language entries are updated in place; entries for
                            // languages absent from Phrases are neither removed nor changed.
                            OdcData lang = GetLanguageData(entry.Key);
                            if (lang == null)
                            {
                                // We are missing a particular localisation, so lets create it!
                                OdcData dataElement = new OdcData();
                                CreateData(o, entry.Key, ref dataElement);

                                m_odcData.Add(dataElement);
                            }
                            else
                            {
                                // CreateData never reassigns its ref argument, so lang keeps
                                // referring to the entry already held in m_odcData.
                                CreateData(o, entry.Key, ref lang);
                            }
                        }
                    }
                }
                else
                {
                    // Hacky localisation support for build tools.
                    foreach (String lang in ObjectManager.SupportedLanguages)
                    {
                        OdcData data = GetLanguageData(lang);
                        if (data == null)
                        {
                            data = new OdcData(this);
                            data.Language = lang;
                            data.Name = null;
                            if (lang == "en-GB")
                            {
                                data.Name =  ApplicationLocalisation.Instance.GetPhrase("NotLocalised") + nameKey;
                            }
                            m_odcData.Add(data);
                        }
                        else
                        {
                            // An existing entry of any language has its name overwritten with the
                            // not-localised text.
                            data.Name = ApplicationLocalisation.Instance.GetPhrase("NotLocalised") + nameKey;
                        }
                    }
                }

                // Merges entitlements the same way as the reading constructor. TerritoryIds whose
                // metadata has gone are kept.
                foreach (ObjectMetadataItem metadata in o.Metadata.All)
                {
                    AttributedObjectMetadataItem attrMetadata = metadata as AttributedObjectMetadataItem;
                    if (attrMetadata != null)
                    {
                        if (attrMetadata.Name == "entitlement_id")
                        {
                            TerritoryId entitlementId = m_entitlements.GetEntitlementId(attrMetadata.AttributeValue);
                            if (entitlementId == null)
                            {
                                m_entitlements.EntitlementIds.Add(new TerritoryId(attrMetadata.Value, attrMetadata.AttributeValue));

                            }
                            else
                            {
                                entitlementId.Value = attrMetadata.Value;
                            }
                        }
                        else if (metadata.Name == "category_id")
                        {
                            TerritoryId categoryId = m_entitlements.GetCategoryId(attrMetadata.AttributeValue);
                            if (categoryId == null)
                            {
                                m_entitlements.CategoryIds.Add(new TerritoryId(attrMetadata.Value, attrMetadata.AttributeValue));

                            }
                            else
                            {
                                categoryId.Value = attrMetadata.Value;
                            }
                        }
                    }
                }

                // Dirty is set even when no value actually changed.
                m_dirty = true;
            }
        }

        /// <summary>
        /// Fills one language entry from the header. The caller has already checked that a
        /// localised item exists for the name key.
        /// </summary>
        private void CreateData(IObjectDef o, string lang, ref OdcData data)
        {
            ObjectComponent header = o.GetComponent("header");
            string nameKey = header.GetData("name").ToString();
            // The description key is optional; without it, Description is never touched.
            string descriptionKey = header.GetData("description") != null ? header.GetData("description").ToString() : null;
            string companyKey = "";

            if (header.GetData("company") != null)
            {
                // Company text is stored directly as Maker and is not looked up as a localised
                // item.
                companyKey = header.GetData("company").ToString();
            }

            ObjectLocalisedItem name = o.GetLocalisedItem(nameKey);
            ObjectLocalisedItem description = descriptionKey != null ? o.GetLocalisedItem(descriptionKey) : null;

            // HasLanguage requires a non-blank phrase. Without this check, GetLocalisedPhrase
            // would fall back to en-GB or the reference, and that fallback text would be written
            // into another language's entry. A phrase that becomes blank therefore leaves the old
            // name in place.
            if (name.HasLanguage(lang))
            {
                data.Name = name.GetLocalisedPhrase(lang);
            }

            if (description != null && 
                description.HasLanguage(lang))
            {
                data.Description = description.GetLocalisedPhrase(lang);
            }

            if (companyKey != "")
            {
                // An empty company leaves any earlier Maker value unchanged.
                data.Maker = companyKey;
            }
            // Language is always set, even when no name or description was copied.
            data.Language = lang;      
        }

        private ComponentData GetComponentData(string name)
        {
            // Returns the first group whose name matches the component type exactly, or null so
            // the caller can create one.
            foreach (ComponentData data in ComponentData)
            {
                if (data.ComponentName == name)
                {
                    return data;
                }
            }

            return null;
        }

        /// <summary>
        /// Property to access ODC version string.
        /// </summary>
        [XmlElement("version")]
        public String Version
        {
            get { return m_version; }
            set
            {
                m_version = value;
                // Every assignment marks the Odc dirty, including those XmlSerializer makes while
                // reading.
                Dirty = true;
            }
        }

        /// <summary>
        /// Property to access ODC UUID string.
        /// </summary>
        [XmlElement("uuid")]
        public String Uuid
        {
            get { return m_uuid; }
            set
            {
                m_uuid = value;
                // This loop is what links deserialised or replaced OdcData entries back to this
                // Odc.
                foreach (OdcData data in m_odcData)
                {
                    data.Initialise(this);
                } 
                Dirty = true;
            }
        }

        /// <summary>
        /// Property to access the list of local data (eg. Name / Description), per
        /// language.
        /// </summary>
        [XmlElement("language")]
        public List<OdcData> OdcData
        {
            get { return m_odcData; }
            set
            {
                // The replacement list is not relinked, so its entries only propagate Dirty after
                // Initialise or a Uuid assignment.
                m_odcData = value;
                Dirty = true;
            }
        }

        /// <summary>
        /// Property to access the ODC component data.
        /// </summary>
        [XmlIgnore]
        public List<ComponentData> ComponentData
        {
            // Excluded from XML; the component groups are written and read through
            // NonEmptyComponentData instead.
            get { return m_componentData; }
            set
            {
                m_componentData = value;
                Dirty = true;
            }
        }

        /// <summary>
        /// Used for the custom serialisation for the Add Remove plugin options.
        /// This property transparently removes empty elements that are not needed.
        /// </summary>
        [XmlElement("data")]
        public List<ComponentData> NonEmptyComponentData
        {
            // Groups with no non-empty element are left out of the XML; while no group is held
            // this returns the held list itself, so reading fills it, otherwise a new list.
            get
            {
                if (m_componentData.Count == 0)
                {
                    return m_componentData;
                }

                // If group A has one element with value "1" and group B's elements are all empty,
                // only A is written.
                List<ComponentData> componentData = new List<ComponentData>();

                foreach (ComponentData component in m_componentData)
                {
                    if (component.HasNonEmptyElements())
                    {
                        componentData.Add(component);
                    }
                }

                return componentData;
            }
            set
            {
                // Replaces the whole held list, including the groups whose elements are all empty
                // and were hidden by the getter.
                m_componentData = value;
                Dirty = true;
            }
        }

        [XmlElement("entitlements")]
        public EntitlementData Entitlements
        {
            get { return m_entitlements; }
            // Unlike the other setters, this one does not change Dirty.
            set { m_entitlements = value; }
        }

        [XmlIgnore]
        public bool Dirty
        {
            // Only callers clear this flag; every setter in this class and in linked OdcData sets
            // it to true.
            get { return m_dirty; }
            set { m_dirty = value; }
        }
    }
}
