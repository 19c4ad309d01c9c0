/*
 * Turns DOM elements of the object schema into runtime data through IComponentDataType. A vector
 * element hands back its stored value. A list or bag element builds an ObjectList or ObjectBag and
 * fills it by asking each child DOM object for its own IComponentDataType, so nested lists and
 * bags are built recursively. Children without that interface are skipped. Utils walks a complex
 * type's chain of base types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pridaren.Dom;

namespace Home.Object.Dom.Types
{
    public class ComponentDataTypeVector : DomObjectInterface, IComponentDataType
    {
        [DomComplexType("vector", "http://home.scedev.net/schema/object")]
        public static DomComplexType Type;

        /// <summary>
        /// Returns the DOM object's stored value unchanged, while PrepareData goes the other way
        /// and turns a Vec3F into its array form.
        /// </summary>
        public object GetData(IParentable parent)
        {
            return InternalObject.Value;
        }

        public object PrepareData(object data)
        {
            // Anything that is not a Vec3F, including null, makes this cast or the call after it
            // throw.
            return ((Pridaren.VectorMath.Vec3F)data).ToArray();
        }
    }

    public class ComponentDataTypeList : DomObjectInterface, IComponentDataType
    {
        [DomComplexType("list", "http://home.scedev.net/schema/object")]
        public static DomComplexType Type;

        public object GetData(IParentable parent)
        {
            IEnumerable<DomObject> children = GetChildren();
            // The item name comes from the first child declared in the element's schema type
            // rather than from the actual children, and the annotations are built from the same
            // type.
            ObjectList ret = new ObjectList(InternalObject.MetaElement.Name, InternalObject.MetaElement.Type.Children[0].Name, parent, new ObjectAnnotations(InternalObject.MetaElement.Type));
            // Children are added between BeginLoad and EndLoad, the same bracket the bag uses.
            ret.BeginLoad();
            foreach (DomObject o in children)
            {
                IComponentDataType child = o.CreateInterface<IComponentDataType>();
                if (child != null)
                {
                    // Each child gets the list as its parent, so nested containers link back up
                    // through the items they build.
                    ret.Add(child.GetData(ret));
                }
            }
            ret.EndLoad();
            return ret;
        }

        public object PrepareData(object data)
        {
            throw new SystemException("Method not used");
        }
    }

    public class ComponentDataTypeBag : DomObjectInterface, IComponentDataType
    {
        [DomComplexType("bag", "http://home.scedev.net/schema/object")]
        public static DomComplexType Type;

        public object GetData(IParentable parent)
        {
            IEnumerable<DomObject> children = GetChildren();
            ObjectBag ret = new ObjectBag(InternalObject.MetaElement.Name, parent, new ObjectAnnotations(InternalObject.MetaElement.Type));
            ret.BeginLoad();
            foreach (DomObject o in children)
            {
                IComponentDataType child = o.CreateInterface<IComponentDataType>();
                if (child != null)
                {
                    // Bag entries are keyed by each child's own element name, whereas list entries
                    // are added without a name.
                    ret.Add(o.MetaElement.Name, child.GetData(ret));
                }
            }
            ret.EndLoad();
            return ret;
        }

        public object PrepareData(object data)
        {
            throw new SystemException("Method not used");
        }
    }
    /// <summary>
    /// Helper class for working with the base types of DOM complex types.
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// Gets the base type of an element. For example, for the element instance_ref it will return the type "object"
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static DomComplexType GetBaseType(DomComplexType type)
        {
            DomComplexType DomType = type;
            // Climbs until the current type's base is BaseOfAllTypes; for a chain A -> B -> C ->
            // BaseOfAllTypes, starting at A returns C.
            while (DomType.BaseType != DomComplexType.BaseOfAllTypes)
            {
                DomType = DomType.BaseType;
            }
            return DomType;
        }

        /// <summary>
        /// Gets the name of the base type of an element
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetBaseTypeName(DomComplexType type)
        {
            DomComplexType DomType = GetBaseType(type);
            return DomType.Name.Name;
        }
    }
}
