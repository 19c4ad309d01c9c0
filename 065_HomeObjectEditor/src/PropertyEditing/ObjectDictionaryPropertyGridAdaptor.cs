/*
 * Lets a property grid show a dictionary of object properties. It creates one descriptor per
 * dictionary entry, and each descriptor looks up its category, read-only state, editor, converter
 * and description in the shared ObjectAnnotations. Keys can take the form "name : suffix", and
 * editor, converter and read-only lookups use only the part before " : ". Category and description
 * use the full key.
 */
using Home.Editors;
using Home.Object;
using Home.Object.PropertyEditing;
using Pridaren.Editors.PropertyEditing;
using System.Collections;
using System.ComponentModel;
using Home.Object.Dom;
using Home.Object.Dom.Types;

namespace Home.ObjectEditor.PropertyEditing
{
    internal class ObjectDictionaryPropertyGridAdaptor :
        DictionaryPropertyGridAdapter
    {
        public ObjectDictionaryPropertyGridAdaptor(IDictionary d, ObjectAnnotations annotations, string propertiesParent) :
            base(d)
        {
            m_annotations = annotations;
            m_propertiesParent = propertiesParent;
        }

        /// <summary>
        /// Every descriptor gets the same annotations and parent name. Properties appear in the
        /// order the dictionary enumerates its entries.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties()
        {
            ArrayList list = new ArrayList();
            foreach (DictionaryEntry entry in m_dictionary)
            {
                ObjectPropertyDescriptor pd = new ObjectPropertyDescriptor(m_dictionary, entry.Key, m_annotations, m_propertiesParent);
                list.Add(pd);
            }
            PropertyDescriptor[] properties = (PropertyDescriptor[])list.ToArray(typeof(PropertyDescriptor));
            return new PropertyDescriptorCollection(properties);
        }

        private ObjectAnnotations m_annotations;
        private string m_propertiesParent;
    }

    internal class ObjectPropertyDescriptor : DictionaryPropertyDescriptor
    {
        public ObjectPropertyDescriptor(IDictionary d, object key, ObjectAnnotations annotations, string propertyParent) :
            base(d, key)
        {
            m_annotations = annotations;
            m_propertyParent = propertyParent;
        }

        public override string Category
        {
            get
            {
                return m_annotations.GetCategory(Key.ToString());
            }
        }

        public override bool IsReadOnly
        {
            get
            {
                // Ignore attributes on attributes as the reserved annotation is stored in the property not the value, messy i know an artifact of object editor v1 probably
                string propContainer = Key.ToString().Split(new string[] { " : " }, System.StringSplitOptions.RemoveEmptyEntries)[0];

                return m_annotations.IsReadOnly(propContainer);
            }
        }

        public override object GetEditor(System.Type editorBaseType)
        {
            // A key such as "Colour : units" becomes "Colour", the property the annotations
            // describe.
            string propKey = Key.ToString().Split(new string[] { " : " }, System.StringSplitOptions.RemoveEmptyEntries)[0];

            if (m_annotations != null)
            {
                // Check Annotations for object type
                if (m_annotations.IsLocalised(propKey))
                {
                    System.Collections.Generic.List<Home.Object.ObjectLocalisedItem> localisedItems = ObjectEditorApplication.Editor.CurrentObject.LocalisedItems;
                    // Slot 0 is an empty choice, followed by each localised item's Reference from
                    // the current object. Two items "A" and "B" give ["", "A", "B"].
                    string[] localisedItemsArray = new string[localisedItems.Count + 1];
                    localisedItemsArray[0] = "";
                    int i = 1;
                    foreach (ObjectLocalisedItem li in localisedItems)
                    {
                        localisedItemsArray[i] = li.Reference;
                        i++;
                    }
                    return new Pridaren.Editors.PropertyEditing.EnumUITypeEditor(localisedItemsArray);
                }
                else if (m_annotations.IsEnumeration(propKey))
                {
                    return new Pridaren.Editors.PropertyEditing.EnumUITypeEditor(m_annotations.Enumerations[propKey]);
                }
                else if (m_annotations.IsListType(propKey))
                {
                    return new ListTypeEditor(m_annotations.GetDelimiter(propKey));
                }
                else if (m_annotations.IsFilename(propKey))
                {
                    return new BuildPathEditor(true, true);
                }
                else if (m_annotations.IsObject(propKey))
                {
                    ObjectBrowserUITypeEditor ebe = new ObjectBrowserUITypeEditor();
                    string componentList = m_annotations.GetObjectComponents(propKey);

                    // The component list is comma-separated and empty entries are dropped, so
                    // "Mesh,,Light" gives ["Mesh", "Light"].
                    string[] components = componentList.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
                    ebe.Initialize(components);
                    return ebe;
                }
                else if (m_annotations.IsResource(propKey))
                {
                    System.Collections.Generic.List<Home.Object.ObjectResource> resources = ObjectEditorApplication.Editor.CurrentObject.Resources;
                    // Built the same way as the localised list: a leading empty entry, then each
                    // resource Name of the current object.
                    string[] componentArray = new string[resources.Count + 1];
                    componentArray[0] = "";
                    int i = 1;
                    foreach (ObjectResource r in resources)
                    {
                        componentArray[i] = r.Name;
                        i++;
                    }
                    return new Pridaren.Editors.PropertyEditing.EnumUITypeEditor(componentArray);
                }
            }
            // Vector-typed properties get a three-element tuple editor. Other float arrays get the
            // general numeric tuple editor.
            if (m_annotations.GetComplexType(propKey) == ComponentDataTypeVector.Type)
            {
                return new VectorTupleEditor(3);
            }
            else if (PropertyType == typeof(float[]))
            {
                return new Pridaren.Controls.PropertyEditing.NumericTupleEditor();
            }

            return base.GetEditor(editorBaseType);
        }

        public override System.ComponentModel.TypeConverter Converter
        {
            get
            {

                string propKey = Key.ToString().Split(new string[] { " : " }, System.StringSplitOptions.RemoveEmptyEntries)[0];
                // Resource and localised properties use a read-only converter, while vectors use a
                // three-float converter, which matches the editors chosen in GetEditor.
                if (m_annotations.IsResource(propKey) || m_annotations.IsLocalised(propKey))
                {
                    return new Pridaren.Dom.Editors.Internal.ReadOnlyConverter();
                }
                else if (m_annotations.GetComplexType(propKey) == ComponentDataTypeVector.Type)
                {
                    return new VectorFloatConverter(3);
                }
                return base.Converter;
            }
        }

        public override string Description
        {
            get
            {
                // The description is looked up by the parent name and the full key, then
                // translated. An empty string is returned when no description is found.
                string description = m_annotations.GetDescription(m_propertyParent, Key.ToString());
                if (!string.IsNullOrEmpty(description)) return ApplicationLocalisation.Instance.GetPhrase(description);
                return "";
            }
        }

        ObjectAnnotations m_annotations;
        string m_propertyParent;
    }
}
