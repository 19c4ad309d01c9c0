using System;
using System.Globalization;

using Pridaren.Controls.PropertyEditing;

using Pridaren.Collections;

namespace Pridaren.Dom.Editors.Internal
{
    /// <summary>
    /// Editor control for values that are bounded by a minimum and maximum</summary>
    public class BoundedFloatEditor : Pridaren.Controls.PropertyEditing.BoundedFloatEditor, IAnnotatedParams 
    {
        #region IAnnotatedParams

        /// <summary>
        /// Initializes editor by parsing string parameters</summary>
        /// <param name="parameters">Parameters to parse (usually min and max values)</param>
        public void Initialize(string[] parameters)
        {
            // At least two invariant-culture floats are required, with min strictly below max, for
            // example {"0", "1.5"}. Extra entries are ignored. Equal bounds, or "1,5", throw
            // ArgumentException.
            float min, max;            
            if (parameters.Length >= 2         && 
                    Single.TryParse(parameters[0], NumberStyles.Float, 
                        CultureInfo.InvariantCulture, out min))
            {
                if (Single.TryParse(parameters[1], NumberStyles.Float,
                    CultureInfo.InvariantCulture, out max))
                {
                    if (min < max)
                    {
                        Min = min;
                        Max = max;
                        return;
                    }
                }
            }
            throw new ArgumentException("Can't parse bounds for float control");         
        }

        #endregion       
    }
}
