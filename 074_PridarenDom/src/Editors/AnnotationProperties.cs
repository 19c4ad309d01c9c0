using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Pridaren.Dom.Editors
{
    /// <summary>DOM per-object annotation for property support: the properties that the type's
    /// pridaren.dom.editors.attribute/value/element/elementCollection annotations name</summary>
    [DomObjectInterface(Stateless = true)]
    public class AnnotationProperties : DomObjectInterface
    {
        /// <summary>
        /// Returns whether this interface can attach itself to the DomObject based on the DomObject's meta type</summary>
        /// <param name="domObject">DomObject to check if interface can be attached to</param>
        /// <returns>Whether the type has property annotations</returns>
        protected override bool CanAttach(DomObject domObject)
        {
            return s_propertyElements.Any(element => domObject.Type.FindAnnotations(element).Any());
        }

        /// <summary>Gets the descriptors of the annotated properties (see DomPropertyEditingContext)</summary>
        public IEnumerable<PropertyDescriptor> GetPropertyDescriptors()
        {
            return DomPropertyEditingContext.GetPropertyDescriptors(InternalObject.Type);
        }

        private static readonly string[] s_propertyElements =
        {
            Annotations.AttributeElement, Annotations.ValueElement, Annotations.ElementElement, Annotations.ElementCollectionElement
        };
    }
}
