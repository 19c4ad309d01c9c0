using Pridaren.Controls.PropertyEditing;
using Pridaren.Editors.PropertyEditing;

using Pridaren.Collections;

namespace Pridaren.Dom.Editors.Internal
{
    /// <summary>
    /// A type converter for a property value comprised of a fixed set of
    /// user-choosable name strings</summary>
    public class EnumConverter : EnumTypeConverter, IAnnotatedParams
    {
        #region IAnnotatedParams

        /// <summary>
        /// Initializes converter by parsing string parameters</summary>
        /// <param name="parameters">Parameters to parse (enum name, display name, 1..* value pairs)</param>
        public void Initialize(string[] parameters)
        {
            // The parameters go straight to DefineEnum: enum name, display name, then one or more
            // value pairs.
            DefineEnum(parameters);
        }

        #endregion      
    }
}
