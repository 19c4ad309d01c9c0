/*
 * Carries one list edit to Added, Removed and Changed handlers: the name the sender chose, the
 * index involved (-1 from Remove when the item was absent) and the item itself, all fixed at
 * construction.
 */
using System;

namespace Home.Object
{
    public class ObjectListEventArgs : EventArgs
    {
        #region Member Variables

        private string m_name;
        private int m_index;
        private object m_value;

        #endregion

        #region Construction
        public ObjectListEventArgs(string name, int index, object value)
        {
            m_name = name;
            m_index = index;
            m_value = value;
        }
        #endregion

        #region Accessors
        public string Name
        {
            get { return m_name; }
        }

        public int Index
        {
            get { return m_index; }
        }

        public object Value
        {
            get { return m_value; }
        }
        #endregion
    }
}
