using System;
using System.Collections.Generic;
using System.Xml;

using Pridaren.Dom;

using Home.Object.Dom;

namespace Home.Object
{
    /// <summary>
    /// Only one constructor is used per event: lang is set only by the three-string form, and the
    /// attribute fields only by the four-string form.
    /// </summary>
    public class MetadataChangedEventArgs : EventArgs
    {
        private string m_name;
        private string m_value;
        private string m_lang;
        private string m_attributeName;
        private string m_attributeValue;

        public MetadataChangedEventArgs(string name, string value)
        {
            m_name = name;
            m_value = value;
            m_lang = null;
        }

        public MetadataChangedEventArgs(string name, string value, string lang)
        {
            m_name = name;
            m_value = value;
            m_lang = lang;
        }

        public MetadataChangedEventArgs(string name, string value, string attributeName, string attributeValue)
        {
            m_name = name;
            m_value = value;
            m_attributeName = attributeName;
            m_attributeValue = attributeValue;
        }

        public string Name
        {
            get { return m_name; }
        }

        public string Value
        {
            get { return m_value; }
        }

        public string Lang
        {
            get { return m_lang; }
        }

        public string AttributeName
        {
            get { return m_attributeName; }
        }

        public string AttributeValue
        {
            get { return m_attributeValue; }
        }
    }

    /// <summary>
    /// Holds one metadata item per type name, or per type plus language or territory, alongside the
    /// DOM collection they are read from and written to.
    /// </summary>
    public partial class ObjectMetadata
    {
        /// <summary>
        /// List of all the metadata objects.
        /// </summary>
        private List<ObjectMetadataItem> m_metadata;
        private DomCollection m_collection;


        public static string[] Territories
        {
            // A new array is built on each call, so changing it never affects later callers.
            get { return new string[] { "SCEE", "PRIDAREN", "SCEJ", "SCEAsia" }; }
        }

