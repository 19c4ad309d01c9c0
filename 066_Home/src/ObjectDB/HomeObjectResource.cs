/*
 * Describes one resource record by ID, name, path and type string. The public constructor sets the
 * values once and they are only read afterwards, while the protected constructor leaves them at
 * null and zero.
 */
using System;
using System.IO;

namespace Home.ObjectDB
{
    public class HomeObjectResource
    {
        private int m_ID;
        private string m_Name;
        private string m_Path;
        private string m_Type;

        protected HomeObjectResource()
        {
        }

        public HomeObjectResource(int ID, string name, string path, string type)
            :this()
        {
            m_ID = ID;
            m_Name = name;
            m_Path = path;
            m_Type = type;
        }

        public int ID
        {
            get {  return m_ID; }
        }

        public string Name
        {
            get {  return m_Name; }
        }

        public string Path
        {
            get {  return m_Path; }
        }

        public string Type
        {
            get {  return m_Type; }
        }
    };
}
