using System;

namespace Pridaren.Controls.PropertyEditing
{
    /// <summary>The error of a property edit; setting Cancel drops it instead of passing it on.</summary>
    public class PropertyErrorEventArgs : EventArgs
    {
        public PropertyErrorEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }

        public bool Cancel { get; set; }
    }

    /// <summary>Property editing helpers shared by the editors.</summary>
    public static class PropertyUtils
    {
        /// <summary>Raised when setting a property value in the property grid throws.</summary>
        public static event EventHandler<PropertyErrorEventArgs> PropertyError;

        /// <summary>Raises PropertyError; true if a handler cancelled the error.</summary>
        public static bool OnPropertyError(object sender, Exception exception)
        {
            EventHandler<PropertyErrorEventArgs> handler = PropertyError;
            if (handler == null)
            {
                return false;
            }
            PropertyErrorEventArgs e = new PropertyErrorEventArgs(exception);
            handler(sender, e);
            return e.Cancel;
        }
    }
}
