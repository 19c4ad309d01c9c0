/*
 * Exposes the enabled LOD levels of a component as booleans stored as digits in the inner text of
 * MODEL/LOD, e.g. 13 means levels 1 and 3. The constructor creates the LOD element when it is
 * missing.
 */
using System;
using System.Linq;
using System.Xml;

namespace CharacterComponent
{
    public class LodIndex
    {
        XmlNode lodNode;

        public LodIndex(Component c)
        {
            this.lodNode = c.SelectSingleNode("MODEL/LOD");
            
            if (this.lodNode == null)
            {
                XmlNode mdlNode = c.SelectSingleNode("MODEL");                    
                this.lodNode = mdlNode.OwnerDocument.CreateElement("LOD");
                mdlNode.AppendChild(this.lodNode);
            }
        }

        public bool this[int lod]
        {
            get
            {
                return this.lodNode.InnerText.Contains(lod.ToString());
            }
            set
            {
                if (value == true)
                {
                    // Add lod if it didn't exist already
                    if (!this.lodNode.InnerText.Contains(lod.ToString()))
                        this.lodNode.InnerText = this.lodNode.InnerText.Insert(Math.Max(0, Math.Min(lod - 1, this.lodNode.InnerText.Length)), lod.ToString());
                }
                else
                {
                    // Remove lod if it existed
                    if (this.lodNode.InnerText.Contains(lod.ToString()))
                        this.lodNode.InnerText = this.lodNode.InnerText.Replace(lod.ToString(), "");
                }
            }
        }

        /// <summary>
        /// These are fixed-level wrappers over the indexer for levels 1 to 3.
        /// </summary>
        public bool LodEnabled1
        {
            get
            {
                return this[1];
            }
            set
            {
                this[1] = value;
            }
        }

         public bool LodEnabled2
        {
            get
            {
                return this[2];
            }
            set
            {
                this[2] = value;
            }
        }

         public bool LodEnabled3          
         {
             get
             {
                 return this[3];
             }
             set
             {
                 this[3] = value;
             }
         }
    }
}
