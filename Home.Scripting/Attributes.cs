/*
 * Declares the attributes that mark script-facing types and members with an access level,
 * documentation entries and text notes, along with the enums they use. Each documentation
 * attribute hands a name and a description to an abstract base, and each text attribute hands one
 * string to its own base. Those values are stored in properties with private setters, so they are
 * fixed once the attribute is constructed. None of these classes declares AttributeUsage, so by
 * the language defaults each can go on any target, at most once per target, and is inherited by
 * derived classes.
 */
using System;

namespace Home.Scripting.Attributes
{
    /// <summary>
    /// Who may use a type or member from a script. The values of all the script APIs are kept in
    /// one enum; the script console imports only the types marked Public.
    /// </summary>
    public enum HdkAccessType
    {
        /// <summary>
        /// Public is the first member, so it has the value 0 and default(HdkAccessType) is Public.
        /// </summary>
        Public,
        External,
        Full,
        Interal,
        All
    }

    /// <summary>
    /// Info is the only named value, so a remark's Severity is Info unless an integer is cast to
    /// this enum.
    /// </summary>
    public enum RemarkSeverity
    {
        Info
    }

    public class HdkAccessAttribute : Attribute
    {
        /// <summary>
        /// The level can only be given here, so reflection reads back exactly the value written in
        /// the attribute usage.
        /// </summary>
        public HdkAccessAttribute(HdkAccessType accessType)
        {
            ScriptAccessType = accessType;
        }

        public HdkAccessType ScriptAccessType { get; private set; }
    }

    /// <summary>
    /// A documented name (of a class, method, parameter, ...) with its description; help lists these.
    /// </summary>
    public abstract class HdkDocAttribute : Attribute
    {
        /// <summary>
        /// Protected, so only the kind-specific subclasses below can be applied, and each passes
        /// both strings through unchanged.
        /// </summary>
        protected HdkDocAttribute(string name, string description)
        {
            Name = name;
            Description = description;
        }

        public string Name { get; private set; }
        public string Description { get; private set; }
    }

    public class HdkClassDocAttribute : HdkDocAttribute
    {
        public HdkClassDocAttribute(string name, string description) : base(name, description) { }
    }

    public class HdkMethodDocAttribute : HdkDocAttribute
    {
        public HdkMethodDocAttribute(string name, string description) : base(name, description) { }
    }

    public class HdkPropertyDocAttribute : HdkDocAttribute
    {
        public HdkPropertyDocAttribute(string name, string description) : base(name, description) { }
    }

    public class HdkParameterDocAttribute : HdkDocAttribute
    {
        public HdkParameterDocAttribute(string name, string description) : base(name, description) { }
    }

    public class HdkEventDocAttribute : HdkDocAttribute
    {
        public HdkEventDocAttribute(string name, string description) : base(name, description) { }
    }

    public class HdkDelegateDocAttribute : HdkDocAttribute
    {
        public HdkDelegateDocAttribute(string name, string description) : base(name, description) { }
    }

    public class HdkEnumDocAttribute : HdkDocAttribute
    {
        public HdkEnumDocAttribute(string name, string description) : base(name, description) { }
    }

    public class HdkFieldDocAttribute : HdkDocAttribute
    {
        public HdkFieldDocAttribute(string name, string description) : base(name, description) { }
    }

    /// <summary>
    /// Name holds the type of the returned value.
    /// </summary>
    public class HdkReturnValueDocAttribute : HdkDocAttribute
    {
        public HdkReturnValueDocAttribute(string type, string description) : base(type, description) { }
    }

    /// <summary>
    /// One piece of text: a version, an author, an example or test script, a library name.
    /// </summary>
    public abstract class HdkTextAttribute : Attribute
    {
        protected HdkTextAttribute(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }

    public class HdkVersionAttribute : HdkTextAttribute
    {
        public HdkVersionAttribute(string version) : base(version) { }
    }

    public class HdkAuthorAttribute : HdkTextAttribute
    {
        public HdkAuthorAttribute(string author) : base(author) { }
    }

    public class HdkExampleAttribute : HdkTextAttribute
    {
        public HdkExampleAttribute(string script) : base(script) { }
    }

    public class HdkTestAttribute : HdkTextAttribute
    {
        public HdkTestAttribute(string script) : base(script) { }
    }

    public class HDKLibraryAttribute : HdkTextAttribute
    {
        public HDKLibraryAttribute(string library) : base(library) { }
    }

    public class HdkRemarkAttribute : HdkTextAttribute
    {
        /// <summary>
        /// The remark text goes to the base's Text, and the severity is kept beside it in this
        /// class.
        /// </summary>
        public HdkRemarkAttribute(RemarkSeverity severity, string remark) : base(remark)
        {
            Severity = severity;
        }

        public RemarkSeverity Severity { get; private set; }
    }

    public class HdkSeeAlsoAttribute : Attribute
    {
        /// <summary>
        /// Because of params, callers can list several types in one usage; with no arguments the
        /// compiler passes an empty array, so Types is then empty rather than null.
        /// </summary>
        public HdkSeeAlsoAttribute(params Type[] types)
        {
            Types = types;
        }

        public Type[] Types { get; private set; }
    }
}
