/*
 * Converts between the plugin's Lua version enum, its dotted version strings and three-digit
 * numbers, and between Lua type names, their integer codes and the LuaType enum. The version
 * converters accept only 5.0.2, 5.0.3 and 5.1.1 and throw on anything else. Type codes are turned
 * into names through LuaTypeStrings, which is laid out so that a code plus one is its index.
 */
using System;

namespace Pridaren.Sled.Plugin.Lua
{
    internal static class SledLuaUtil
    {
        /// <summary>
        /// Ordered from LUA_TNONE at index 0 to LUA_TTHREAD at index 9, matching codes -1 through
        /// 8; reordering it breaks LuaTypeIntToString.
        /// </summary>
        private static string[] LuaTypeStrings = { "LUA_TNONE", "LUA_TNIL", "LUA_TBOOLEAN", "LUA_TLIGHTUSERDATA", "LUA_TNUMBER", "LUA_TSTRING", "LUA_TTABLE", "LUA_TFUNCTION", "LUA_TUSERDATA", "LUA_TTHREAD" };

        //Icon Path
        public const string LuaIconPath = "Pridaren.Sled.Plugin.Lua.Resources.Icons";

        //Lua Version
        public static string LuaVersionToString(SledLuaVersion luaVersion)
        {
            // Inverse of StringToLuaVersion; any enum value other than the three listed throws.
            switch (luaVersion)
            {
                case SledLuaVersion.v502:
                    return "5.0.2";
                case SledLuaVersion.v503:
                    return "5.0.3";
                case SledLuaVersion.v511:
                    return "5.1.1";
                default:
                    throw new Exception("Invalid Lua version!");
            }
        }

        public static int LuaVersionToInt(SledLuaVersion luaVersion)
        {
            // The digits of the version without dots, so v511 gives 511.
            switch (luaVersion)
            {
                case SledLuaVersion.v502:
                    return 502;
                case SledLuaVersion.v503:
                    return 503;
                case SledLuaVersion.v511:
                    return 511;
                default:
                    throw new Exception("Invalid Lua version!");
            }
        }

        public static SledLuaVersion StringToLuaVersion(string luaVersion)
        {
            if (luaVersion == "5.0.2")
                return SledLuaVersion.v502;
            else if (luaVersion == "5.0.3")
                return SledLuaVersion.v503;
            else if (luaVersion == "5.1.1")
                return SledLuaVersion.v511;
            else
                throw new Exception("Invalid Lua version!");
        }

       
        //Lua Var Types
        public static int LuaTypeStringToInt(string szLuaType)
        {
            // This initial value is never returned: every name not listed, including "LUA_TNONE",
            // throws instead.
            int iLuaType = LuaTypes.LUA_TNIL;

            switch (szLuaType)
            {
                case "LUA_TNIL":
                    iLuaType = LuaTypes.LUA_TNIL;
                    break;
                case "LUA_TBOOLEAN":
                    iLuaType = LuaTypes.LUA_TBOOLEAN;
                    break;
                case "LUA_TLIGHTUSERDATA":
                    iLuaType = LuaTypes.LUA_TLIGHTUSERDATA;
                    break;
                case "LUA_TNUMBER":
                    iLuaType = LuaTypes.LUA_TNUMBER;
                    break;
                case "LUA_TSTRING":
                    iLuaType = LuaTypes.LUA_TSTRING;
                    break;
                case "LUA_TTABLE":
                    iLuaType = LuaTypes.LUA_TTABLE;
                    break;
                case "LUA_TFUNCTION":
                    iLuaType = LuaTypes.LUA_TFUNCTION;
                    break;
                case "LUA_TUSERDATA":
                    iLuaType = LuaTypes.LUA_TUSERDATA;
                    break;
                case "LUA_TTHREAD":
                    iLuaType = LuaTypes.LUA_TTHREAD;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("Invalid LUA_T<type>");
            }

            return iLuaType;
        }

        public static LuaType StringToLuaType(string szLuaType)
        {
            LuaType luaType = LuaType.LUA_TNIL;

            // Unlike LuaTypeStringToInt, an unknown name, "LUA_TNONE" included, does not throw but
            // yields LUA_TNIL.
            switch (szLuaType)
            {
                case "LUA_TNIL":
                    luaType = LuaType.LUA_TNIL;
                    break;
                case "LUA_TBOOLEAN":
                    luaType = LuaType.LUA_TBOOLEAN;
                    break;
                case "LUA_TLIGHTUSERDATA":
                    luaType = LuaType.LUA_TLIGHTUSERDATA;
                    break;
                case "LUA_TNUMBER":
                    luaType = LuaType.LUA_TNUMBER;
                    break;
                case "LUA_TSTRING":
                    luaType = LuaType.LUA_TSTRING;
                    break;
                case "LUA_TTABLE":
                    luaType = LuaType.LUA_TTABLE;
                    break;
                case "LUA_TFUNCTION":
                    luaType = LuaType.LUA_TFUNCTION;
                    break;
                case "LUA_TUSERDATA":
                    luaType = LuaType.LUA_TUSERDATA;
                    break;
                case "LUA_TTHREAD":
                    luaType = LuaType.LUA_TTHREAD;
                    break;
            }

            return luaType;
        }

        //Lua Var Integer Types
        public static string LuaTypeIntToString(int iLuaType)
        {
            //Takes into account that
            //LUA_TNONE = -1, LUA_TNIL = 0,
            //LUA_TBOOLEAN = 1 ... LUA_TTHREAD = 8
            return LuaTypeStrings[iLuaType + 1];
        }

        public static string LuaTypeToString(LuaType luaType)
        {
            // Relies on each LuaType value equalling its integer code: a code of 4 maps to index
            // 5, "LUA_TSTRING". Codes outside -1 to 8 throw IndexOutOfRangeException.
            return LuaTypeIntToString((int)luaType);
        }

        public static LuaType IntToLuaType(int iLuaType)
        {
            // A plain cast with no range check, so any integer gives a LuaType value, whether
            // named or not.
            return (LuaType)iLuaType;
        }
    }
}
