using System;
using System.ComponentModel;

namespace Home.Editors.PropertyGridUtils
{
    /// <summary>
    /// Shows an object in a PropertyGrid with its property names, descriptions and categories
    /// passed through a localiser: propertyGrid.SelectedObject = new LocalisedObject(obj, localiser).
    /// </summary>
    public class LocalisedObject : CustomTypeDescriptor
    {
        private object _target;
        private IPropertyDescriptionLocaliser _localiser;

        public LocalisedObject(object target, IPropertyDescriptionLocaliser localiser)
            : base(TypeDescriptor.GetProvider(target).GetTypeDescriptor(target))
        {
            _target = target;
            _localiser = localiser;
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(_target, attributes);
            PropertyDescriptor[] localised = new PropertyDescriptor[properties.Count];
            for (int i = 0; i < properties.Count; i++)
                localised[i] = new LocalisedPropertyDescriptor(properties[i], _target, _localiser);
            return new PropertyDescriptorCollection(localised);
        }

        /// <summary>
        /// The grid keeps this wrapper as the owner (its properties reach the target), so a
        /// refresh after an edit still shows localised texts.
        /// </summary>
        public override object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }
    }
}
