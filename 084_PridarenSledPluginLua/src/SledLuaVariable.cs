/*
 * Holds data describing Lua variables: SledLuaVariable carries a name, value text, an integer type
 * code, a one-character What tag, a table flag with a key type and key/value entries, and Level
 * and Index numbers. SledLuaVariableKV pairs a name with a type code. Neither class validates what
 * it stores. CanModifyVariableType reports true only for boolean, number and string types.
 */
using System;
using System.Collections.Generic;

namespace Pridaren.Sled.Plugin.Lua
{
    class SledLuaVariableKV
    {
        private string m_szName;
        public string Name
        {
            get
            {
                return m_szName;
            }
            set
            {
                m_szName = value;
            }
        }

        private int m_iType;
        public int Type
        {
            get
            {
                return m_iType;
            }
            set
            {
                m_iType = value;
            }
        }
    }

    class SledLuaVariable
    {
        /// <summary>
        /// Sets the same values the fields would hold by default anyway; the string fields stay
        /// null until assigned.
        /// </summary>
        public SledLuaVariable()
        {
            m_bTable = false;
            m_iLevel = 0;
            m_iIndex = 0;
        }

        private string m_szName;
        public string Name
        {
            get
            {
                return m_szName;
            }

            set
            {
                m_szName = value;
            }
        }

        private string m_szValue;
        public string Value
        {
            get
            {
                return m_szValue;
            }

            set
            {
                m_szValue = value;
            }
        }

        private int m_iType;
        /// <summary>
        /// Stored as a plain int, so a caller must turn it into a LuaType, for example with
        /// SledLuaUtil.IntToLuaType, before calling CanModifyVariableType.
        /// </summary>
        public int Type
        {
            get
            {
                return m_iType;
            }

            set
            {
                m_iType = value;
            }
        }

        /// <summary>
        /// Kept as a bare character with no check on which characters are allowed.
        /// </summary>
        private char m_chWhat;
        public char What
        {
            get
            {
                return m_chWhat;
            }

            set
            {
                m_chWhat = value;
            }
        }

        private bool m_bTable;
        public bool Table
        {
            get
            {
                return m_bTable;
            }

            set
            {
                m_bTable = value; 
            }
        }

        private int m_iKeyType;
        public int KeyType
        {
            get
            {
                return m_iKeyType;
            }

            set
            {
                m_iKeyType = value;
            }
        }

        /// <summary>
        /// Created with each instance; the getter hands out the list itself, so callers add or
        /// remove entries on it directly.
        /// </summary>
        private List<SledLuaVariableKV> m_lKeyValues = new List<SledLuaVariableKV>();
        public IList<SledLuaVariableKV> KeyValues
        {
            get
            {
                return m_lKeyValues;
            }
        }

        private int m_iLevel;
        public int Level
        {
            get
            {
                return m_iLevel;
            }
            set
            {
                m_iLevel = value;
            }
        }

        private int m_iIndex;
        public int Index
        {
            get
            {
                return m_iIndex;
            }
            set
            {
                m_iIndex = value;
            }
        }

        //Not all Lua types are mutable!
        public static bool CanModifyVariableType(LuaType luaType)
        {
            // Every other type, including nil, tables, functions, userdata and threads, returns
            // false.
            return
                luaType == LuaType.LUA_TBOOLEAN ||
                luaType == LuaType.LUA_TNUMBER ||
                luaType == LuaType.LUA_TSTRING;
        }
    }
}
