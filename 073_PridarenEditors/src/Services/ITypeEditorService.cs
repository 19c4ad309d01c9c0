using Pridaren.Editors.Plugins;
using System.Drawing.Design;
using Pridaren.Editors.PropertyEditing;

namespace Pridaren.Editors.Services
{
    /// <summary>
    /// A service for providing type editors on a per-type basis.
    /// </summary>
    public interface ITypeEditorService : IPlugin
    {
        /// <summary>
        /// Keys editors by a type name string, and adding a name again replaces its callback.
        /// </summary>
        void AddEditor(string type, GetEditorCallback callback);

        UITypeEditor GetEditor(string type, object value);
    }
}
