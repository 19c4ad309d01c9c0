using System.Collections.Generic;
using System.ComponentModel;

namespace Pridaren.Dom.Editors
{
    /// <summary>The property descriptors of Dom objects, as the property grid shows them</summary>
    public static class DomTypeDescriptorInterface
    {
        /// <summary>Gets the descriptors of the object's type (see DomPropertyEditingContext)</summary>
        public static IList<PropertyDescriptor> GetPropertyDescriptors(DomObject domObject)
        {
            return DomPropertyEditingContext.GetPropertyDescriptors(domObject.Type);
        }
    }
}
