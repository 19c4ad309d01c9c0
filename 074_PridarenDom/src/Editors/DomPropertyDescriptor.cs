using System;
using System.ComponentModel;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Base of the property descriptors that show a Dom object's data in a property grid (an
    /// attribute, the value, a child or a list of children). The component is the edited Dom
    /// object; GetDomObject finds the object that holds the data, following Path.</summary>
    public abstract class DomPropertyDescriptor : PropertyDescriptor
    {
        protected DomPropertyDescriptor(string name, Type propertyType, string category, string description,
            bool isReadOnly, object editor, TypeConverter typeConverter)
            : base(name, new Attribute[] { new CategoryAttribute(category ?? string.Empty), new DescriptionAttribute(description ?? string.Empty) })
        {
            m_propertyType = propertyType;
            m_isReadOnly = isReadOnly;
            m_editor = editor;
            m_converter = typeConverter;
        }

        /// <summary>Gets the child elements followed from the edited object to the object holding the data (empty: the object itself)</summary>
        public virtual DomMetaElement[] Path
        {
            get { return s_emptyPath; }
        }

        /// <summary>Gets the Dom object that holds the data for the component, or null</summary>
        public virtual DomObject GetDomObject(object component)
        {
            return DomObjectInterface.GetInternalObject(component);
        }

        public override Type ComponentType
        {
            get { return typeof(DomObject); }
        }

        public override Type PropertyType
        {
            get { return m_propertyType; }
        }

        public override bool IsReadOnly
        {
            get { return m_isReadOnly; }
        }

        public override TypeConverter Converter
        {
            get { return m_converter ?? base.Converter; }
        }

        public override object GetEditor(Type editorBaseType)
        {
            return m_editor != null && editorBaseType.IsInstanceOfType(m_editor) ? m_editor : base.GetEditor(editorBaseType);
        }

        public override bool ShouldSerializeValue(object component)
        {
            return CanResetValue(component);
        }

        public override bool Equals(object obj)
        {
            DomPropertyDescriptor other = obj as DomPropertyDescriptor;
            return other != null && other.GetType() == GetType() && other.Name == Name && other.m_propertyType == m_propertyType;
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode() ^ m_propertyType.GetHashCode();
        }

        /// <summary>Gets the object that GetDomObject last found for the component, if it was asked for that component</summary>
        protected bool GetCachedDomObject(object component, out DomObject result)
        {
            if (m_cachedComponent != null && ReferenceEquals(m_cachedComponent.Target, component))
            {
                result = m_cachedResult;
                return true;
            }
            result = null;
            return false;
        }

        /// <summary>Remembers the object found for the component</summary>
        protected void SetCachedDomObject(object component, DomObject result)
        {
            m_cachedComponent = new WeakReference(component);
            m_cachedResult = result;
        }

        private readonly Type m_propertyType;
        private readonly bool m_isReadOnly;
        private readonly object m_editor;
        private readonly TypeConverter m_converter;
        private WeakReference m_cachedComponent;
        private DomObject m_cachedResult;
        private static readonly DomMetaElement[] s_emptyPath = new DomMetaElement[0];
    }

    /// <summary>Base of the descriptors of data of a simple type (attributes and values)</summary>
    public abstract class SimpleTypePropertyDescriptor : DomPropertyDescriptor
    {
        protected SimpleTypePropertyDescriptor(string name, DomSimpleType type, string category, string description, bool isReadOnly)
            : this(name, type, category, description, isReadOnly, null, null)
        {
        }

        protected SimpleTypePropertyDescriptor(string name, DomSimpleType type, string category, string description, bool isReadOnly, object editor)
            : this(name, type, category, description, isReadOnly, editor, null)
        {
        }

        protected SimpleTypePropertyDescriptor(string name, DomSimpleType type, string category, string description,
            bool isReadOnly, object editor, TypeConverter typeConverter)
            : base(name, type.Type, category, description, isReadOnly, editor, typeConverter)
        {
            m_type = type;
        }

        /// <summary>Gets the simple type of the data</summary>
        public DomSimpleType Type
        {
            get { return m_type; }
        }

        private readonly DomSimpleType m_type;
    }

    /// <summary>Shows an attribute of the edited object</summary>
    public class AttributePropertyDescriptor : SimpleTypePropertyDescriptor
    {
        public AttributePropertyDescriptor(string name, DomMetaAttribute metaAttribute, string category, string description,
            bool isReadOnly, object editor, TypeConverter typeConverter)
            : base(name, metaAttribute.Type, category, description, isReadOnly, editor, typeConverter)
        {
            m_metaAttribute = metaAttribute;
        }

        /// <summary>Gets the attribute shown</summary>
        public DomMetaAttribute MetaAttribute
        {
            get { return m_metaAttribute; }
        }

        public override DomObject GetDomObject(object component)
        {
            DomObject domObject = base.GetDomObject(component);
            return domObject != null && domObject.TryGetClassMetaAttribute(m_metaAttribute) != null ? domObject : null;
        }

        public override object GetValue(object component)
        {
            DomObject domObject = GetDomObject(component);
            return domObject != null ? domObject.GetAttribute(m_metaAttribute) : m_metaAttribute.DefaultValue;
        }

        public override void SetValue(object component, object value)
        {
            DomObject domObject = GetDomObject(component);
            if (domObject != null)
                domObject.SetAttribute(m_metaAttribute, value);
        }

        public override bool CanResetValue(object component)
        {
            DomObject domObject = GetDomObject(component);
            return !IsReadOnly && domObject != null && !domObject.IsAttributeSetToDefault(m_metaAttribute);
        }

        public override void ResetValue(object component)
        {
            DomObject domObject = GetDomObject(component);
            if (domObject != null)
                domObject.SetAttribute(m_metaAttribute, null);   // no local value: the default again
        }

        public override bool Equals(object obj)
        {
            AttributePropertyDescriptor other = obj as AttributePropertyDescriptor;
            return other != null && other.m_metaAttribute == m_metaAttribute;
        }

        public override int GetHashCode()
        {
            return m_metaAttribute.GetHashCode();
        }

        private readonly DomMetaAttribute m_metaAttribute;
    }
}
