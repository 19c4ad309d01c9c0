using System;
using System.ComponentModel;

namespace Pridaren.Editors.Services
{
    /// <summary>
    /// Saves the values of registered properties when the application closes and sets them
    /// again when it starts.
    /// </summary>
    public interface ISettingsService
    {
        void RegisterSettings(Guid id, PropertyDescriptorCollection properties);

        /// <summary>Settings the user may also edit, under a name.</summary>
        void RegisterUserSettings(string name, PropertyDescriptorCollection properties);

        /// <summary>Raised after saved values have been set again.</summary>
        event EventHandler Reloaded;
    }
}
