using System;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Common Dom Annotations for editors and property editing</summary>
    public static class Annotations
    {
        public const String TypeElement = "pridaren.dom.editors";
        public const String ValueElement = "pridaren.dom.editors.value";
        public const String AttributeElement = "pridaren.dom.editors.attribute";
        public const String ElementElement = "pridaren.dom.editors.element";
        public const String ElementCollectionElement = "pridaren.dom.editors.elementCollection";
        public const String ChildElement = "pridaren.dom.editors.child";
        public const String NameAttribute = "name";
        public const String DisplayNameAttribute = "displayName";
        public const String ImageAttribute = "image";
        public const String HierarchicalAttribute = "hierarchical";
        public const String MenuTextAttribute = "menuText";
        public const String CategoryAttribute = "category";
        public const String DescriptionAttribute = "description";
        public const String ReadOnlyAttribute = "readOnly";
        public const String EditorAttribute = "editor";
        public const String ConverterAttribute = "converter";

        /// <summary>
        /// Gets the NameAttribute of a Type Annotation</summary>
        /// <param name="type">The DomComplexType to inspect for the Annotation</param>
        /// <returns>The string name of the attribute</returns>
        public static String GetNameAttribute(DomComplexType type)
        {
            // The name, category and image lookups use FindAnnotation, while menu text and
            // description use FindAnnotationLocal, so these two groups may resolve differently for
            // the same type.
            return type.FindAnnotation(TypeElement, NameAttribute);
        }

        /// <summary>
        /// Gets the MenuText for the type, from a type annotation</summary>
        /// <param name="type">The DomComplexType to inspect for the Annotation</param>
        /// <returns>The menu text</returns>
        public static String GetMenuText(DomComplexType type)
        {
            // Menu text is read with the local lookup, unlike the name, category and image
            // lookups.
            return type.FindAnnotationLocal(TypeElement, MenuTextAttribute);
        }

        /// <summary>
        /// Gets the Description for the type, from a type annotation</summary>
        /// <param name="type">The DomComplexType to inspect for the Annotation</param>
        /// <returns>The description text</returns>
        public static String GetDescription(this DomComplexType type)
        {
            return type.FindAnnotationLocal(TypeElement, DescriptionAttribute);
        }

        /// <summary>
        /// Gets the Category for the type, from a type annotation</summary>
        /// <param name="type">The DomComplexType to inspect for the Annotation</param>
        /// <returns>The category text</returns>
        public static String GetCategory(DomComplexType type)
        {
            return type.FindAnnotation(TypeElement, CategoryAttribute);
        }

        /// <summary>
        /// Gets the image for this type, from a type annotation</summary>
        /// <param name="type">The DomComplexType to inspect for the Annotation</param>
        /// <returns>The image name as an object</returns>
        public static String GetImageName(DomComplexType type)
        {
            return type.FindAnnotation(TypeElement, ImageAttribute);
        }

        /// <summary>
        /// Delegate type to set the name of a new domObject the first time it is in a hierachical tree.</summary>
        /// <param name="domObject">The DomObject who's name will be set</param>
        public delegate void SetDomObjectName(DomObject domObject);

        /// <summary>
        /// This method sets the name of a DomObject from its description, used for new objects.
        /// This method looks in the meta data for name and description attribute, only if they exist.
        /// (Actually the name attribute is the key for the properties, so it has to exist for the program to work). 
        /// It then takes the description and sets it into the name attribute of the domObject.</summary>
        /// <param name="domObject"></param>
        private static void SetNameToDescription(DomObject domObject)
        {
            DomComplexType type = domObject.Type;

            // The name annotation gives the attribute to write into, and the description gives the
            // value to write.
            String name = GetNameAttribute(type);
            String description = GetDescription(type);
            // If either annotation is absent, the object is left unchanged and no exception is
            // raised.
            if (name != null && description != null)
            {
                domObject.SetAttribute(name, description);
            }
        }

        /// <summary>
        /// This is a public, writable static field, so a host can swap in its own naming delegate;
        /// the swap affects every caller.
        /// </summary>
        public static SetDomObjectName SetDefaultName = SetNameToDescription;
    }
}
