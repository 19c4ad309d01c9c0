using System.ComponentModel;

using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Editors.Internal;
using Pridaren.Editors.PropertyEditing;
using Sce.Atf;

namespace SceneEditor.Controls
{
    /// <summary>
    /// Enum editor whose options come from the edited object's IDynamicallyEnumerable, for the
    /// attribute named by the first annotation parameter.
    /// </summary>
    public class DynamicEnumUITypeEditor : EnumUITypeEditor, IAnnotatedParams
    {
        private string m_attribute = null;

        public void Initialize(string[] parameters)
        {
            if (parameters.Length > 0)
            {
                // Extra parameters are ignored. With none, m_attribute stays null.
                m_attribute = parameters[0];
            }
        }

        /// <summary>
        /// The editing function
        /// </summary>
        /// <param name="context">The context</param>
        /// <param name="provider">The provider</param>
        /// <param name="value">The value</param>
        public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            // context.Instance must be a DomObject, or this cast throws.
            DomObject contextObject = (DomObject)context.Instance;

            // Only dynamically build the enumeration if the interface is supported.
            string[] enumerationOptions = null;
            if (contextObject.CanCreateInterface<IDynamicallyEnumerable>())
            {
                // Get the interface and obtain the enumeration.
                IDynamicallyEnumerable enumerationInterface = contextObject.CreateInterface<IDynamicallyEnumerable>();
                enumerationOptions = enumerationInterface.GetAttributeEnum(m_attribute);
            }
            // The options are rebuilt on every edit. Unsupported objects get null.
            DefineEnum(enumerationOptions);
            return base.EditValue(context,provider,value);
        }

    }
}
