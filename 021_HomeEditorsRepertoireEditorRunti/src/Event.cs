/*
 * Holds an event's name and value type, and tests whether a value's exact runtime type matches it.
 */
using System;
using Home.Object;

namespace Home.Editors.RepertoireEditor.Runtime
{
    public class Event
    {
        protected string m_name = null;
        protected Type m_type = null;
        public Event(string name, Type type)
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
        /// Matching is exact: an instance of a subclass of Type fails, and a null value or an unset
        /// Type throws.
        /// </summary>
        public bool CanAssignFrom(RepertoireValue value)
        {
            return m_type.Equals(value.GetType());
        }
    }
}
