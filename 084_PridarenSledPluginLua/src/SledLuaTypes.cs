/*
 * Gathers small types shared across the Lua plug-in: the Lua versions, Lua's value type numbers,
 * the plug-in's command, menu and group ids, the entries and run state of the variable parser, and
 * the watch services that the variables context menu calls. SledCommandPlugin_VariableLists passes
 * each variable's UniqueName as the name argument of these services.
 */
using System.Collections.Generic;

namespace Pridaren.Sled.Plugin.Lua
{
    public enum SledLuaVersion
    {
        v502,
        v503,
        v511,
    }

    /// <summary>Lua's value types, numbered as Lua numbers them.</summary>
    public enum LuaType
    {
        /// <summary>
        /// LUA_TNONE, at -1, lies outside the 0 to 8 range of the real types.
        /// </summary>
        LUA_TNONE = -1,
        LUA_TNIL = 0,
        LUA_TBOOLEAN = 1,
        LUA_TLIGHTUSERDATA = 2,
        LUA_TNUMBER = 3,
        LUA_TSTRING = 4,
        LUA_TTABLE = 5,
        LUA_TFUNCTION = 6,
        LUA_TUSERDATA = 7,
        LUA_TTHREAD = 8,
    }

    /// <summary>Lua's value types as the numbers the target sends.</summary>
    public static class LuaTypes
    {
        /// <summary>
        /// Plain int constants mirror the enum, so numbers from the target can be compared or
        /// switched on without casting. Each is read from LuaType, which keeps the two lists equal.
        /// </summary>
        public const int LUA_TNONE = (int)LuaType.LUA_TNONE;
        public const int LUA_TNIL = (int)LuaType.LUA_TNIL;
        public const int LUA_TBOOLEAN = (int)LuaType.LUA_TBOOLEAN;
        public const int LUA_TLIGHTUSERDATA = (int)LuaType.LUA_TLIGHTUSERDATA;
        public const int LUA_TNUMBER = (int)LuaType.LUA_TNUMBER;
        public const int LUA_TSTRING = (int)LuaType.LUA_TSTRING;
        public const int LUA_TTABLE = (int)LuaType.LUA_TTABLE;
        public const int LUA_TFUNCTION = (int)LuaType.LUA_TFUNCTION;
        public const int LUA_TUSERDATA = (int)LuaType.LUA_TUSERDATA;
        public const int LUA_TTHREAD = (int)LuaType.LUA_TTHREAD;
    }

    public enum SledLuaCommand
    {
        FileNewLua,
        LuaSyntaxCheck,
        LuaGlobalVariableFilter,
        LuaLocalVariableFilter,
        LuaUpvalueVariableFilter,
        LuaProfilerToggle,
        LuaMemoryTraceToggle,
        LuaParseGlobals,
        LuaVersion502,
        LuaVersion511,
    }

    public enum SledLuaMenu
    {
        Lua,
    }

    public enum SledLuaCommandGroup
    {
        Lua,
    }

    /// <summary>A use of a variable that the variable parser found in a script.</summary>
    public abstract class SledLuaVariableParserEntry
    {
        /// <summary>
        /// Every property is set once here. The three subclasses add nothing but their type, which
        /// tells global, local and upvalue entries apart.
        /// </summary>
        protected SledLuaVariableParserEntry(string name, string file, int line, int occurence)
        {
            Name = name;
            File = file;
            Line = line;
            Occurence = occurence;
        }

        public string Name { get; private set; }
        public string File { get; private set; }
        public int Line { get; private set; }
        public int Occurence { get; private set; }
    }

    /// <summary>
    /// These are separate classes only so that a caller can test an entry's scope by its type.
    /// </summary>
    public class SledLuaGlobalVariableParserEntry : SledLuaVariableParserEntry
    {
        public SledLuaGlobalVariableParserEntry(string name, string file, int line, int occurence) : base(name, file, line, occurence) { }
    }

    public class SledLuaLocalVariableParserEntry : SledLuaVariableParserEntry
    {
        public SledLuaLocalVariableParserEntry(string name, string file, int line, int occurence) : base(name, file, line, occurence) { }
    }

    public class SledLuaUpvalueVariableParserEntry : SledLuaVariableParserEntry
    {
        public SledLuaUpvalueVariableParserEntry(string name, string file, int line, int occurence) : base(name, file, line, occurence) { }
    }

    /// <summary>Whether the variable parser runs now, and whether its last run got through all files.</summary>
    public static class SledLuaVariableParserState
    {
        /// <summary>
        /// Both are false before any run.
        /// </summary>
        public static bool Running { get; private set; }
        public static bool LastRunSuccessfull { get; private set; }

        /// <summary>
        /// Leaves LastRunSuccessfull alone, so during a run it still reports the previous run.
        /// </summary>
        public static void Start()
        {
            Running = true;
        }

        /// <summary>
        /// Clears Running and records the outcome in one call; a Stop without a Start just records
        /// the outcome.
        /// </summary>
        public static void Stop(bool successful)
        {
            Running = false;
            LastRunSuccessfull = successful;
        }
    }

    /// <summary>What the watch window asks of the plug-in about globals.</summary>
    public interface ISledLuaWatchGlobal
    {
        /// <summary>
        /// Each service takes the name and the variable. The context menu asks IsGlobalWatched
        /// first and then offers either Add or Remove.
        /// </summary>
        bool LuaWatch_IsGlobalWatched(string name, ISledLuaVarGlobalType global);
        void LuaWatch_AddGlobal(string name, ISledLuaVarGlobalType global);
        void LuaWatch_RemoveGlobal(string name, ISledLuaVarGlobalType global);
    }

    public interface ISledLuaWatchLocal
    {
        bool LuaWatch_IsLocalWatched(string name, ISledLuaVarLocalType local);
        void LuaWatch_AddLocal(string name, ISledLuaVarLocalType local);
        void LuaWatch_RemoveLocal(string name, ISledLuaVarLocalType local);
    }

    public interface ISledLuaWatchUpvalue
    {
        bool LuaWatch_IsUpvalueWatched(string name, ISledLuaVarUpvalueType upvalue);
        void LuaWatch_AddUpvalue(string name, ISledLuaVarUpvalueType upvalue);
        void LuaWatch_RemoveUpvalue(string name, ISledLuaVarUpvalueType upvalue);
    }
}
