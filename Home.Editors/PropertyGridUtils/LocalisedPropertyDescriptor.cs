/*
 * Wraps one property descriptor so a grid shows localised texts while every value operation goes
 * to the wrapped descriptor. The texts are localised again on each read and are not cached.
 */
using System;
using System.ComponentModel;

namespace Home.Editors.PropertyGridUtils
{
    /// <summary>
    /// One property of a LocalisedObject: the texts come from the localiser, the value from the
    /// wrapped object.
    /// </summary>
    public class LocalisedPropertyDescriptor : PropertyDescriptor
    {
        private PropertyDescriptor _inner;
        private object _target;
        private IPropertyDescriptionLocaliser _localiser;

        /// <summary>
        /// base(inner) takes the inner descriptor's name and attributes. _target is the object that
        /// every value operation uses.
        /// </summary>
        public LocalisedPropertyDescriptor(PropertyDescriptor inner, object target, IPropertyDescriptionLocaliser localiser)
            : base(inner)
        {
            _inner = inner;
            _target = target;
            _localiser = localiser;
        }

        /// <summary>
        /// Each read passes the inner descriptor's token to Localise as it stands, so a null
        /// description or category reaches the localiser too.
        /// </summary>
        public override string DisplayName { get { return _localiser.Localise(_inner.DisplayName); } }
        public override string Description { get { return _localiser.Localise(_inner.Description); } }
        public override string Category { get { return _localiser.Localise(_inner.Category); } }

        public override Type ComponentType { get { return _inner.ComponentType; } }
        public override bool IsReadOnly { get { return _inner.IsReadOnly; } }
        public override Type PropertyType { get { return _inner.PropertyType; } }
        public override bool CanResetValue(object component) { return _inner.CanResetValue(_target); }
        /// <summary>
        /// The component argument is ignored. The grid passes the LocalisedObject, which is its
        /// property owner, so values are read from and written to _target instead.
        /// </summary>
        public override object GetValue(object component) { return _inner.GetValue(_target); }
        public override void ResetValue(object component) { _inner.ResetValue(_target); }
        public override void SetValue(object component, object value) { _inner.SetValue(_target, value); }
        public override bool ShouldSerializeValue(object component) { return _inner.ShouldSerializeValue(_target); }
    }
}
