using System;
using System.Drawing.Design;

using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Pridaren.Collections;
using Pridaren.Editors.PropertyEditing;

using Pridaren.Controls.PropertyEditing;


namespace Pridaren.Dom.Editors.Internal
{
    /// <summary>
    /// Numeric editor whose value type is given by an annotation parameter; it defaults to float.
    /// </summary>
    public class NumericEditor : Pridaren.Controls.PropertyEditing.NumericEditor, IAnnotatedParams
    {
        public NumericEditor()
            : this(typeof(float))
        {
        }

        public NumericEditor(Type numericType)
            : base(numericType)
        {
        }

        public void Initialize(string[] parameters)
        {
            // Needs at least one parameter naming a type that Type.GetType can resolve, otherwise
            // it throws.
            if (parameters.Length < 1 ||
               (this.NumericType = Type.GetType(parameters[0])) == null)
            {
                throw new ArgumentException("Can't parse numeric type");
            }
        }
    }
}
