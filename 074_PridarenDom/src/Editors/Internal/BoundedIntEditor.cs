using System;
using System.Drawing.Design;
using System.Windows.Forms;

using Pridaren.Controls.PropertyEditing;

namespace Pridaren.Dom.Editors.Internal
{
    /// <summary>
    /// Enables the editing of bounded integer property
    /// </summary>
    public class BoundedIntEditor : Pridaren.Controls.PropertyEditing.BoundedIntEditor, Sce.Atf.IAnnotatedParams
    {
        /// <summary>
        /// Initialize an instance of the BoundedIntEditor with the specified parameters
        /// </summary>
        /// <param name="parameters">String containing two integers (min, max) representing the bounds of the control (inclusive)</param>
        public void Initialize(string[] parameters)
        {
            int lower, upper;
            // Needs at least two entries, both integers, with the first strictly below the second.
            // Equal bounds such as "5","5" are rejected, and entries past the second are ignored.
            if (parameters.Length < 2 || 
                !int.TryParse(parameters[0], out lower) ||
                !int.TryParse(parameters[1], out upper) || lower >= upper)
            {
                throw new ArgumentException("Can't parse bounds for int control");
            }

            // define the starting bounds
            Min = lower;
            // Both bounds are inclusive.
            Max = upper;
        }
        
    }
}
