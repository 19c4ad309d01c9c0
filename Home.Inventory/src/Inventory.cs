/*
 * Reads and writes one inventory file. CreateFromLocalType builds the path from the resource root
 * and the type's name and loads any ITEM elements it finds. Save rewrites the whole file from
 * Items. Callers change the list returned by Items directly, and nothing reaches the disk until
 * Save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Home.Inventory
{
    /// <summary>
    /// A list of object uuids kept in Build/OfflineContent/Inventory/&lt;type&gt;.xml under a resource
    /// root: &lt;INVENTORY&gt;&lt;ITEM uuid="..."/&gt;...&lt;/INVENTORY&gt;. A missing file is an empty
    /// inventory; Save writes the file, making its folder.
    /// </summary>
    public class Inventory
    {
        private List<InventoryItem> m_items = new List<InventoryItem>();
        private string m_path;

        private Inventory(string path)
        {
            m_path = path;
        }

        public List<InventoryItem> Items
        {
            get { return m_items; }
        }

        public string Path
        {
            get { return m_path; }
        }

        public static Inventory CreateFromLocalType(string resourceRoot, LocalInventoryType type)
        {
            // The enum name becomes the file name. For example, Character under root R gives
            // R/Build/OfflineContent/Inventory/Character.xml.
            Inventory inventory = new Inventory(System.IO.Path.Combine(resourceRoot, "Build", "OfflineContent", "Inventory", type + ".xml"));
            if (File.Exists(inventory.m_path))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(inventory.m_path);
                // Only ITEM elements directly under a root INVENTORY element are read.
                foreach (XmlElement item in doc.SelectNodes("/INVENTORY/ITEM"))
                {
                    // An ITEM without a uuid attribute gives an item with an empty uuid.
                    // Duplicates are kept as they appear.
                    inventory.m_items.Add(new InventoryItem(item.GetAttribute("uuid")));
                }
            }
            return inventory;
        }

        public void Save()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("INVENTORY");
            doc.AppendChild(root);
            // Items are written in list order, duplicates included.
            foreach (InventoryItem item in m_items)
            {
                XmlElement element = doc.CreateElement("ITEM");
                element.SetAttribute("uuid", item.UUID);
                root.AppendChild(element);
            }
            // Any missing folders on the path are created; an existing folder is left as it is.
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(m_path));
            doc.Save(m_path);
        }
    }
}