        /// <summary>
        /// Sets the data in the metadata item. Used while loading the metadata object.
        /// </summary>
        /// <param name="name">String containing the metadata type name.</param>
        /// <param name="value">String containing the metadata value.</param>
        /// <param name="attributeName">String containing the attributed name. Set to null if non-attributed.</param>
        /// <param name="attributeValue">String containing the attributed value. Set to null if non-attributed.</param>
        /// <returns>ObjectMetadataItem instance.</returns>
        internal static ObjectMetadataItem CreateMetaDataItem(string name, string value, string attributeName, string attributeValue)
        {
            ObjectMetadataItem item = null;

            // A null attributeName selects a plain item; any other value, even empty, makes an
            // attributed item.
            if (attributeName == null)
            {
                // Non-localised item.
                item = new ObjectMetadataItem();
                item.Name = name;
                item.Value = value;
            }
            else
            {
                // Localised item.
                item = new AttributedObjectMetadataItem();
                // AttributeValue must be set before Value, because the attributed Value setter
                // keys its dictionary by AttributeValue and throws while it is null.
                AttributedObjectMetadataItem localisedItem = item as AttributedObjectMetadataItem;
                localisedItem.AttributeName = attributeName;
                localisedItem.AttributeValue = attributeValue;
                localisedItem.Name = name;
                localisedItem.Value = value;
            }

            return item;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="uri">URI to the metadata file.</param>
        /// <param name="rep">DomRepository instance containing the metadata file.</param>
        /// <param name="objectDef">IObjectDef to use as the parent object for the metadata.</param>
        internal ObjectMetadata(Uri uri, DomRepository rep, ObjectDef objectDef)
        {
            m_metadata = new List<ObjectMetadataItem>();

            try
            {
                // Only a missing file or folder falls back to the in-memory repository and then to
                // a new empty collection; any other SystemException is rethrown.
                m_collection = ObjectDef.ReadCollection(rep, uri);
            }
            catch (SystemException ex)
            {
                // DomRepository.Read throws FileNotFoundException when file not present,
                // but DomRepository.ReadCollection throw DirectoryNotFoundException!!!!
                // need to catch both here as a quick and dirty fix.
                if (ex.GetType() == typeof(System.IO.FileNotFoundException) ||
                    ex.GetType() == typeof(System.IO.DirectoryNotFoundException))
                {
                    try
                    {
                        // The indexer may hold a collection added earlier in this session but not
                        // yet written to disk.
                        m_collection = rep[uri];
                    }
                    catch
                    {
                        // Try..catch here as a rep['something'] that doesn't exist seems to throw an exception.
                    }

                    if (m_collection == null)
                    {
                        // Metadata doesn't exist in the repository - so we will create it.
                        XmlQualifiedName schema = new XmlQualifiedName("metadataset", "http://home.scedev.net/schema/object");
                        m_collection = new DomCollection(uri, schema);

                        // The new collection is added to the repository so a later Write can
                        // persist it.
                        rep.Add(m_collection);
                    }
                }
                else
                {
                    throw;
                }
            }

            // Load runs after the collection is set in every path, and returns at once if it is
            // still null.
            Load(objectDef);
        }

        private void Load(ObjectDef objectDef)
        {
            if (m_collection == null)
            {
                return;
            }

            DomMetadataSet m = m_collection.RootDomObject.CreateInterface<DomMetadataSet>();
            System.Collections.Generic.IList<DomObject> elements = m_collection.RootDomObject.GetChildren("metadata");

            // Create a metadata object for each metadata element.
            foreach (DomObject childObj in elements)
            {
                // Extract the strings from the dom object.
                string name = childObj.GetAttribute("type").ToString();
                string lang = childObj.GetAttribute("lang").ToString();
                string territory = childObj.GetAttribute("territory").ToString();
                string value = childObj.Value.ToString();

                // lang is checked before territory, so an element carrying both is stored under
                // lang only.
                if (lang != "")
                {
                    // For now we only support a single attribute
                    SetData(name, value, "lang", lang);
                }
                else if (territory != "")
                {
                    // For now we only support a single attribute
                    SetData(name, value, "territory", territory);
                }
                else
                {
                    SetData(name, value);
                }
            }

            // Ensure that all metadata parameters are present in the DOM
            // - Create new module doms where required.
            foreach (DomMetaElement uielem in DomCatalogueEntry.Type.Children)
            {
                if (uielem.Type.GetAttribute("lang") != null)
                {
                    foreach (string lang in ObjectManager.SupportedLanguages)
                    {
                        // GetData matches on name and attribute value only, so a language code
                        // equal to a territory name would count as present.
                        if (uielem.MinOccurs != 0 && GetData(uielem.Name, "lang", lang) == null)
                        {
                            DomObject obj = m_collection.RootDomObject.CreateChild("metadata");
                            obj.Value = "";
                            obj.SetAttribute("type", uielem.Name);
                            obj.SetAttribute("lang", lang);

                            // Each added element goes both into the DOM, so it is saved, and into
                            // the item list through SetData, so lookups find it.
                            m_collection.RootDomObject.AddChild("metadata", obj);
                            
                            SetData(uielem.Name, "", "lang", lang);

                            // Filling in missing entries marks the object dirty, so loading an
                            // incomplete file leaves changes to save.
                            objectDef.SetDirty(false, false, false, true);
                        }
                    }
                }
                else if (uielem.Type.GetAttribute("territory") != null)
                {
                    foreach (string territory in ObjectMetadata.Territories)
                    {
                        if (uielem.MinOccurs != 0 && GetData(uielem.Name, "territory", territory) == null)
                        {
                            DomObject obj = m_collection.RootDomObject.CreateChild("metadata");
                            obj.Value = "";
                            obj.SetAttribute("type", uielem.Name);
                            obj.SetAttribute("territory", territory);

                            m_collection.RootDomObject.AddChild("metadata", obj);

                            SetData(uielem.Name, "", "territory", territory);

                            objectDef.SetDirty(false, false, false, true);
                        }
                    }
                }
                else if (uielem.MinOccurs != 0 && GetData(uielem.Name) == null)
                {
                    DomObject obj = m_collection.RootDomObject.CreateChild("metadata");
                    obj.Value = "";
                    obj.SetAttribute("type", uielem.Name);

                    m_collection.RootDomObject.AddChild("metadata", obj);

                    SetData(uielem.Name, "");

                    objectDef.SetDirty(false, false, false, true);
                }
            }

            // Ensure that each component has all of the metadata parameters
            // that it needs - create new module doms where required
            foreach (ObjectComponent comp in objectDef.Components.Values)
            {
                // Metadata named by component annotations is always added as a plain, unattributed
                // entry.
                foreach (string md in comp.Annotations.Metadata)
                {
                    // GetData(name) returns the first item with that name, attributed or not, so
                    // an attributed entry of the same name counts as present.
                    if (GetData(md) == null)
                    {
                        DomObject obj = m_collection.RootDomObject.CreateChild("metadata");
                        obj.Value = "";
                        obj.SetAttribute("type", md);

                        m_collection.RootDomObject.AddChild("metadata", obj);

                        SetData(md, "");

                        objectDef.SetDirty(false, false, false, true);
                    }
                }
            }
        }

        /// <summary>
        /// Property to access all of the metadata objects.
        /// </summary>
        public List<ObjectMetadataItem> All
        {
            // The live list is returned; adding to it raises no Changed event and does not touch
            // the DOM.
            get { return m_metadata; }
        }

        /// <summary>
        /// Get the DomCollection containing the metadata.
        /// </summary>
        public DomCollection Collection
        {
            get { return m_collection; }
            set { m_collection = value; }
        }

        /// <summary>
        /// Get the value in a particular metadata element.
        /// </summary>
        /// <param name="name">String containing the metadata type name.</param>
        /// <returns>String containing the metadata.</returns>
        public string GetData(string name)
        {
            // Returns the first item with the name; for an attributed item that is the value for
            // that item's own attribute value.
            foreach (ObjectMetadataItem item in m_metadata)
            {
                if (item.Name == name)
                {
                    return item.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Get the value in a particular metadata element.
        /// </summary>
        /// <param name="name">String containing the metadata type name.</param>
        /// <returns>String containing the metadata.</returns>
        public string GetData(string name, string attributeName, string attributeValue)
        {
            foreach (ObjectMetadataItem item in m_metadata)
            {
                // Extract the strings from the dom object.
                AttributedObjectMetadataItem localisedItem = item as AttributedObjectMetadataItem;

                // attributeName is ignored here; only the name and attribute value are compared.
                if (item.Name == name && localisedItem != null && localisedItem.AttributeValue == attributeValue)
                {
                    return item.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Retrieve the specified metadata item.
        /// </summary>
        /// <param name="name">String containing name of metadata type.</param>
        /// <returns></returns>
        public ObjectMetadataItem GetItem(string name)
        {
            foreach (ObjectMetadataItem item in m_metadata)
            {
                if (item.Name == name)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Retrieve the specified metadata item.
        /// </summary>
        /// <param name="name">String containing name of metadata type.</param>
        /// <returns></returns>
        public ObjectMetadataItem GetItem(string name, string attributeName, string attributeValue)
        {
            foreach (ObjectMetadataItem item in m_metadata)
            {
                // Extract the strings from the dom object.
                AttributedObjectMetadataItem localisedItem = item as AttributedObjectMetadataItem;

                // Unlike GetData, this overload also requires the attribute name to match.
                if (item.Name == name && localisedItem != null && localisedItem.AttributeName == attributeName && localisedItem.AttributeValue == attributeValue)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Sets the value of the metadata element.
        /// </summary>
        /// <param name="name">String containing the metadata type name.</param>
        /// <param name="value">String containing the metadata value.</param>
        public void SetData(string name, string value)
        {
            // Search for the metadata item.
            foreach (ObjectMetadataItem item in m_metadata)
            {
                if (item.Name == name)
                {
                    // Set the value.
                    item.Value = value;

                    OnChanged(name, value);

                    return;
                }
            }

            // Create the metadata item.
            ObjectMetadataItem newItem = CreateMetaDataItem(name, value, null, null);
            m_metadata.Add(newItem);

            OnChanged(name, value);
        }

        public void SetData(string name, string value, string attributeName, string attributeValue)
        {
            // Search for the metadata item.
            foreach (ObjectMetadataItem item in m_metadata)
            {
                // Extract the strings from the dom object.
                AttributedObjectMetadataItem localisedItem = item as AttributedObjectMetadataItem;

                // Throws if the first item found with this name is a plain item, even if an
                // attributed one of the same name comes later.
                if (item.Name == name)
                {
                    if (localisedItem == null)
                    {
                        throw new InvalidOperationException("Not localised metadata");
                    }

                    // The match is on the attribute value only; the attribute name is then
                    // overwritten with the one given.
                    if (localisedItem.AttributeValue == attributeValue)
                    {
                        localisedItem.AttributeName = attributeName;
                        localisedItem.AttributeValue = attributeValue;
                        localisedItem.Value = value;

                        OnChanged(name, value, attributeName, attributeValue);

                        return;
                    }
                }
            }

            // Create the metadata item.
            ObjectMetadataItem newItem = CreateMetaDataItem(name, value, attributeName, attributeValue);
            m_metadata.Add(newItem);

            OnChanged(name, value, attributeName, attributeValue);
        }

        /// <summary>
        /// Writes the metadata to the specified repository.
        /// </summary>
        /// <param name="rep">Repository to write the metadata to.</param>
        public void Write(DomRepository rep)
        {
            rep.WriteCollection(m_collection);
        }

        /// <summary>
        /// Event that is raised when a metadata object is changed.
        /// </summary>
        public event MetadataChangedHandler Changed;

        private void OnChanged(string name, string value)
        {
            if (Changed != null)
            {
                Changed(this, new MetadataChangedEventArgs(name, value));
            }
        }

        /// <summary>
        /// This overload is not called within this class.
        /// </summary>
        private void OnChanged(string name, string value, string lang)
        {
            if (Changed != null)
            {
                Changed(this, new MetadataChangedEventArgs(name, value, lang));
            }
        }

        private void OnChanged(string name, string value, string attributeName, string attributeValue)
        {
            if (Changed != null)
            {
                Changed(this, new MetadataChangedEventArgs(name, value, attributeName, attributeValue));
            }
        }

        internal void Bind(IObjectDef o)
        {
            this.Changed += new MetadataChangedHandler(o.MetadataChanged);
            m_owner = o;
        }

        /// <summary>
        /// Delegate to handle notifications that a metadata object has changed.
        /// </summary>
        public delegate void MetadataChangedHandler(object sender, MetadataChangedEventArgs e);
    }

    public class ObjectMetadataItem
    {
        private string m_name;
        private string m_value;

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public virtual string Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public virtual String[] Values
        {
            // Splits on spaces and drops empty parts, so "a  b" gives two values; throws if no
            // value has been set.
            get { return m_value.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries); }
            // The setter appends the array's elements after a space, joined by spaces.
            set { m_value += " " + String.Join(" ", value); }
        }

        public override string ToString()
        {
            return Value;
        }
    }

    /// <summary>
    /// Holds a value per attribute value, but Value reads and writes only the entry for the current
    /// AttributeValue.
    /// </summary>
    public class AttributedObjectMetadataItem : ObjectMetadataItem
    {
        private Dictionary<string, string> m_attributedValues;
        private string m_attributeValue;
        private string m_attributeName;

        public AttributedObjectMetadataItem()
        {
            m_attributedValues = new Dictionary<string, string>();
        }

        public string AttributeValue
        {
            get
            {
                if (m_attributeValue == null)
                {
                    throw new InvalidOperationException("Attribute Value not set yet.");
                }

                return m_attributeValue;
            }
            set { m_attributeValue = value; }
        }

        public string AttributeName
        {
            get { return m_attributeName; }
            set { m_attributeName = value; }
        }

        public override string Value
        {
            // Throws KeyNotFoundException if no value has been stored yet for the current
            // AttributeValue.
            get { return m_attributedValues[AttributeValue]; }
            set { m_attributedValues[AttributeValue] = value; }
        }

        public override String[] Values
        {
            get { return m_attributedValues[AttributeValue].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries); }
            // The setter appends the array's elements, joined by spaces, to the stored string,
            // starting from an empty one if no value is stored yet.
            set
            {
                string current;
                m_attributedValues.TryGetValue(AttributeValue, out current);
                m_attributedValues[AttributeValue] = current + " " + String.Join(" ", value);
            }
        }
    }
}
