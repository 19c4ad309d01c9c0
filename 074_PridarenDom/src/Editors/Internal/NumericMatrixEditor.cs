namespace Pridaren.Dom.Editors.Internal
{
    using System;
    using Sce.Atf;

    // Used to edit DomNode attributes in a property grid
    // Supports data binding, conversion to and from strings, and field validation
    // Supports Tuple attributes of any simple numeric type, like vectors and rgba colors

    /// <summary>Custom Tuple editor type for DomNode attributes. Supports data binding, conversion to and from strings, and field validation. Supports Tuple attributes of any simple numeric type, like vectors and rgba colors.</summary>
    public class NumericMatrixEditor : Controls.PropertyEditing.NumericMatrixEditor, IAnnotatedParams
    {
        public NumericMatrixEditor()
        {
        }

        public NumericMatrixEditor(Type numericType, int rows, int columns)
            : base(numericType, rows, columns)
        {
        }

        #region IPropertyEditor Members
        /// <summary>
        /// Expects a type name that Type.GetType resolves, then a columns value and a rows value,
        /// in that order.
        /// </summary>
        public void Initialize(string[] parameters)
        {
            Type numericType = null;
            // Fewer than three parameters, or an unresolvable type, throws before any parsing.
            if (parameters.Length < 3 || (numericType = Type.GetType(parameters[0])) == null)
                throw new ArgumentException("Can't parse tuple definition");
            int columns = 4;
            int rows =4;
            int.TryParse(parameters[1], out columns);
            int.TryParse(parameters[2], out rows);
            // The values are passed in the order columns then rows, as parsed from parameters one
            // and two.
            Define(numericType, columns, rows);
        }
        #endregion
    }
}
