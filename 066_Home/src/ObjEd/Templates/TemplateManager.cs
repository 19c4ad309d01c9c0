using System.Collections.Generic;
using Pridaren.Dom;

namespace Home.Object.Templates
{
    /// <summary>
    /// An object's template is the schema of its component types: an object is out of date when
    /// one of its components lacks a member that its type now defines.
    /// </summary>
    public static class TemplateManager
    {
        public static bool RequiresUpdate(IObjectDef obj)
        {
            return obj != null && MissingMembers(obj).Count > 0;
        }

        /// <summary>
        /// Adds each missing member with its bag, list or schema default; true when one was added.
        /// </summary>
        public static bool UpdateObjectFromTemplate(IObjectDef obj)
        {
            if (obj == null)
            {
                return false;
            }
            List<KeyValuePair<ObjectComponent, DomMetaElement>> missing = MissingMembers(obj);
            foreach (KeyValuePair<ObjectComponent, DomMetaElement> member in missing)
            {
                ((ObjectDef)obj).AddMissingMember(member.Key, member.Value);
            }
            return missing.Count > 0;
        }

        private static List<KeyValuePair<ObjectComponent, DomMetaElement>> MissingMembers(IObjectDef obj)
        {
            List<KeyValuePair<ObjectComponent, DomMetaElement>> missing = new List<KeyValuePair<ObjectComponent, DomMetaElement>>();
            foreach (ObjectComponent component in obj.Components.Values)
            {
                ComponentDefinition definition = ObjectManager.Instance.GetComponentDefinition(component.Type);
                foreach (DomMetaElement member in definition.ComplexType.Children)
                {
                    if (!component.GetData().ContainsKey(member.Name))
                    {
                        missing.Add(new KeyValuePair<ObjectComponent, DomMetaElement>(component, member));
                    }
                }
            }
            return missing;
        }
    }
}
