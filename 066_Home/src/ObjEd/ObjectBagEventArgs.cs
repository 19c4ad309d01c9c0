/*
 * Immutable event data carrying a name, a child name and an associated value, all fixed at
 * construction and exposed read-only.
 */
using System;

namespace Home.Object
{
    public class ObjectBagEventArgs : EventArgs
    {
        public ObjectBagEventArgs( string name, string child, object value )
        {
            m_name = name;
            m_child = child;
            m_value = value;
        }
        public string Name
        {
            get
            {
                return m_name;
            }
        }

        public object Value
        {
            get
            {
                return m_value;
            }
        }

        public string Child
        {
            get
            {
                return m_child;
            }
        }
        private string  m_name;
        private string  m_child;
        private object  m_value;
    }
}
