/*
 * Describes one queued database job, an object UID plus the kind of update, and defines equality
 * so that the manager's queue can refuse a job that is already waiting.
 */
using System;
using Microsoft.Win32;

namespace Home.ObjectDB
{
    public class DBUpdateJobItem
    {
        private string m_objUID;
        private DBUpdateJobType m_Type;

        internal DBUpdateJobItem()
        {
            m_objUID = null;
            m_Type = DBUpdateJobType.None;
        }

        internal DBUpdateJobItem(string objUID, DBUpdateJobType type)
        {
            m_objUID = objUID;
            m_Type = type;
        }

        public string ObjUID
        {
            get { return m_objUID; }
            internal set { m_objUID = value; }
        }

        public DBUpdateJobType Type
        {
            get { return m_Type; }
            internal set { m_Type = value; }
        }

        public override bool Equals(object obj)
        {
            // Requiring the exact same runtime type stops a subclass instance from equalling a
            // base instance.
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }

            bool retVal = false;

            DBUpdateJobItem objRhs = (DBUpdateJobItem)obj;

            if (objRhs.m_objUID == m_objUID && objRhs.m_Type == m_Type)
            {
                retVal = true;
            }

            return retVal;
        }

        public override int GetHashCode()
        {
            // Hashes only the UID, which stays consistent with Equals because equal items share a
            // UID.
            return m_objUID.GetHashCode();
        }

    };
}
