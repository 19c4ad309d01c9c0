/*
 * Property editor that shows a file-open dialog and returns the chosen path, as a DomUri when the
 * edited value was one and as a string otherwise; an optional first annotation parameter sets the
 * dialog's file filter.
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
    public class FileUriEditor : FileNameEditor, IAnnotatedParams
    {
        public void Initialize(string[] parameters)
        {
            // Parameters after the first are ignored, and with none the dialog keeps the base
            // class filter.
            if (parameters.Length >= 1)
            {
                m_filter = parameters[0];
            }
        }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            object retn = base.EditValue(context, provider, value);
            if (value is DomUri)
            {
                return new DomUri(retn.ToString());
            }

            return retn != null ? retn.ToString() : null;
        }

        protected override void InitializeDialog(OpenFileDialog dialog)
        {
            base.InitializeDialog(dialog);

            if (m_filter != null)
            {
                dialog.Filter = m_filter;
            }
        }

        string m_filter = null;
    }
}
