/*
 * Immutable data for a property set: the IPropertyOwner, the property name, and the old and new
 * values. SetPropertyCommand builds one on each Do and Undo, and swaps old and new on Undo.
 */
using System;

namespace Pridaren.Editors.PropertyEditing
{
    /// <summary>
    /// Arguments for the PropertySet event.
    /// </summary>
    public class PropertySetEventArgs : EventArgs
    {
        public readonly IPropertyOwner Owner;
        public readonly string PropertyName;
        public readonly object OldValue;
        public readonly object NewValue;

        public PropertySetEventArgs(IPropertyOwner owner, string propertyName, object oldValue, object newValue)
        {
            Owner = owner;
            PropertyName = propertyName;
            OldValue = oldValue;
            NewValue = newValue;
        }
    }
}
