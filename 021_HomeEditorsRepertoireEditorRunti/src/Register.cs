/*
 * Holds a register's name and value type, and tests whether a value has exactly that runtime type
 * before comparing.
 */
using System;

namespace Home.Editors.RepertoireEditor.Runtime
{
    public class Register
    {
        private string m_name = null;
        private Type m_type = null;
        public Register(string name, Type type)
        {
            m_name = name;
            m_type = type;
        }
        public string Name
        {
            get { return m_name; }
        }
        public Type Type
        {
            get { return m_type; }
            set { m_type = value; }
        }
        /// <summary>
        /// An instance of a subclass of Type fails the check, and a null value or an unset Type
        /// throws.
        /// </summary>
        public bool CanCompare(RepertoireValue value)
        {
            return m_type.Equals(value.GetType());
        }
    }
}
