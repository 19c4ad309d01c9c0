/*
 * Holds an object's name, description, author and version as read-only strings. The public
 * constructor sets all four; the protected one it chains to leaves them null for derived classes.
 */
namespace Home.ObjectDB
{
    public class HomeObjectHeader
    {
        private string m_Name;
        private string m_Desc;
        private string m_Author;
        private string m_ObjectVer;

        public string Name
        {
            get { return m_Name; }
        }

        public string Desc
        {
            get { return m_Desc; }
        }

        public string Author
        {
            get { return m_Author; }
        }

        public string ObjectVersion
        {
            get { return m_ObjectVer; }
        }

        protected HomeObjectHeader()
        {
        }

        public HomeObjectHeader(string name, string desc, string author, string object_version)
            :this()
        {
            m_Name = name;
            m_Desc = desc;
            m_Author = author;
            m_ObjectVer = object_version;
        }
    };
}
