using System;

namespace Pridaren.Dom
{
    /// <summary>
    /// Carries the object whose value changed with its old and new values; the new value can be
    /// replaced by a handler.
    /// </summary>
    public class ValueEventArgs : EventArgs
    {
        public ValueEventArgs(DomObject domObject, object oldValue, object newValue)
        {
            DomObject = domObject;
            OldValue = oldValue;
            m_newValue = newValue;
        }

        public object NewValue { get { return m_newValue; } }

        /// <summary>
        /// Whether this notification may be because the DomObject has mutable state
        /// hidden behind the attributes</summary>
        public bool Mutable
        {
            // Objects without a meta element are never reported as mutable.
            get { return DomObject.MetaElement != null && DomObject.MetaElement.Mutable; }
        }

        /// <summary>
        /// Change the new value.</summary>
        /// <param name="newValue">New value</param>
        public void ChangeNewValue(object newValue)
        {
            // Later readers of NewValue see this value instead of the one passed to the
            // constructor.
            m_newValue = newValue;
        }

        public readonly DomObject DomObject;

        public readonly object OldValue;

        private object m_newValue;
    }
}
