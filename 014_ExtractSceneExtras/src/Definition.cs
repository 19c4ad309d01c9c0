/*
 * Reads a definitions XML file into a list of Definition objects, one for each <type> element that
 * has a <node> child. Each Definition holds the type name, the node path, and two name-to-path
 * maps built from the node's <value> children: one for attributes and one for elements. The
 * Definitions constructor does all the building. For each value it calls AddNodePath, then
 * AddAttributePath or AddElementPath in document order. That order matters because an attribute
 * path can refer to attributes added before it through $name placeholders.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExtractSceneExtras
{
    public class Definition
    {
        public Definition(string type)
        {
            m_type = type;

            m_attributes = new Dictionary<string, string>();
            m_elements = new Dictionary<string, string>();
        }

        public void AddNodePath(string path)
        {
            m_nodePath = path;
        }

        /// <summary>
        /// Before storing, each $key in path is replaced by the path already stored under key, so a
        /// path can only refer to attributes added earlier. Example: after AddAttributePath("a/b",
        /// "x"), the path "$x/c" is stored as "a/b/c". A name that is already present makes
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        public void AddAttributePath( string path, string name )
        {
            foreach (KeyValuePair<string, string> val in m_attributes)
            {
                if (path.Contains("$" + val.Key))
                {
                    path = path.Replace("$" + val.Key, val.Value);
                }
            }

            m_attributes.Add(name, path);
        }

        /// <summary>
        /// Element paths are stored exactly as given, with no $ expansion. A duplicate name throws
        /// ArgumentException from Dictionary.Add.
        /// </summary>
        public void AddElementPath(string path, string name)
        {
            m_elements.Add(name, path);
        }

        public string Type { get { return m_type; } }
        public string NodePath { get { return m_nodePath; } }
        public Dictionary<string, string> Attributes { get { return m_attributes; } }
        public Dictionary<string, string> Elements { get { return m_elements; } }

        string m_type;
        string m_nodePath;
        Dictionary<string, string> m_attributes;
        Dictionary<string, string> m_elements;
    }

    public class Definitions
    {
        public Definitions(string filename)
        {
            System.Xml.XmlDocument xmlDefinitions = new System.Xml.XmlDocument();
            System.Xml.XmlTextReader xmlReader = new System.Xml.XmlTextReader(filename);
            // With a null resolver, no DTDs or external entities are fetched while the definitions
            // load.
            xmlReader.XmlResolver = null;

            try
            {
                xmlDefinitions.Load(xmlReader);
            }
            catch (System.IO.FileNotFoundException e)
            {
                // Only FileNotFoundException is caught. In that case the constructor returns
                // before m_definitions is created, so Collection is null.
                System.Windows.Forms.MessageBox.Show("File not found: " + e.FileName);
                return;
            }

            System.Xml.XmlElement root = xmlDefinitions.DocumentElement;
            // "//type" matches type elements at any depth, not just children of the root.
            System.Xml.XmlNodeList defNodes = root.SelectNodes("//type");

            m_definitions = new List<Definition>();

            foreach (System.Xml.XmlNode type in defNodes)
            {
                // The name and path attributes are required, because a missing one is null and
                // reading .Value on it throws.
                Definition typeObj = new Definition( type.Attributes["name"].Value );

                System.Xml.XmlNode objectNode = type.SelectSingleNode("node");
                if (objectNode != null)
                {
                    typeObj.AddNodePath(objectNode.Attributes["path"].Value);

                    System.Xml.XmlNodeList valueNodes = objectNode.SelectNodes("value");
                    foreach (System.Xml.XmlNode valueNode in valueNodes)
                    {
                        // A value that has an "attribute" attribute wins over "element". A value
                        // with neither is skipped silently.
                        if (valueNode.Attributes["attribute"] != null)
                        {
                            typeObj.AddAttributePath(valueNode.Attributes["path"].Value, valueNode.Attributes["attribute"].Value);
                        }
                        else if (valueNode.Attributes["element"] != null)
                        {
                            typeObj.AddElementPath(valueNode.Attributes["path"].Value, valueNode.Attributes["element"].Value);
                        }
                    }
                    // Only types with a node child reach the list.
                    m_definitions.Add(typeObj);
                }
            }   
        }

        public List<Definition> Collection { get { return m_definitions; } }

        private List<Definition> m_definitions;
    }
}
