using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Pridaren.Controls.PropertyEditing
{
    /// <summary>A property editor that makes its own control for a property</summary>
    public interface IPropertyEditor
    {
        /// <summary>Gets the control that edits the context's property</summary>
        Control GetEditingControl(EditingControlContext context);
    }

    /// <summary>What an editing control edits: the property and its last selected owner</summary>
    public class EditingControlContext
    {
        public EditingControlContext(object lastSelected, PropertyDescriptor descriptor)
        {
            LastSelected = lastSelected;
            Descriptor = descriptor;
        }

        /// <summary>Gets the last selected owner of the property</summary>
        public object LastSelected { get; private set; }

        /// <summary>Gets the edited property</summary>
        public PropertyDescriptor Descriptor { get; private set; }
    }

    /// <summary>A property value that could not be set; a handler sets Cancel once it has dealt with it</summary>
    public class PropertyErrorEventArgs : EventArgs
    {
        public PropertyErrorEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }

        public bool Cancel { get; set; }
    }

    /// <summary>Property editing helpers shared by the grids</summary>
    public static class PropertyUtils
    {
        /// <summary>Raised when setting a value in a property grid throws</summary>
        public static event EventHandler<PropertyErrorEventArgs> PropertyError;

        /// <summary>Raises PropertyError; true when a handler cancelled the error (it is then not thrown on)</summary>
        public static bool OnPropertyError(object sender, Exception exception)
        {
            var handler = PropertyError;
            if (handler == null)
                return false;
            var args = new PropertyErrorEventArgs(exception);
            handler(sender, args);
            return args.Cancel;
        }
    }
}
