/*
 * Loads a manifest XML file, finds its components by model file and saves the document back to
 * that same file. Load must run first, and whitespace is preserved so Save keeps the layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;                     // for File

namespace CharacterComponent
{
    public class ComponentManifest
    {
        private String filename;
        private XmlDocument componentsDoc;

        public void Load(String file)
        {
            this.filename = file;
            this.componentsDoc = new XmlDocument();
            this.componentsDoc.PreserveWhitespace = true;
            this.componentsDoc.Load(this.filename);
        }

        public void Save()
        {
            this.componentsDoc.Save(this.filename);
        }

        public Component[] GetComponentsByModel(String modelPath)
        {
            List<Component> comps = new List<Component>();
            const String nodeQuery = 
                "/COMPONENT_MANIFEST/CUSTOM/COMPONENT_GROUP/COMPONENT | /COMPONENT_MANIFEST/CUSTOM/COMPONENT";
            XmlNodeList nodes = this.componentsDoc.SelectNodes(nodeQuery);
            foreach(XmlNode node in nodes)
            {
                Component c = new Component(node);
                // Only case is ignored here, so modelPath must already be in the normalized
                // build-relative form that Model returns. Constructing a Component may add a uid
                // to the document, which the second construction for a match then finds and keeps.
                if (c.Model.ToLower() == modelPath.ToLower())
                    comps.Add(new Component(node));
            }
            return comps.ToArray();
        }
    }
}
