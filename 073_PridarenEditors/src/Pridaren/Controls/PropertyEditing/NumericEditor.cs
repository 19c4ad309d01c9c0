using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Pridaren.Controls.PropertyEditing
{
    /// <summary>Edits a number of the given type in a drop-down up-down box, within Min and Max</summary>
    public class NumericEditor : UITypeEditor
    {
        public NumericEditor()
            : this(typeof(float))
        {
        }

        public NumericEditor(Type numericType)
        {
            NumericType = numericType;
        }

        /// <summary>Gets or sets the type of the numbers (int, float, double, ...)</summary>
        public Type NumericType { get; set; }

        /// <summary>Gets or sets the smallest value allowed</summary>
        protected decimal Minimum { get; set; } = decimal.MinValue;

        /// <summary>Gets or sets the largest value allowed</summary>
        protected decimal Maximum { get; set; } = decimal.MaxValue;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var service = provider != null ? (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService)) : null;
            if (service == null)
                return value;
            bool integral = NumericType != typeof(float) && NumericType != typeof(double) && NumericType != typeof(decimal);
            var box = new NumericUpDown { Minimum = Minimum, Maximum = Maximum, DecimalPlaces = integral ? 0 : 3 };
            box.Value = Math.Min(Maximum, Math.Max(Minimum, value != null ? Convert.ToDecimal(value, CultureInfo.InvariantCulture) : 0));
            service.DropDownControl(box);
            return Convert.ChangeType(box.Value, NumericType, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Edits an int between Min and Max</summary>
    public class BoundedIntEditor : NumericEditor
    {
        public BoundedIntEditor()
            : base(typeof(int))
        {
        }

        public int Min
        {
            get { return (int)Minimum; }
            set { Minimum = value; }
        }

        public int Max
        {
            get { return (int)Maximum; }
            set { Maximum = value; }
        }
    }

    /// <summary>Edits a float between Min and Max</summary>
    public class BoundedFloatEditor : NumericEditor
    {
        public BoundedFloatEditor()
            : base(typeof(float))
        {
        }

        public float Min
        {
            get { return (float)Minimum; }
            set { Minimum = (decimal)value; }
        }

        public float Max
        {
            get { return (float)Maximum; }
            set { Maximum = (decimal)value; }
        }
    }
}
