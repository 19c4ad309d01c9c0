/*
 * Wraps one COMPONENT element of a manifest document and reads or writes its name, model file and
 * LOD flags directly in the XML. The constructor wraps the MATERIAL elements beneath it and
 * forwards their change events, so ComponentChange fires for most edits to the component or its
 * materials. It also gives the element a uid if it lacks one. The model location is split across
 * two places: the directory goes in the element's path attribute and the file name in MODEL/@file.
 * Both are held in the normalized build-relative form from BuildPath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;                     // for File

namespace CharacterComponent
{
    public class Component
    {
        private XmlElement componentNode;
        List<Material> mtls = new List<Material>();

        public Component(XmlNode node)
        {
            // The cast throws if the node is not an element; the XPath selects MATERIAL
            // grandchildren under any child element.
            componentNode = (XmlElement)node;
            
            // Add materials
            var materialNodes = componentNode.SelectNodes("*/MATERIAL");
            foreach (XmlNode materialNode in materialNodes)
            {
                Material material = new Material(materialNode);
                material.MaterialChange += new EventHandler(MaterialChanged); 
                mtls.Add(material);
            }

            // Create a UID if one doesn't already exist
            this.CreateUid();
        }

        /// <summary>
        /// Gives the element a uid one greater than the highest among all COMPONENT elements below
        /// its CUSTOM ancestor, written as lowercase hex padded to four digits; e.g. existing uids
        /// 00ff and 0a1 give 0x100, stored as 0100. Each existing uid is parsed as hex, so a
        /// non-hex value throws.
        /// </summary>
        private void CreateUid()
        {
            if (this.componentNode.HasAttribute("uid")) return;

            uint maxUid = 0;
            var uidNodes = componentNode.SelectNodes("ancestor::CUSTOM//COMPONENT/@uid");
            foreach(XmlAttribute attrib in uidNodes)
            {
                maxUid = Math.Max(maxUid, System.UInt32.Parse(attrib.Value, System.Globalization.NumberStyles.HexNumber));
            }

            XmlAttribute uidAttrib = this.componentNode.OwnerDocument.CreateAttribute("uid");   
            uidAttrib.Value = String.Format("{0:x}", maxUid + 1).PadLeft(4, '0');
            this.componentNode.Attributes.Append(uidAttrib);
        }

        void MaterialChanged(object sender, EventArgs e)
        {
            OnComponentChange();
        }

        public XmlNode SelectSingleNode(String xpath)
        {
            return this.componentNode.SelectSingleNode(xpath);
        }

        public XmlNodeList SelectNodes(String xpath)
        {
            return this.componentNode.SelectNodes(xpath);
        }

        public string Name
        {
            get
            {
                XmlNode nameNode = componentNode.SelectSingleNode("@name");
                if (nameNode != null)
                    return nameNode.Value;
                else
                    return "";
            }
            set
            {
                XmlAttribute nameNode = (XmlAttribute)componentNode.SelectSingleNode("@name");
                if (nameNode == null)
                {
                    // Not found, create it
                    nameNode = componentNode.OwnerDocument.CreateAttribute("name");
                    componentNode.Attributes.Append(nameNode);
                }

                nameNode.Value = value;
                OnComponentChange();
            }
        }

        /// <summary>
        /// Directory of the model, read from the path attribute in normalized form; empty when the
        /// attribute is missing or empty. The setter stores the value as given and raises
        /// ComponentChange.
        /// </summary>
        private string Path
        {
            get
            {
                XmlNode pathNode = componentNode.SelectSingleNode("@path");
                if (pathNode != null && !String.IsNullOrEmpty(pathNode.Value))
                    return BuildPath.NormalizePath(pathNode.Value);
                else
                    return "";
            }
            set
            {
                XmlNode pathNode = componentNode.SelectSingleNode("@path");
                if (pathNode == null)
                {
                    // Not found, create it
                    pathNode = componentNode.OwnerDocument.CreateAttribute("path");
                    componentNode.Attributes.Append((XmlAttribute)pathNode);
                }

                pathNode.Value = value;
                OnComponentChange();
            }
        }

        public string Model
        {
            get
            {
                XmlNode modelNode = componentNode.SelectSingleNode("./MODEL/@file");
                if (modelNode != null)
                {
                    string modelFile = modelNode.Value;
                    return BuildPath.NormalizePath(Path, modelFile);
                }
                else
                    return "";
            }
            set
            {
                XmlNode modelNode = componentNode.SelectSingleNode("./MODEL/@file");
                if (modelNode == null)
                {
                    // Not found, create it
                    XmlElement modelEl = (XmlElement)componentNode.SelectSingleNode("./MODEL");
                    if (modelEl == null)
                    {
                        modelEl = componentNode.OwnerDocument.CreateElement("MODEL");
                        componentNode.AppendChild(modelEl);
                    }
                    modelNode = componentNode.OwnerDocument.CreateAttribute("file");
                    modelEl.Attributes.Append((XmlAttribute)modelNode);
                }
                // Save paths
                string modelPath = BuildPath.NormalizePath(value);
                string pathName = System.IO.Path.GetDirectoryName(modelPath);
                string fileName = System.IO.Path.GetFileName(modelPath);

                if (this.Path != pathName)
                    this.Path = pathName;

                modelNode.Value = fileName;
                OnComponentChange();
            }
        }

        // Event firing
        public event EventHandler ComponentChange;
        private void OnComponentChange()
        {
            // Don't fire the event if no one is 
            // listening for it.
            if (ComponentChange != null)
                ComponentChange(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each read builds a new LodIndex, which appends an empty LOD element under MODEL if none
        /// exists, so reading alone can change the document; a component without a MODEL child
        /// makes it throw.
        /// </summary>
        public LodIndex LodEnabled
        {
            get
            {
                return new LodIndex(this);
            }
        }

        public Material[] Materials
        {
            get
            {
                // Returns a copy, so adding to or removing from the array leaves the wrapped list
                // unchanged.
                return this.mtls.ToArray();
            }
        }

        public void Delete()
        {
            this.componentNode.ParentNode.RemoveChild(this.componentNode);
        }
    }
}
