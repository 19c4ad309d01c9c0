using System;

namespace Pridaren.Editors.PropertyEditing
{
    /// <summary>
    /// An object that watches for property changes.
    /// </summary>
    /// <remarks>This can be used to do things like custom undo/redo.</remarks>
    public interface IPropertyManager
    {
        /// <summary>
        /// Lets an owner report a property change, which the manager then raises as PropertySet.
        /// </summary>
        void OnPropertySet(PropertySetEventArgs e);

        event EventHandler<PropertySetEventArgs> PropertySet;
    }
}
