using System.Collections.Generic;
using System.ComponentModel;

namespace Pridaren.Dom.Editors
{
    /// <summary>An interface of a Dom object that gives the rows the property editors show for it</summary>
    public interface IEditableProperties
    {
        IEnumerable<PropertyDescriptor> GetPropertyDescriptors();
    }
}
