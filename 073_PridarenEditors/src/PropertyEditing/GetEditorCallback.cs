using System.Drawing.Design;

namespace Pridaren.Editors.PropertyEditing
{
    /// <summary>
    /// Callback used by the type editor service to get an object that
    /// can be used to edit properties of a particular type.
    /// </summary>
    public delegate UITypeEditor GetEditorCallback(object value);
}
