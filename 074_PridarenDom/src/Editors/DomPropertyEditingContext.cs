/*
 * Builds the property grid's properties for a selection of Dom objects from their types' schema
 * annotations. GetPropertyDescriptors makes each type's descriptors once through
 * CreatePropertyDescriptors and caches them in a static dictionary under a lock. GetProperties
 * keeps only the descriptors that every selected object's type also has. CreatePropertyDescriptors
 * reads the four annotation kinds in turn; GetPath follows colon-separated child names, and Create
 * makes editors and converters from a type name. Edits go through DoLogicalCommand, which uses the
 * context's recorder when there is a context and otherwise runs the command directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Xml;
using Pridaren.Editors.PropertyEditing;
using Sce.Atf;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// The properties a property grid shows for selected Dom objects. Each type's properties come
    /// from its schema annotations: pridaren.dom.editors.attribute (an attribute),
    /// pridaren.dom.editors.value (the object's own value), pridaren.dom.editors.element (a child,
    /// or its value) and pridaren.dom.editors.elementCollection (a list of children), each with
    /// name, displayName, category, description, readOnly, editor and converter. A type without
    /// such annotations shows all its attributes. Changes run as one undoable step of the
    /// document's context.</summary>
    public class DomPropertyEditingContext : PropertyEditingContext
    {
        public DomPropertyEditingContext(DomObject[] selection, DomEditorContext context)
            : base(selection)
        {
            // A null selection becomes an empty array, so GetProperties then returns an empty
            // collection.
            m_domObjects = selection ?? new DomObject[0];
            m_context = context;
        }

        /// <summary>Gets the document context the changes are recorded in; may be null</summary>
        public DomEditorContext EditorContext
        {
            get { return m_context; }
        }

        public override void DoLogicalCommand(ThreadStart command, string commandName)
        {
            // Without a context the command runs at once and is not recorded for undo.
            if (m_context != null)
                m_context.Recorder.DoLogicalCommand(command, commandName);
            else
                command();
        }

        /// <summary>Gets the descriptors that every selected object's type has</summary>
        public override PropertyDescriptorCollection GetProperties()
        {
            List<PropertyDescriptor> common = null;
            foreach (DomObject domObject in m_domObjects)
            {
                List<PropertyDescriptor> descriptors = GetPropertyDescriptors(domObject.Type);
                if (common == null)
                    common = new List<PropertyDescriptor>(descriptors);
                else
                    common.RemoveAll(descriptor => !descriptors.Contains(descriptor));
            }
            return new PropertyDescriptorCollection((common ?? new List<PropertyDescriptor>()).ToArray());
        }

        /// <summary>Gets the property descriptors of a type (made once per type)</summary>
        public static List<PropertyDescriptor> GetPropertyDescriptors(DomComplexType type)
        {
            List<PropertyDescriptor> descriptors;
            // The lock makes the check, the creation and the insertion one step, so concurrent
            // callers build each type's list only once.
            lock (s_descriptors)
            {
                if (!s_descriptors.TryGetValue(type, out descriptors))
                {
                    descriptors = CreatePropertyDescriptors(type);
                    s_descriptors.Add(type, descriptors);
                }
            }
            return descriptors;
        }

        private static List<PropertyDescriptor> CreatePropertyDescriptors(DomComplexType type)
        {
            var descriptors = new List<PropertyDescriptor>();
            // Set by any annotation, even one whose name does not resolve; such a type shows only
            // the resolved properties, not every attribute.
            bool annotated = false;
            foreach (XmlNode annotation in type.FindAnnotations(Annotations.AttributeElement))
            {
                annotated = true;
                // An annotation naming no attribute of the type is skipped.
                DomMetaAttribute attribute = type.GetAttribute(Get(annotation, Annotations.NameAttribute));
                if (attribute != null)
                {
                    descriptors.Add(new AttributePropertyDescriptor(DisplayName(annotation), attribute, Get(annotation, Annotations.CategoryAttribute),
                        Get(annotation, Annotations.DescriptionAttribute), IsReadOnly(annotation), CreateEditor(annotation), CreateConverter(annotation)));
                }
            }
            foreach (XmlNode annotation in type.FindAnnotations(Annotations.ValueElement))
            {
                annotated = true;
                // A value annotation is ignored when the type has no value; without a display name
                // or name, the type's local name is used.
                if (type.ValueType != null)
                {
                    descriptors.Add(new ValuePropertyDescriptor(DisplayName(annotation) ?? type.Name.Name, type.ValueType, Get(annotation, Annotations.CategoryAttribute),
                        Get(annotation, Annotations.DescriptionAttribute), IsReadOnly(annotation), CreateEditor(annotation), CreateConverter(annotation)));
                }
            }
            foreach (XmlNode annotation in type.FindAnnotations(Annotations.ElementElement))
            {
                annotated = true;
                // Null when the name is missing or any step of it is not a child; such an
                // annotation is skipped.
                DomMetaElement[] path = GetPath(type, Get(annotation, Annotations.NameAttribute));
                if (path == null)
                    continue;
                DomMetaElement element = path[path.Length - 1];
                // The last element decides: a child with a value gets a descriptor over the whole
                // path, any other child one over the last element only.
                if (element.Type.ValueType != null)
                {
                    descriptors.Add(new ChildValuePropertyDescriptor(DisplayName(annotation), path, Get(annotation, Annotations.CategoryAttribute),
                        Get(annotation, Annotations.DescriptionAttribute), IsReadOnly(annotation), CreateEditor(annotation), CreateConverter(annotation)));
                }
                else
                {
                    descriptors.Add(new ChildPropertyDescriptor(DisplayName(annotation), element, Get(annotation, Annotations.CategoryAttribute),
                        Get(annotation, Annotations.DescriptionAttribute), IsReadOnly(annotation), CreateEditor(annotation), CreateConverter(annotation)));
                }
            }
            foreach (XmlNode annotation in type.FindAnnotations(Annotations.ElementCollectionElement))
            {
                annotated = true;
                DomMetaElement[] path = GetPath(type, Get(annotation, Annotations.NameAttribute));
                if (path != null)
                {
                    descriptors.Add(new ChildCollectionPropertyDescriptor(DisplayName(annotation), path, Get(annotation, Annotations.CategoryAttribute),
                        Get(annotation, Annotations.DescriptionAttribute), IsReadOnly(annotation), CreateEditor(annotation), CreateConverter(annotation)));
                }
            }
            if (!annotated)
            {
                // Unannotated types show every attribute under its own name, with no category and
                // editable.
                foreach (DomMetaAttribute attribute in type.Attributes)
                    descriptors.Add(new AttributePropertyDescriptor(attribute.Name, attribute, null, null, false, null, null));
            }
            return descriptors;
        }

        // "a:b" is child a, then its child b
        private static DomMetaElement[] GetPath(DomComplexType type, string names)
        {
            if (names == null)
                return null;
            var path = new List<DomMetaElement>();
            // Each name is looked up in the type of the previous child; "a:b" gives [a, b], and an
            // unknown name makes the whole path null.
            foreach (string name in names.Split(':'))
            {
                DomMetaElement element = type.GetChild(name);
                if (element == null)
                    return null;
                path.Add(element);
                type = element.Type;
            }
            return path.ToArray();
        }

        private static string Get(XmlNode annotation, string attributeName)
        {
            XmlAttribute attribute = annotation.Attributes[attributeName];
            return attribute != null ? attribute.Value : null;
        }

        private static string DisplayName(XmlNode annotation)
        {
            // Falls back to the name; null when neither is given.
            return Get(annotation, Annotations.DisplayNameAttribute) ?? Get(annotation, Annotations.NameAttribute);
        }

        private static bool IsReadOnly(XmlNode annotation)
        {
            // Only "true", in any letter case, makes a property read-only; any other value or none
            // leaves it editable.
            return string.Equals(Get(annotation, Annotations.ReadOnlyAttribute), "true", StringComparison.OrdinalIgnoreCase);
        }

        private static object CreateEditor(XmlNode annotation)
        {
            return Create(Get(annotation, Annotations.EditorAttribute));
        }

        private static TypeConverter CreateConverter(XmlNode annotation)
        {
            // An object that is not a TypeConverter gives null, so the descriptor uses the
            // property type's default converter.
            return Create(Get(annotation, Annotations.ConverterAttribute)) as TypeConverter;
        }

        // "Type.Name:param1:param2": an instance of the type, its parameters given through IAnnotatedParams
        private static object Create(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            string[] parts = text.Split(':');
            // Type.GetType resolves a name without an assembly only in the calling assembly and
            // mscorlib, so the loop then tries every loaded assembly and takes the first match.
            Type type = Type.GetType(parts[0].Trim());
            if (type == null)
            {
                foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = assembly.GetType(parts[0].Trim());
                    if (type != null)
                        break;
                }
            }
            // An unknown type name gives no editor or converter.
            if (type == null)
                return null;
            // The type must have a public parameterless constructor.
            object instance = Activator.CreateInstance(type);
            IAnnotatedParams annotated = instance as IAnnotatedParams;
            if (annotated != null)
            {
                // Example: "N.T:1:x" splits into [N.T, 1, x], and the instance receives [1, x];
                // instances without IAnnotatedParams get no parameters.
                string[] parameters = new string[parts.Length - 1];
                Array.Copy(parts, 1, parameters, 0, parameters.Length);
                annotated.Initialize(parameters);
            }
            return instance;
        }

        private readonly DomObject[] m_domObjects;
        private readonly DomEditorContext m_context;
        /// <summary>
        /// Descriptors per type, kept for the life of the process and guarded by locking on the
        /// dictionary.
        /// </summary>
        private static readonly Dictionary<DomComplexType, List<PropertyDescriptor>> s_descriptors = new Dictionary<DomComplexType, List<PropertyDescriptor>>();
    }
}
