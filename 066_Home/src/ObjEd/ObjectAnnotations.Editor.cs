using System;
using System.Xml;
using Pridaren.Dom;
using Pridaren.Dom.Internal;

namespace Home.Object
{
    /// <summary>
    /// The annotations the object editor's property grid reads: objecteditor.readonly (element),
    /// objecteditor.list (element, delimiter: a string edited as a list), objecteditor.object
    /// (element, components: an object uuid, picked among objects with those components) and the
    /// description of an objecteditor.property annotation.
    /// </summary>
    public partial class ObjectAnnotations
    {
        private DomComplexType m_type;

        // the attribute of the first annotation of that name for the element; null if none
        private string Find(string annotation, string element, string attribute)
        {
            foreach (XmlNode node in ((DomAnnotated)m_type).Annotation)
            {
                if (node.Name == annotation && node.Attributes["element"] != null && node.Attributes["element"].Value == element)
                {
                    return node.Attributes[attribute] != null ? node.Attributes[attribute].Value : "";
                }
            }
            return null;
        }

        public bool IsReadOnly(string name)
        {
            return Find("objecteditor.readonly", name, "element") != null;
        }

        public bool IsListType(string name)
        {
            return Find("objecteditor.list", name, "element") != null;
        }

        public string GetDelimiter(string name)
        {
            string delimiter = Find("objecteditor.list", name, "delimiter");
            return string.IsNullOrEmpty(delimiter) ? "," : delimiter;
        }

        public bool IsObject(string name)
        {
            return Find("objecteditor.object", name, "element") != null;
        }

        public string GetObjectComponents(string name)
        {
            return Find("objecteditor.object", name, "components") ?? "";
        }

        /// <summary>The type of the member element, or null.</summary>
        public DomComplexType GetComplexType(string name)
        {
            DomMetaElement e = m_type.GetChild(name);
            return e == null ? null : e.Type;
        }

        /// <summary>The description of the member (of the type that holds it); null if none.</summary>
        public string GetDescription(string parent, string key)
        {
            string element = key.Split(new string[] { " : " }, StringSplitOptions.RemoveEmptyEntries)[0];
            return Find("objecteditor.property", element, "description");
        }
    }
}
