/*
 * Fills a template compression preset XML with the values from a CompressionValues object and
 * saves the result under a new path. The template is loaded first and any failure to load ends the
 * run with false. For each joint group name, the matching toleranceSet element is found by XPath
 * and the attributes of its first child are overwritten in place. The method returns true only
 * once the edited document has been saved.
 */
using System;
using System.Xml;
using JointGroup = Home.Dcc.Animation.CompressionPresetNormalizing.JointGroup;

namespace AnimCompressionPreset
{
    class CreatePresetXml
    {
        static XmlDocument LoadTemplatePresetXml(string file)
        {
            try
            {
                XmlDocument templatePresetXml = new XmlDocument();
                templatePresetXml.Load(file);
                return templatePresetXml;
            }
            catch(Exception)
            {
                // Every load exception, including a missing file or malformed XML, is reported and
                // turned into null for the caller to check.
                Console.WriteLine("Can not open animation compression presetting file!");
                return null;
            }
        }

        static XmlNode ResetXmlNodeCompressionValues(XmlNode node, double absolute, bool bitpack)
        {
            // Only the first child is edited, so the template must place the element carrying
            // these two attributes first; bool.ToString writes "True" or "False".
            node.FirstChild.Attributes["absolute"].Value = absolute.ToString();
            node.FirstChild.Attributes["bitpack"].Value = bitpack.ToString();
            return node;
        }

        public static bool CreatePreset(string template, string saveFile, CompressionValues compressionValues)
        {
            XmlDocument templatePresetXml = LoadTemplatePresetXml(template);
            
            if (templatePresetXml == null)
                return false;

            // XPath needs an explicit prefix for the preset's namespace, so "cp" is bound here and
            // used in every step of the query.
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(new NameTable());
            nsmgr.AddNamespace("cp", "http://www.zallenix.development.solrolia.net/schemas/2006_10_05/compressionPreset");

            foreach (string name in Enum.GetNames(typeof(JointGroup)))
            {
                // normalize-space lets a template name such as " spineCompression " still match
                // the group "spine".
                XmlNode currentNode = templatePresetXml.SelectSingleNode("/cp:compressionPreset/cp:toleranceSet[normalize-space(@name)='" + name + "Compression']",
                   nsmgr);
                // The node is edited in place, so the document already holds the new values.
                currentNode = ResetXmlNodeCompressionValues(
                    currentNode, 
                    compressionValues.GetCompressionValueAbsolute(name), 
                    compressionValues.GetCompressionValueBitpack(name) );
            }

            bool rv;

            try
            {
                templatePresetXml.Save(saveFile);
                rv = true;
            }
            catch(Exception)
            {
                rv = false;
            }

            return rv;
        }
    }


}
