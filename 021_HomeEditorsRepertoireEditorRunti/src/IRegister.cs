using System;
using System.Linq;

namespace Home.Editors.RepertoireEditor.Runtime
{
    /// <summary>
    /// A named, typed register. The flags say whether repertoires and Lua scripts may read or write
    /// it, and Min, Max and Values limit what it accepts.
    /// </summary>
    public interface IRegister
    {
        #region Public Properties

        /// <summary>
        /// The name of the register
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The base type of the register
        /// </summary>
        Type BaseType { get; set; }

        /// <summary>
        /// The UI type of the register
        /// </summary>
        Type UIType { get; set; }

        /// <summary>
        /// The minimum allowed value for the register
        /// </summary>
        object Min { get; set; }

        /// <summary>
        /// The maximum allowed value for the register
        /// </summary>
        object Max { get; set; }

        /// <summary>
        /// The allowed values for the register
        /// </summary>
        string Values { get; set; }

        /// <summary>
        /// If the register can be read from the repertoire
        /// </summary>
        bool RepertoireRead { get; set; }

        /// <summary>
        /// If the register can be written to the repertoire
        /// </summary>
        bool RepertoireWrite { get; set; }

        /// <summary>
        /// If the register can be read from the lua scripts
        /// </summary>
        bool LuaRead { get; set; }

        /// <summary>
        /// If the register can be written to from the lua scripts
        /// </summary>
        bool LuaWrite { get; set; }

        /// <summary>
        /// If the register is a core register
        /// </summary>
        bool IsCore { get; }

        /// <summary>
        /// If the register is for internal use only
        /// </summary>
        bool InternalOnly { get;}

        #endregion

        #region Public Methods

        /// <summary>
        /// Checks whether the given value can be compared with the register
        /// </summary>
        bool CanCompare(object obj);

        /// <summary>
        /// Checks whether this register's type is a supported numeric type
        /// </summary>
        bool IsTypeNumeric();

        /// <summary>
        /// Deletes the register
        /// </summary>
        void Delete();

        #endregion
    }
}
