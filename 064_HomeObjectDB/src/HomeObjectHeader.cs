/*
 * Read-only record of an object's header fields (name, description, author, object version), set
 * once by the public constructor.
 */
using System.Data.SQLite;
using Home.ObjEd;

namespace Home.ObjectDB
{
    /// <summary>
    /// Represents an object in a Home package
    /// Header only
    /// </summary>
    public class HomeObjectHeader
    {
        string m_Name;
        string m_Desc;
        string m_Author;
        string m_ObjectVer;

        public string Name { get { return m_Name; } }
        public string Desc { get { return m_Desc; } }
        public string Author { get { return m_Author; } }
        public string ObjectVersion { get { return m_ObjectVer; } }

        /// <summary>
        /// Protected, so only subclasses can create a header without values, which leaves all four
        /// fields null.
        /// </summary>
        protected HomeObjectHeader()
        {
        }

        public HomeObjectHeader(string name, string desc, string author, string object_version)
            : this()
        {
            m_Name = name;
            m_Desc = desc;
            m_Author = author;
            m_ObjectVer = object_version;
        }
    }

}
