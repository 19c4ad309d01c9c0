/*
 * Wraps one MATERIAL element and reads or writes its name, type, shading group, base path and
 * three texture map files in the XML, raising MaterialChange for most edits so the owning
 * Component can forward it. Map files are stored as bare file names in MAPS/MAP elements keyed by
 * a type attribute, while their directory comes from BasePath. Getters join the two parts and
 * return the normalized build-relative path, and setters split an incoming path back into those
 * two parts.
 */
using System;
using System.Linq;
using System.Xml;
using System.IO;                     // for File

namespace CharacterComponent
{
    public class Material
    {
        public static String[] SkinTypes = new String[] {
            "Asian",
            "Caucasian",
            "Black",
            "Oriental"
        };

        private XmlNode materialNode;

        public Material(XmlNode node)
        {
            // The node is kept as given, and every property reads and writes through it, so edits
            // go straight into the owning document.
            materialNode = node;
        }

        // Event firing
        public event EventHandler MaterialChange;
        private void OnMaterialChange()
        {
            // Don't fire the event if no one is 
            // listening for it.
            if (MaterialChange != null)
                MaterialChange(this, EventArgs.Empty);
        }

        /// <summary>
        /// Kept in the name attribute of the MAPS child; empty when absent, and the setter creates
        /// MAPS and the attribute as needed.
        /// </summary>
        public string Name
        {
            get
            {
                XmlNode nameAttribNode = materialNode.SelectSingleNode("MAPS/@name");
                if(nameAttribNode != null)
                    return nameAttribNode.Value;
                else
                    return "";
            }
            set
            {
                XmlAttribute nameAttrib = (XmlAttribute)materialNode.SelectSingleNode("MAPS/@name");
                // Create path and attribute if they don't exist
                if (nameAttrib != null)
                {
                    nameAttrib.Value = value;
                }
                else
                {
                    XmlNode mapsNode = materialNode.SelectSingleNode("MAPS");
                    if(mapsNode == null)
                    {
                        mapsNode = materialNode.OwnerDocument.CreateElement("MAPS");
                        materialNode.AppendChild(mapsNode);
                    }
                    nameAttrib = (XmlAttribute)mapsNode.SelectSingleNode("@name");
                    if(nameAttrib == null)
                    {
                        nameAttrib = materialNode.OwnerDocument.CreateAttribute("name");
                        mapsNode.Attributes.Append(nameAttrib);
                    }
                    nameAttrib.Value = value;
                }
                OnMaterialChange();
            }
        }

        /// <summary>
        /// Falls back to default when the type attribute is absent.
        /// </summary>
        public string Type          
        {
            get
            {
                XmlNode typeNode = materialNode.SelectSingleNode("./@type");
                if(typeNode != null)
                    return typeNode.Value;
                else
                    return "default";
            }
            set
            {
                XmlNode typeNode = materialNode.SelectSingleNode("./@type");
                if(typeNode != null)
                {
                    typeNode.Value = value;
                }
                else
                {
                    XmlAttribute typeAttrib = materialNode.OwnerDocument.CreateAttribute("type");
                    typeAttrib.Value = value;
                    materialNode.Attributes.Append(typeAttrib);
                }
                OnMaterialChange();
            }
        }

        public String ShadingGroup
        {
            get
            {
                XmlNode typeNode = materialNode.SelectSingleNode("./@shadingGroup");
                if(typeNode != null)
                    return typeNode.Value;
                else
                    return "";
            }
            // Unlike the other setters, this one raises no MaterialChange.
            set
            {
                XmlNode typeNode = materialNode.SelectSingleNode("./@shadingGroup");
                if (typeNode != null)
                {
                    typeNode.Value = value;
                }
                else
                {
                    XmlAttribute typeAttrib = materialNode.OwnerDocument.CreateAttribute("shadingGroup");
                    typeAttrib.Value = value;
                    materialNode.Attributes.Append(typeAttrib);
                }
            }
        }
        
