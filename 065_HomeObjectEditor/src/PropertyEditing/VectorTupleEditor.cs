/*
 * A drop-down editor that shows one NumericUpDown for each component of a fixed-size float vector.
 * Once the drop-down closes it returns a new array built from the boxes.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Home.ObjectEditor.PropertyEditing
{
    /// <summary>
    /// Edits a vector (float[] of a fixed size) in a drop-down of number boxes, one a component.
    /// </summary>
    internal class VectorTupleEditor : UITypeEditor
    {
        private readonly int m_size;

        public VectorTupleEditor(int size)
        {
            m_size = size;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without the grid's editor service there is nowhere to drop the panel, so the value
            // is left unchanged.
            IWindowsFormsEditorService service = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (service == null)
            {
                return value;
            }
            // A missing value starts as zeros. A shorter array is padded with zeros and extra
            // entries are ignored, so the result always has m_size entries.
            float[] vector = value as float[] ?? new float[m_size];
            // Width fits m_size boxes of 65 pixels plus margins; three components give 220.
            FlowLayoutPanel panel = new FlowLayoutPanel { Width = 70 * m_size + 10, Height = 30 };
            NumericUpDown[] boxes = new NumericUpDown[m_size];
            for (int i = 0; i < m_size; i++)
            {
                // Three decimals are shown, and the bounds span the whole decimal range, so the
                // box itself sets no limit.
                boxes[i] = new NumericUpDown { Width = 65, DecimalPlaces = 3, Minimum = decimal.MinValue, Maximum = decimal.MaxValue, Value = i < vector.Length ? (decimal)vector[i] : 0 };
                panel.Controls.Add(boxes[i]);
            }
            // DropDownControl blocks until the drop-down closes, so the boxes are read only after
            // the user is done.
            service.DropDownControl(panel);
            // A new array is always returned, even when nothing changed; closing the drop-down
            // keeps whatever the boxes hold.
            float[] result = new float[m_size];
            for (int i = 0; i < m_size; i++)
            {
                result[i] = (float)boxes[i].Value;
            }
            return result;
        }
    }
}
