/*
 * Keeps an in-memory list of object UUIDs read from a catalogue XML file and writes the list back.
 * CreateFromLocalType builds the file path under a resource root, loads the uuid of every object
 * element and stores the path. Save later hands that path and the current entries to a Manager.
 * Adding skips UUIDs already present, and deleting ignores absent ones.
 */
namespace Home.ObjectDB
{
	using System;
	using System.Collections.Generic;
	using System.Xml;

	using Home.Object;
	using Home.Object.ObjectCatalogue;

	public class ObjectCatalogue
	{
		//--- Fields ---
		private List<Uuid>				m_ObjUIDList;
		private string					m_CataloguePath;

		//--- Constructor ---
		private ObjectCatalogue()
		{
			m_ObjUIDList = new List<Uuid>();
		}

		public Uuid[] Entries
		{
			get
			{
				// Returns a new array, so callers that change it do not alter the catalogue.
				return m_ObjUIDList.ToArray();
			}
		}

		public string Path
		{
			get
			{
				return m_CataloguePath;
			}
		}

		//--- Methodes ---
		public void AddEntry(string uuidString)
		{
			Uuid uuid = new Uuid(uuidString);
			AddEntry(uuid);
		}

		public void AddEntry(Uuid uuid)
		{
			if(!m_ObjUIDList.Contains(uuid))
			{
				m_ObjUIDList.Add(uuid);
			}
		}

		public void DeleteEntry(string uuidString)
		{
			Uuid uuid = new Uuid(uuidString);

			if( m_ObjUIDList.Contains(uuid) )
			{
				m_ObjUIDList.Remove(uuid);
			}
		}

		public void DeleteEntry(Uuid uuid)
		{
			if( m_ObjUIDList.Contains(uuid) )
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
			ObjectCatalogue objCatalogue = new ObjectCatalogue();

            // For example, a resourceRoot of D:\Res gives
            // D:\Res\Build\OfflineContent\Objects\ObjectCatalogue.xml.
            string objCataloguePath = string.Format("{0}\\Build\\OfflineContent\\Objects\\ObjectCatalogue.xml", resourceRoot);

			objCatalogue.LoadCatalogue(objCataloguePath);

			objCatalogue.m_CataloguePath = objCataloguePath;

			return objCatalogue;
		}

		private void LoadCatalogue(string sourceFile)
		{
			XmlDocument xmlCatalogue = new XmlDocument();
			xmlCatalogue.XmlResolver = null;
			xmlCatalogue.Load(sourceFile);

			// Every element at any depth is visited, so object elements count wherever they are
			// nested; an object element without a uuid attribute makes the indexer return null,
			// and the load throws.
			XmlNodeList objectsList = xmlCatalogue.SelectNodes( "//*" );
			string uuidString;

			foreach(XmlNode child in objectsList)
			{
				if(child.Name == "object")
				{
					uuidString	= child.Attributes["uuid"].Value;

					AddEntry(uuidString);
				}            
			}
		}

		public void Save()
		{
			Manager objCataloguemanager	=  new Manager(m_CataloguePath); 

			objCataloguemanager.Update(Entries);
			objCataloguemanager.Write();
		}
	}
}
