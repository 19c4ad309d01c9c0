using System;

namespace Home.ObjectDB
{
	/// <summary>
	/// This is the object used for communicating the HomeObject Items that
	/// are stored in the home object database back and forth to the 
	/// HomeObjectDB class
	/// </summary>
	public class HomeObject
	{
		int m_ID;
		string m_UID;
		string m_Name;
		int m_InInventory;
		int m_InCatalogue;

		public int ID
		{
			set { m_ID = value; }
			get { return m_ID; }
		}

		public string UID
		{
			set { m_UID = value; }
			get { return m_UID; }
		}

		public string Name
		{
			set { m_Name = value; }
			get { return m_Name; }
		}

		public bool InInventory
		{
			// Stores true as 1 and false as 0.
			set { m_InInventory = Convert.ToInt32(value); }
			// Only a stored value of exactly 1 reads as true; any other integer reads as false.
			get { return (m_InInventory == 1) ? true : false; }
		}

		public bool InCatalogue
		{
			set { m_InCatalogue = Convert.ToInt32(value); }
			get { return (m_InCatalogue == 1) ? true : false; }
		}

		/// <summary>
		/// The flags are taken raw as integers, so values other than 0 or 1 are kept as given.
		/// </summary>
		public HomeObject(int ID, string UID, string name, int inInventory, int InCatalogue)
		{
			m_ID = ID;
			m_UID = UID;
			m_Name = name;
			m_InInventory = inInventory;
			m_InCatalogue = InCatalogue;
		}
	}
}
