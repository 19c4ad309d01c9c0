/*
 * Holds one database object row: numeric ID, UID string, name and two flags, with the flags stored
 * as integers and exposed as booleans.
 */
using System;
using Home;
using Home.ObjEd;

namespace Home.ObjectDB
{
    /// <summary>
    /// Represents a single object in the database
    /// including metadata
    /// </summary>
    public class HomeObject
    {
        private int m_ID;
        private string m_UID;
        private string m_Name;
        private int m_InInventory;
        private int m_InCatalogue;
        
        public int ID { get { return m_ID; } set { m_ID = value; } }
        public string UID { get { return m_UID; } set { m_UID = value; } }
        public string Name { get { return m_Name; } set { m_Name = value; } }
        /// <summary>
        /// Only a stored 1 reads as true; 0, 2 or -1 all read as false. Setting writes 1 for true
        /// and 0 for false.
        /// </summary>
        public bool InInventory { get { return m_InInventory == 1; } set { m_InInventory = Convert.ToInt32(value); } }
        public bool InCatalogue { get { return m_InCatalogue == 1; } set { m_InCatalogue = Convert.ToInt32(value); } }

        public HomeObject(int ID, 
            string UID, 
            string name, 
            int inInventory, 
            int InCatalogue)
        {
            
            m_ID = ID;
            m_UID = UID;
            m_Name = name;
            m_InInventory = inInventory;
            m_InCatalogue = InCatalogue;
        }
    }
}
