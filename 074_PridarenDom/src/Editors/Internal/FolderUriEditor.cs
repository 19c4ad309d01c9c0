/*
 * Property editor that shows a folder dialog and returns the chosen path, wrapped in a DomUri when
 * the edited value was one; it takes no annotation parameters.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Windows.Forms;

using Sce.Atf;
using Pridaren.Editors.PropertyEditing;

namespace Pridaren.Dom.Editors.Internal
{
    public class FolderUriEditor : FolderNameEditor, IAnnotatedParams
    {
        public void Initialize(string[] parameters)
        {
        }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            object retn = base.EditValue(context, provider, value);
            // A null result from the base dialog keeps the original value.
            if (retn == null)
                return value;
            if (value is DomUri)
            {
                return new DomUri(retn.ToString());
            }

            return retn.ToString();
        }
    }
}
