using System;
using System.ComponentModel;

namespace Pridaren.Controls.PropertyEditing
{
    /// <summary>
    /// Carries one property change: the owning object, the PropertyDescriptor used, and the values
    /// before and after. Every field is readonly once the constructor has set it.
    /// </summary>
    public class PropertyChangeEventArgs : EventArgs
    {
        public readonly object Owner;
        public readonly PropertyDescriptor Descriptor;
        public readonly object OldValue;
        public readonly object NewValue;

        public PropertyChangeEventArgs(object owner, PropertyDescriptor descriptor, object oldValue, object newValue)
        {
            Owner = owner;
            Descriptor = descriptor;
            OldValue = oldValue;
            NewValue = newValue;
        }
    }
}
