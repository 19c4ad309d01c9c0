/*
 * Mutable record of one metadata entry in the index database: its numeric ID, name and type.
 */
using System;

namespace Home.ObjectDB
{
    /// <summary>
    /// Represents metadadata in the index database
    /// </summary>
    public class HomeMetadata
    {
        string m_Name;
        string m_Type;
        int m_ID;

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }
        public string Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }
        public int ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }
        /// <summary>
        /// Parameterless construction is limited to subclasses; it leaves Name and Type null and ID
        /// zero.
        /// </summary>
        protected HomeMetadata() { }
        public HomeMetadata(int ID, string name, string type)
            : this()
        {
            m_ID = ID;
            m_Name = name;
            m_Type = type;
        }
    }
}