        /// <summary>
        /// Joins BasePath with the text of the MAP element of the given type and normalizes the
        /// result; empty when that MAP element is missing or has no text.
        /// </summary>
        private String GetMapFile(String mapType)
        {
            XmlNode mapFile = materialNode.SelectSingleNode("MAPS/MAP[@type='"+mapType+"']");
            if(mapFile != null && mapFile.InnerText != "")
            {
                string textureFile = mapFile.InnerText;
                return BuildPath.NormalizePath(this.BasePath, textureFile);
            }
            else
                return "";
        }

        /// <summary>
        /// Converts the path to build-relative form and splits it. The directory is written to this
        /// material's path attribute only when it differs from the effective BasePath, so a file
        /// inside the inherited folder adds no path attribute. E.g. with component path chars\hero,
        /// chars\hero\textures\skin.dds stores just skin.dds, while shared\skin.dds also sets path
        /// to shared.
        /// </summary>
        private void SetMapFile(String mapType, String path)
        {
            String abspath = BuildPath.NormalizePath(path);
            string pathName = System.IO.Path.GetDirectoryName(abspath);
            string fileName = System.IO.Path.GetFileName(abspath);

            if (this.BasePath != pathName)
                this.BasePath = pathName;

            XmlNode mapNode = materialNode.SelectSingleNode("MAPS/MAP[@type='"+mapType+"']");
            // Create path and attribute if they don't exist
            if (mapNode == null)
            {
                XmlNode mapsNode = materialNode.SelectSingleNode("MAPS");
                if (mapsNode == null)
                {
                    mapsNode = materialNode.OwnerDocument.CreateElement("MAPS");
                    materialNode.AppendChild(mapsNode);
                }
                mapNode = mapsNode.OwnerDocument.CreateElement("MAP");
                mapsNode.AppendChild(mapNode);
                
                XmlAttribute mapAttrib = mapNode.OwnerDocument.CreateAttribute("type");
                mapAttrib.Value = mapType;

                mapNode.Attributes.Append(mapAttrib);
            }
            mapNode.InnerText = fileName;
            OnMaterialChange();
        }

        /// <summary>
        /// The material's own path attribute wins. Otherwise the path of the element two levels up
        /// is used with textures appended; that element is the COMPONENT for materials found by
        /// Component, so chars\hero gives chars\hero\textures. Empty when neither exists.
        /// </summary>
        public String BasePath
        {
            get
            {
                XmlNode typeNode = materialNode.SelectSingleNode("@path");
                string defPath = "";

                if (typeNode == null)
                {
                    typeNode = materialNode.SelectSingleNode("../../@path");
                    defPath = "textures";
                }

                if (typeNode != null)
                    return BuildPath.NormalizePath(typeNode.Value, defPath);
                else
                    return "";
            }
            // The setter stores the value unnormalized and raises no MaterialChange.
            set
            {
                XmlAttribute typeAttrib = (XmlAttribute)materialNode.SelectSingleNode("@path");
                if (typeAttrib == null)
                {
                    typeAttrib = materialNode.OwnerDocument.CreateAttribute("path");
                    materialNode.Attributes.Append(typeAttrib);
                }
                typeAttrib.Value = value;
            }
        }

        /// <summary>
        /// The three map properties differ only in the type key passed to GetMapFile and
        /// SetMapFile.
        /// </summary>
        public String ColourMap
        {
            get
            {
                return this.GetMapFile("colourMap");
            }
            set
            {
                // SetMapFile already raises MaterialChange, so each assignment notifies listeners
                // twice.
                this.SetMapFile("colourMap", value);
                OnMaterialChange();
            }
        }

        public string NormalMap
        {
            get
            {
                return this.GetMapFile("normalMap");
            }
            set
            {
                this.SetMapFile("normalMap", value);                
                OnMaterialChange();
            }
        }

        public string SpecularMap
        {
            get
            {
                return this.GetMapFile("specularMap");
            }
            set
            {
                this.SetMapFile("specularMap", value);
                OnMaterialChange();
            }
        }
    }
}
