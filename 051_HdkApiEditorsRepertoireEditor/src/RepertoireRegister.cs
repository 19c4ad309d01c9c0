using System;
using System.ComponentModel.Composition;

using Home.Editors.RepertoireEditor.Repertoire.SchemaTypes;

namespace HdkApi.Editors.RepertoireEditor
{
    /// <summary>
    /// Object class which wraps the register type object to offer the scripting interface (properties, methods, subclasses, etc).
    /// All exposed properties and methods for the register obects should be placed here.
    /// Class members which refer to subclasses must include the "this" in the member name.
    /// </summary>
    public class RepertoireRegister
    {
        Home.Editors.RepertoireEditor.Repertoire.SchemaTypes.RegisterType m_data;

        /// <summary>
        /// Internal, so only host code creates wrappers. No null check is made; a null register
        /// makes Name throw on access.
        /// </summary>
        internal RepertoireRegister(Home.Editors.RepertoireEditor.Repertoire.SchemaTypes.RegisterType register)
        {
            m_data = register;
        }

        /// <summary>
        /// Lets host code get the wrapped schema object back without exposing it to scripts.
        /// </summary>
        internal RegisterType Data { get { return m_data; } }

        public string Name { get { return m_data.Name; } }
    }

}
