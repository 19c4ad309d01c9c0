/*
 * Keeps a registry from sub-type names to callbacks, each of which builds a UITypeEditor for a
 * given value, and exposes it as a plugin service.
 */
using Pridaren.Editors.PropertyEditing;
using System.Collections.Generic;
using System.Drawing.Design;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;

namespace Pridaren.Editors.Host.Internal
{
    public class TypeEditorService : PluginBase, ITypeEditorService
    {
        public void AddEditor(string subType, GetEditorCallback callback)
        {
            // Because this uses indexer assignment, registering the same subType again replaces
            // the earlier callback instead of throwing.
            m_callbacks[subType] = callback;
        }

        public UITypeEditor GetEditor(string subType, object value)
        {
            UITypeEditor editor = null;

            GetEditorCallback callback;
            // An unregistered subType yields null. A registered callback's result is returned
            // as-is, and that result can itself be null.
            if (m_callbacks.TryGetValue(subType, out callback))
                editor = callback(value);

            return editor;
        }

        private Dictionary<string, GetEditorCallback> m_callbacks = new Dictionary<string, GetEditorCallback>();
    }
}
