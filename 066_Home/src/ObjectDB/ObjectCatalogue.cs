/*
 * Keeps a duplicate-free list of object UUIDs read from an XML catalogue file. Instances come only
 * from CreateFromLocalType, which loads the file under the resource root and remembers its path.
 * Entries are then added or deleted in memory, and Save passes that path and the whole list to the
 * Home.Object catalogue manager, then calls Update and Write on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;

namespace Home.ObjectDB
{
    public class ObjectCatalogue
    {
        List<Home.Object.Uuid> m_ObjUIDList;
        string m_CataloguePath;

        private ObjectCatalogue()
        {
            m_ObjUIDList = new List<Home.Object.Uuid>();
        }

        public Home.Object.Uuid[] Entries
        {
            // Returns a copy, so changing the array leaves the catalogue untouched.
            get { return m_ObjUIDList.ToArray(); }
        }

        public string Path
        {
            get { return m_CataloguePath; }
        }

        public void AddEntry(string uuidString)
        {
            Home.Object.Uuid uuid = new Home.Object.Uuid(uuidString);
            AddEntry(uuid);
        }

        public void AddEntry(Home.Object.Uuid uuid)
        {
            // Duplicates are dropped as the Uuid type's equality judges them.
            if (!m_ObjUIDList.Contains(uuid))
            {
                m_ObjUIDList.Add(uuid);
            }

        }

        public void DeleteEntry(string uuidString)
        {
            Home.Object.Uuid uuid = new Home.Object.Uuid(uuidString);
            if (m_ObjUIDList.Contains(uuid))
            {
                m_ObjUIDList.Remove(uuid);
            }
        }

        public void DeleteEntry(Home.Object.Uuid uuid)
        {

            if (m_ObjUIDList.Contains(uuid))
            {
                m_ObjUIDList.Remove(uuid);
            }
        }

        public void Clear()
        {
            m_ObjUIDList.Clear();
        }

        public static ObjectCatalogue CreateFromLocalType(string resourceRoot)
        {
            ObjectCatalogue catalogue = new ObjectCatalogue();
            // A root R gives R\Build\OfflineContent\Objects\ObjectCatalogue.xml; the path is
            // stored only after loading succeeds, so a load failure throws before any catalogue is
            // returned.
            string cataloguePath = String.Format(@"{0}\Build\OfflineContent\Objects\ObjectCatalogue.xml", resourceRoot);
      
            
            catalogue.LoadCatalogue(cataloguePath);
            catalogue.m_CataloguePath = cataloguePath;

            return catalogue;
        }


        private void LoadCatalogue(string sourceFile)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(sourceFile);

            // Selects every element at any depth, so an element named object counts wherever it
            // sits; one without a uuid attribute throws a NullReferenceException.
            XmlNodeList nodes = doc.SelectNodes("//*");

            foreach (XmlNode node in nodes)
            {
                if (node.Name == "object")
                {
                    string uid = node.Attributes["uuid"].Value;
                    AddEntry(uid);
                }
            }
        }

        public void Save()
        {
            Home.Object.ObjectCatalogue.Manager objCatalogue = new Home.Object.ObjectCatalogue.Manager(m_CataloguePath);
            
            objCatalogue.Update(Entries);
            
            objCatalogue.Write();
        }
    }


}
