using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Pridaren.Controls.PropertyEditing
{
    /// <summary>Edits an array of numbers (a tuple such as x, y, z) in a drop-down row of up-down boxes, one a component</summary>
    public class NumericTupleEditor : UITypeEditor
    {
        public NumericTupleEditor()
            : this(typeof(float), new string[] { "x", "y", "z" })
        {
        }

        public NumericTupleEditor(Type numericType, string[] names)
        {
            Define(numericType, names);
        }

        /// <summary>Sets the type of the components and their names (the tuple's length)</summary>
        public void Define(Type numericType, string[] names)
        {
            m_numericType = numericType;
            m_names = names;
        }

        /// <summary>Gets or sets what the stored values are multiplied by to be shown (e.g. 180/pi: radians as degrees)</summary>
        public double ScaleFactor { get; set; } = 1;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var service = provider != null ? (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService)) : null;
            if (service == null)
                return value;
            Array old = value as Array;
            bool integral = m_numericType != typeof(float) && m_numericType != typeof(double) && m_numericType != typeof(decimal);
            var panel = new FlowLayoutPanel { AutoSize = true, WrapContents = false };
            var boxes = new NumericUpDown[m_names.Length];
            for (int i = 0; i < m_names.Length; i++)
            {
                panel.Controls.Add(new Label { Text = m_names[i], AutoSize = true });
                boxes[i] = new NumericUpDown { Minimum = decimal.MinValue, Maximum = decimal.MaxValue, DecimalPlaces = integral ? 0 : 3, Width = 70 };
                if (old != null && i < old.Length)
                    boxes[i].Value = Convert.ToDecimal(Convert.ToDouble(old.GetValue(i), CultureInfo.InvariantCulture) * ScaleFactor);
                panel.Controls.Add(boxes[i]);
            }
            service.DropDownControl(panel);
            Array result = Array.CreateInstance(m_numericType, m_names.Length);
            for (int i = 0; i < boxes.Length; i++)
                result.SetValue(Convert.ChangeType((double)boxes[i].Value / ScaleFactor, m_numericType, CultureInfo.InvariantCulture), i);
            return result;
        }

        private Type m_numericType;
        private string[] m_names;
    }
}
