/*
 * Exposes one property of a fixed owner object, found by reflection, as a PropertyDescriptor whose
 * reads and writes always go to that owner and ignore the component argument a grid passes. The
 * constructors find the property by name or from a lambda, attach Category and Description
 * attributes, and keep an optional UITypeEditor. GetEditor hands that editor out when the
 * requested base type fits. SetValue writes the value, then raises ValueChanged with the owner as
 * sender.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq.Expressions;
using System.Reflection;

namespace Pridaren.Editors.PropertyEditing
{
    /// <summary>
    /// A descriptor for a property of one given object: GetValue and SetValue work on that
    /// object whatever component they are handed, so settings and property grids can show
    /// properties of objects that are not the edited component.
    /// </summary>
    public class BoundPropertyDescriptor : PropertyDescriptor
    {
        public BoundPropertyDescriptor(object owner, string propertyName, string displayName, string category, string description)
            : this(owner, propertyName, displayName, category, description, null)
        {
        }

        public BoundPropertyDescriptor(object owner, string propertyName, string displayName, string category,
            string description, UITypeEditor editor)
            : base(propertyName, Attributes(category, description))
        {
            m_owner = owner;
            // Both public and non-public instance properties are searched. A name that matches
            // nothing throws ArgumentException here, at construction, rather than at the first
            // read.
            m_property = owner.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m_property == null)
                throw new ArgumentException(owner.GetType().Name + " has no property " + propertyName, "propertyName");
            m_displayName = displayName;
            m_editor = editor;
        }

        /// <summary>The property named by a lambda such as <c>() => GridX</c>.</summary>
        public BoundPropertyDescriptor(object owner, Expression<Func<object>> property, string displayName, string category,
            string description, UITypeEditor editor)
            : this(owner, MemberName(property), displayName, category, description, editor)
        {
        }

        /// <summary>
        /// When no display name is given, the grid shows the raw property name.
        /// </summary>
        public override string DisplayName { get { return m_displayName ?? Name; } }
        public override Type ComponentType { get { return m_owner.GetType(); } }
        public override Type PropertyType { get { return m_property.PropertyType; } }
        public override bool IsReadOnly { get { return !m_property.CanWrite; } }

        public override object GetValue(object component) { return m_property.GetValue(m_owner, null); }

        public override void SetValue(object component, object value)
        {
            m_property.SetValue(m_owner, value, null);
            // Listeners receive the owner as sender, not the component the grid passed in.
            OnValueChanged(m_owner, EventArgs.Empty);
        }

        /// <summary>
        /// Reset is never offered, and ShouldSerializeValue always returns true, so a grid treats
        /// every value as changed from its default.
        /// </summary>
        public override bool CanResetValue(object component) { return false; }
        public override void ResetValue(object component) { }
        public override bool ShouldSerializeValue(object component) { return true; }

        public override object GetEditor(Type editorBaseType)
        {
            // The stored editor is returned only for a base type it derives from, such as
            // UITypeEditor; any other request falls back to the base lookup.
            return m_editor != null && editorBaseType.IsInstanceOfType(m_editor) ? m_editor : base.GetEditor(editorBaseType);
        }

        private static Attribute[] Attributes(string category, string description)
        {
            // A null category or description becomes an empty string.
            return new Attribute[] { new CategoryAttribute(category ?? string.Empty), new DescriptionAttribute(description ?? string.Empty) };
        }

        private static string MemberName(Expression<Func<object>> property)
        {
            Expression body = property.Body;
            // For a value-type property, e.g. () => GridX returning an int, the body is wrapped in
            // a Convert to object; unwrapping it leaves the member access. Any other body shape
            // fails the cast below with InvalidCastException.
            var convert = body as UnaryExpression;
            if (convert != null)
                body = convert.Operand;
            return ((MemberExpression)body).Member.Name;
        }

        private readonly object m_owner;
        private readonly PropertyInfo m_property;
        private readonly string m_displayName;
        private readonly UITypeEditor m_editor;
    }
}
