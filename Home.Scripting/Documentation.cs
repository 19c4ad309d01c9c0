/*
 * Builds plain-text help from the HdkDocAttribute on registered types and their members. Overview
 * lists each assembly with its types, and Describe lists one type's documented members and their
 * documented parameters. Both read attributes through Doc, which looks only at the member itself,
 * and both format a type's line through DescriptionOf.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Home.Scripting.Attributes;

namespace Home.Scripting.Documentation
{
    /// <summary>
    /// Text documentation of the types a script console offers, read from their Hdk*Doc attributes.
    /// </summary>
    public class Documentation
    {
        /// <summary>
        /// Maps each assembly to the types shown for it. The dictionary is held as given, so later
        /// changes to it show in later calls.
        /// </summary>
        private readonly Dictionary<Assembly, List<Type>> m_types;

        public Documentation(Dictionary<Assembly, List<Type>> types)
        {
            m_types = types;
        }

        /// <summary>
        /// Each assembly's name, then its types with their class descriptions.
        /// </summary>
        public string Overview()
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<Assembly, List<Type>> entry in m_types)
            {
                text.AppendLine(entry.Key.GetName().Name);
                // Types are indented four spaces under their assembly's short name.
                foreach (Type type in entry.Value)
                    text.AppendLine("    " + type.FullName + DescriptionOf(type));
            }
            return text.ToString();
        }

        /// <summary>
        /// The type's description, then each documented public member and its documented parameters.
        /// </summary>
        public string Describe(Type type)
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine(type.FullName + DescriptionOf(type));
            // DeclaredOnly leaves inherited members out. Members without an HdkDocAttribute are
            // skipped, so an undocumented type lists only its own line.
            foreach (MemberInfo member in type.GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly))
            {
                HdkDocAttribute doc = Doc(member);
                if (doc == null)
                    continue;
                text.AppendLine("    " + doc.Name + ": " + doc.Description);
                // Properties, fields and events stop after their own line; only methods and
                // constructors go on to list their parameters.
                MethodBase method = member as MethodBase;
                if (method == null)
                    continue;
                foreach (ParameterInfo parameter in method.GetParameters())
                {
                    // A parameter without this attribute is left out of the listing.
                    HdkDocAttribute parameterDoc = parameter.GetCustomAttributes(typeof(HdkParameterDocAttribute), false).FirstOrDefault() as HdkDocAttribute;
                    if (parameterDoc != null)
                        text.AppendLine("        " + parameterDoc.Name + ": " + parameterDoc.Description);
                }
            }
            return text.ToString();
        }

        private static string DescriptionOf(Type type)
        {
            HdkDocAttribute doc = Doc(type);
            // A missing attribute or an empty description adds nothing; otherwise a type 'A.B'
            // described as 'Adds' prints as 'A.B - Adds'.
            return doc == null || doc.Description.Length == 0 ? "" : " - " + doc.Description;
        }

        private static HdkDocAttribute Doc(MemberInfo member)
        {
            // The false argument ignores attributes inherited from a base class; when there are
            // several, the first one returned is used.
            return member.GetCustomAttributes(typeof(HdkDocAttribute), false).FirstOrDefault() as HdkDocAttribute;
        }
    }
}
