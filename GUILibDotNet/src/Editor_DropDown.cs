using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GUILibDotNet
{
    /// <summary>
    /// The property grid's drop-down list of fixed choices. A derived editor fills the contents
    /// in its constructor; with a Stride of n every n-th entry, from the first, is a choice.
    /// </summary>
    public class Editor_DropDown : UITypeEditor
    {
        private List<string> _contents = new List<string>();
        private int _stride = 1;

        public int Stride { get { return _stride; } set { _stride = value; } }

        public void SetContents(List<string> contents)
        {
            _contents = contents;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService service = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (service == null)
                return value;

            ListBox list = new ListBox();
            list.BorderStyle = BorderStyle.None;
            for (int i = 0; i < _contents.Count; i += _stride)
                list.Items.Add(_contents[i]);
            list.SelectedItem = value;
            list.Click += delegate { service.CloseDropDown(); };
            service.DropDownControl(list);
            return list.SelectedItem ?? value;
        }
    }
}
