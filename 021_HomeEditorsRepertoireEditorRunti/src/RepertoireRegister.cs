/*
 * Describes a register by its name, its value type, a separate UI type and four independent access
 * flags for repertoire and Lua reads and writes, all of which can be reset after construction.
 * IsTypeNumeric reports whether the value type is one of the two numeric value classes.
 */
using System;
using Home.Editors.RepertoireEditor.Runtime.Helpers;

namespace Home.Editors.RepertoireEditor.Runtime
{
    public class RepertoireRegister
    {
        private string m_name = null;
        private Type m_type = null;
        private Type m_uiType = null;
        /// <summary>
        /// The four flags are stored exactly as given, and nothing here ties write permission to
        /// read permission.
        /// </summary>
        private bool m_repertoireRead;
        private bool m_repertoireWrite;
        private bool m_luaRead;
        private bool m_luaWrite;
        public RepertoireRegister(string name, Type type, Type uiType, bool repertoireRead, bool repertoireWrite, bool luaRead, bool luaWrite)
        {
            m_name = name;
            m_type = type;
            m_uiType = uiType;
            m_repertoireRead = repertoireRead;
            m_repertoireWrite = repertoireWrite;
            m_luaRead = luaRead;
            m_luaWrite = luaWrite;
        }
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }
        public Type Type
        {
            get { return m_type; }
            set { m_type = value; }
        }
        public Type UIType
        {
            get { return m_uiType; }
            set { m_uiType = value; }
        }
        public bool RepertoireWrite
        {
            get { return m_repertoireWrite; }
            set { m_repertoireWrite = value; }
        }
        public bool RepertoireRead
        {
            get { return m_repertoireRead; }
            set { m_repertoireRead = value; }
        }
        public bool LuaRead
        {
            get { return m_luaRead; }
            set { m_luaRead = value; }
        }
        public bool LuaWrite
        {
            get { return m_luaWrite; }
            set { m_luaWrite = value; }
        }
        /// <summary>
        /// Compares by exact type, so a null type or a subclass of NumberValue or IntegerValue
        /// yields false. For example, typeof(IntegerValue) gives true and typeof(RepertoireValue)
        /// gives false.
        /// </summary>
        public bool IsTypeNumeric()
        {
            if (m_type != null)
            {
                if (m_type == typeof(NumberValue) || m_type == typeof(IntegerValue))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
