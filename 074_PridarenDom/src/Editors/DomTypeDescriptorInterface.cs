using System.Collections.Generic;
using System.ComponentModel;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// The property descriptors of Dom objects, as the property grid shows them. A type can have
    /// its own rows: a subclass registered for it (DomInterfaceRegistry) gives them.</summary>
    public abstract class DomTypeDescriptorInterface : DomObjectInterface, IEditableProperties
    {
        /// <summary>Gets the rows of this interface's object</summary>
        public abstract IEnumerable<PropertyDescriptor> GetPropertyDescriptors();

        /// <summary>Gets the descriptors of the object: those of its registered subclass, else those of its type (see DomPropertyEditingContext)</summary>
        public static IList<PropertyDescriptor> GetPropertyDescriptors(DomObject domObject)
        {
            DomTypeDescriptorInterface custom = domObject.CreateInterface<DomTypeDescriptorInterface>();
            if (custom != null)
                return new List<PropertyDescriptor>(custom.GetPropertyDescriptors());
            return DomPropertyEditingContext.GetPropertyDescriptors(domObject.Type);
        }
    }
}
