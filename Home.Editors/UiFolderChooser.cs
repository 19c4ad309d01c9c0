using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Home.Editors
{
    /// <summary>
    /// The property grid's editor for a folder path: the "..." button opens a folder browser.
    /// </summary>
    public class UiFolderChooser : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = value as string;
                return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : value;
            }
        }
    }
}
