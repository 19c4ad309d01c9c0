/*
 * Fills the static fields of an interface class T from schema metadata and creates T instances
 * attached to DomObjects. The static constructor runs once per closed type T. It first reads the
 * stateless flag from T's DomObjectInterfaceAttribute, then assigns each tagged static field from
 * DomSchemaRegistry and keeps the first complex type as Type. Create reuses the instance cached on
 * the DomObject under s_id unless T is stateless; otherwise it builds, attaches, caches and
 * initializes a new T. All this state is static, so every creator for the same T shares it.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Xml;

using Pridaren.Dom.Internal;

namespace Pridaren.Dom
{
    /// <summary>Base type factory that creates instances of concrete types that share a common base class
    /// or interface</summary> 
    /// <typeparam name="T">PlugIn type</typeparam>
    public class DomInterfaceTypeCreator<T> : DomInterfaceCreator where T : DomObjectInterface, new()
    {
        /// <summary>
        /// Reads only the first DomComplexTypeAttribute declared directly on the member and returns
        /// null when there is none, so the caller falls through to the meta attribute and meta
        /// element checks. A Mandatory attribute also sets s_mandatory, which is never cleared
        /// afterwards.
        /// </summary>
        private static DomComplexType GetComplexType( MemberInfo memberInfo )
        {
            DomComplexType result = null;
            object[] attrs = memberInfo.GetCustomAttributes( typeof(DomComplexTypeAttribute), false );
            if ( attrs.Length > 0 )
            {
                DomComplexTypeAttribute attr = (DomComplexTypeAttribute)attrs[0];
                result = GetComplexType( attr.Name, attr.Namespace, attr.Descendant );
                if (attr.Mandatory)
                {
                    // s_stateless is already known here because SetTypeMetadata reads the class
                    // attribute before it scans any field; reversing that order would let a
                    // Stateless and Mandatory pair through.
                    if (s_stateless)
                    {
                        throw new InvalidOperationException("Interface can't be both Stateless and Mandatory");
                    }
                    s_mandatory = attr.Mandatory;
                }
            }
            return result;
        }

        private static DomMetaAttribute GetMetaAttribute( MemberInfo memberInfo )
        {
            DomMetaAttribute result = null;
            object[] attrs = memberInfo.GetCustomAttributes(typeof(DomMetaAttributeAttribute), false);
            if (attrs.Length > 0)
            {
                DomMetaAttributeAttribute attr = (DomMetaAttributeAttribute)attrs[0];
              
                DomComplexType typeType = GetComplexType(attr.TypeName, attr.TypeNamespace, attr.Descendant);
                result = typeType.GetAttribute(attr.Name);
            }
            return result;
        }

        private static DomMetaElement GetMetaElement(MemberInfo memberInfo)
        {
            DomMetaElement result = null;
            object[] attrs = memberInfo.GetCustomAttributes(typeof(DomMetaElementAttribute), false);
            if (attrs.Length > 0)
            {
                DomMetaElementAttribute attr = (DomMetaElementAttribute)attrs[0];
                DomComplexType typeType = GetComplexType(attr.TypeName, attr.TypeNamespace, attr.Descendant);
                result = typeType.GetChild(attr.Name);
            }
            return result;
        }

        /// <summary>
        /// Throws instead of returning null for an unknown type name or descendant path, so a bad
        /// attribute makes the static constructor fail and the first use of T raise a
        /// TypeInitializationException. With a descendant path, the result is the type of that
        /// descendant element instead of the named type.
        /// </summary>
        private static DomComplexType GetComplexType(string typeName, string typeNamespace, string descendant)
        {
            DomComplexType result = DomSchemaRegistry.GetComplexType(new XmlQualifiedName(typeName, typeNamespace));
            if (result == null)
            {
                throw new InvalidOperationException("Invalid type name");
            }

            if (descendant != null)
            {
                DomMetaElement meta = result.GetDescendant(descendant);
                if (meta == null)
                {
                    throw new InvalidOperationException("Invalid descendant path");
                }
                result = meta.Type;
            }
            return result;
        }

        private static void SetTypeMetadata()
        {
            // determine whether stateless
            Type dpiType = typeof(T);
            object[] attrArray = dpiType.GetCustomAttributes(typeof(DomObjectInterfaceAttribute), false);
            if (attrArray.Length > 0)
            {
                DomObjectInterfaceAttribute diAttr = attrArray[0] as DomObjectInterfaceAttribute;
                s_stateless = diAttr.Stateless;
            }

            // load up static metadata
            FieldInfo[] fields = dpiType.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            // Each field gets at most one value, checked as complex type, then meta attribute,
            // then meta element; continue skips the remaining checks once one matches. SetValue
            // ignores its target argument for static fields.
            foreach (FieldInfo fi in fields)
            {
                DomComplexType complexType = GetComplexType(fi);
                if (complexType != null)
                {
                    fi.SetValue(dpiType, complexType);
                    // Later complex-type fields are still assigned but leave s_type unchanged.
                    if (s_type == null)
                    {
                        // The first complex type field will be the DomComplexType of the
                        // underlying DomObject.
                        s_type = complexType;
                    }
                    continue;
                }

                DomMetaAttribute metaAttribute = GetMetaAttribute(fi);
                if (metaAttribute != null)
                {
                    fi.SetValue(dpiType, metaAttribute);
                    continue;
                }

                DomMetaElement metaElement = GetMetaElement(fi);
                if (metaElement != null)
                {
                    fi.SetValue(dpiType, metaElement);
                    continue;
                }
            }
        }

        static DomInterfaceTypeCreator()
        {
            SetTypeMetadata();
            
            // Stateless types get no id, so s_id stays 0 and Create never touches the per-object
            // cache for them.
            if ( !s_stateless )
            {
                s_id = DomObjectListener.GetId(typeof(T));
            }
        }

        /// <summary>Gets a collection of types supported by this factory</summary>
        public override ICollection<Type> Types
        {
            // Holds exactly T, so the registry's IsAssignableFrom test matches this creator when
            // the requested type is T or a class or interface that T derives from or implements.
            get { return new Type[] { typeof(T) }; }
        }

        /// <summary>Gets whether this is a mandatory instance</summary>
        public override bool IsMandatory
        {
            get { return s_mandatory; }
        }

        /// <summary>Creates a plugIn of the type corresponding to the Factory instance</summary> 
        /// <param name="domObject">DomObject</param>
        /// <param name="type">Type of plugIn to create</param>
        /// <returns>PlugIn or null if cannot be created</returns>
        public override DomObjectInterface Create(DomObject domObject, Type type)
        {
            // check if already cached...
            DomObjectInterface objInterface;
            // The type argument is never read; CreateMandatoryInterfaces passes null, and the
            // result is still a T.
            if (!s_stateless)
            {
                objInterface = domObject.GetCachedInterface(s_id);
                if (objInterface != null)
                {
                    return objInterface;
                }
            }

            // ...otherwise must create DomObjectInterface instance
            objInterface = new T();

            // When Attach returns false the new instance is dropped and null is returned, so
            // FindInterface moves on to the next creator. The instance is cached before
            // OnAfterAttach runs.
            if (objInterface.Attach(domObject) == true)
            {
                if (!s_stateless)
                {
                    // cache the object interface
                    domObject.CacheListener(objInterface, s_id);
                }

                // call post-registration method
                objInterface.OnAfterAttach();

                return objInterface;
            }
            return null;
        }

        /// <summary>Type code of wrapped DomObject's DomComplexType.</summary>
        internal static DomComplexType Type
        {
            // Null when T has no complex-type field, which makes RegisterInterface<T>() throw.
            get { return s_type; }
        }

        private static int s_id;
        private static DomComplexType s_type;
        private static bool s_stateless;
        private static bool s_mandatory;
    }
}
