using System;
using System.Drawing.Design;


using System.Windows.Forms;

using Pridaren.Collections;
using Pridaren.Editors.PropertyEditing;
using Pridaren.Controls.PropertyEditing;

namespace Pridaren.Dom.Editors.Internal
{
    /// <summary>
    /// Tuple editor whose element type and component names come from annotation parameters.
    /// </summary>
    public class NumericTupleEditor: Pridaren.Controls.PropertyEditing.NumericTupleEditor, IAnnotatedParams
    {
        public NumericTupleEditor()
        {
        }

        public NumericTupleEditor(Type numericType, string[] names)
            : base(numericType, names)
        {
        }

        public void Initialize(string[] parameters)
        {
            Type tupleType = null;
            // The first parameter is the element type and the rest are component names, so at
            // least two names are required.
            if (parameters.Length < 3 ||
               (tupleType = Type.GetType(parameters[0])) == null)
            {
                throw new ArgumentException("Can't parse tuple definition");
            }

            // The names array leaves out the type parameter, so it has one fewer entry than the
            // parameters.
            string[] names = new string[parameters.Length - 1];
            for (int i = 0; i < names.Length; i++)
              names[i] = parameters[i + 1];

            this.Define(tupleType, names);
        }        
    }
}
