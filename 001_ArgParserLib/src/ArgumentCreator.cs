using System;

namespace ArgParserLib
{
    /// <summary>
    /// Checks a descriptor and builds the Argument that the parser fills in.
    /// </summary>
    public class ArgumentCreator
    {
        private static ArgumentCreator s_Instance = new ArgumentCreator();

        public static ArgumentCreator Instance
        {
            get { return s_Instance; }
        }

        /// <summary>
        /// Throws ArgDescriptorValidateException when the name or value type is missing, or the
        /// default is not of the value type.
        /// </summary>
        public Argument Create(ArgDescriptor desc)
        {
            if (String.IsNullOrEmpty(desc.FullName))
                throw new ArgDescriptorValidateException(desc, "Argument has no name");
            if (desc.ValueType == null)
                throw new ArgDescriptorValidateException(desc, String.Format("Argument '-{0}' has no value type", desc.FullName));
            if (desc.Default != null && !desc.ValueType.IsInstanceOfType(desc.Default))
                throw new ArgDescriptorValidateException(desc, String.Format("Default of argument '-{0}' is not a {1}", desc.FullName, desc.ValueType.Name));
            return new Argument(desc.FullName, desc.ShortName ?? String.Empty, desc.ValueType, desc.Required, desc.Default, desc.Description);
        }
    }
}
