using Pridaren.Controls.PropertyEditing;
using Pridaren.Editors.PropertyEditing;

using Pridaren.Collections;

namespace Pridaren.Dom.Editors.Internal
{
    /// <summary>
    /// An editor consisting of drop-down list box that displays value choices defined in an
    /// enumerated type. The editor can be used for any property type with a TypeConverter that
    /// implements a GetStandardValues method, such as the standard .NET GetStandardValues method.</summary>
    public class EnumEditor : EnumUITypeEditor, IAnnotatedParams
    {
        #region IAnnotatedParams

        /// <summary>
        /// Initializes editor by parsing string parameters</summary>
        /// <param name="parameters">Parameters to parse (enum name, display name, 1..* value pairs)</param>
        public void Initialize(string[] parameters)
        {
            // The parameters go straight to DefineEnum: enum name, display name, then one or more
            // value pairs. The dropdown lists the choices it defines.
            DefineEnum(parameters);
        }

        #endregion       
    }
}
