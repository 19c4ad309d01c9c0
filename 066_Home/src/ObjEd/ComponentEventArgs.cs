using System;

namespace Home.Object
{
    /// <summary>
    /// Carries the name and the new value of a component's changed field (ObjectComponent.SetValue).
    /// </summary>
    public class ComponentEventArgs : EventArgs
    {
        public ComponentEventArgs(string name, object value)
        {
            m_name = name;
            m_value = value;
        }
        public string Name
        {
            get { return m_name; }
        }
        public object Value
        {
            get { return m_value; }
        }
        private string m_name;
        private object m_value;
    }
}
