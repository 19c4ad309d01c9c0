/*
 * Defines the Lua variable types, both as interfaces and as adapters over DOM objects. Each
 * property of an adapter reads or writes an attribute of InternalObject, so the DOM object holds
 * the state, while WatchVar is kept on the adapter itself. The class chain builds UniqueName: the
 * base writes "Lua:" and the name, each subclass adds a prefix through UniqueNamePrefix, and
 * SetNameFromUniqueName later strips it. The list types read their children from the DOM on each
 * call.
 */
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Sled.Shared;

namespace Pridaren.Sled.Plugin.Lua
{
    public interface ISledLuaVarBaseType : ISledVarBaseType
    {
        /// <summary>
        /// Read by the context menu as the key handed to the watch services.
        /// </summary>
        string UniqueName { get; set; }
        string What { get; set; }
        string Value { get; set; }
        int KeyType { get; set; }
        bool NodeVisible { get; set; }
        DomObject InternalObject { get; }

        /// <summary>The same variable in the other list: the watch list's copy, or the copy's original.</summary>
        ISledLuaVarBaseType WatchVar { get; set; }

        /// <summary>
        /// Reads Name, and for locals and upvalues also FunctionName and FunctionLineDefined, at
        /// the moment it is called. If any of them changes later, UniqueName stays as it was until
        /// this is called again.
        /// </summary>
        void GenerateUniqueName();
        void SetNameFromUniqueName();
        ISledLuaVarBaseType Clone();
    }

    public interface ISledLuaVarGlobalType : ISledLuaVarBaseType { }

    public interface ISledLuaVarLocalUpvalueBaseType : ISledLuaVarBaseType
    {
        int Level { get; set; }
        int Index { get; set; }
        string FunctionName { get; set; }
        int FunctionLineDefined { get; set; }
    }

    public interface ISledLuaVarLocalType : ISledLuaVarLocalUpvalueBaseType { }

    public interface ISledLuaVarUpvalueType : ISledLuaVarLocalUpvalueBaseType { }

    public interface ISledLuaVarBaseListType
    {
        string Name { get; set; }
    }

    public interface ISledLuaVarLocalListType : ISledLuaVarBaseListType
    {
        IList<ISledLuaVarLocalType> Locals { get; }
    }

    /// <summary>
    /// Keeps globals, locals and upvalues in three separate lists.
    /// </summary>
    public interface ISledLuaVarWatchListType
    {
        IList<ISledLuaVarGlobalType> Globals { get; }
        IList<ISledLuaVarLocalType> Locals { get; }
        IList<ISledLuaVarUpvalueType> Upvalues { get; }
    }

    /// <summary>
    /// A Lua variable the target reported: its type (What, such as "LUA_TNUMBER"), value and the
    /// type of its key. A table's fields are its children, named with the full dotted name.
    /// UniqueName tells variables of the same name apart: "Lua:G:name" for a global,
    /// "Lua:L:function:line:name" for a local and "Lua:U:..." for an upvalue.
    /// </summary>
    public class SledLuaVarBaseType : SledVarBaseType, ISledLuaVarBaseType
    {
        private const string kDomComplexType = "SledLuaVarBaseType";
        /// <summary>
        /// The new keyword hides the base class's Type, so each class here has its own static Type,
        /// named by its own kDomComplexType.
        /// </summary>
        [DomComplexType(kDomComplexType, "lua")]
        public static new DomComplexType Type = null;

        /// <summary>The columns of the variable windows.</summary>
        public static readonly string[] ColumnNames = { "Name", "Type", "Value" };

        /// <summary>
        /// Static handles for the four attributes that the properties below read and write on
        /// InternalObject.
        /// </summary>
        [DomMetaAttribute("uniquename", kDomComplexType, "lua")]
        public static DomMetaAttribute UniqueNameAttribute = null;
        [DomMetaAttribute("what", kDomComplexType, "lua")]
        public static DomMetaAttribute WhatAttribute = null;
        [DomMetaAttribute("value", kDomComplexType, "lua")]
        public static DomMetaAttribute ValueAttribute = null;
        [DomMetaAttribute("keytype", kDomComplexType, "lua")]
        public static DomMetaAttribute KeyTypeAttribute = null;

        /// <summary>
        /// The as casts give null for an unset or non-string attribute.
        /// </summary>
        public string UniqueName { get { return InternalObject.GetAttribute(UniqueNameAttribute) as string; } set { InternalObject.SetAttribute(UniqueNameAttribute, value); } }
        public string What { get { return InternalObject.GetAttribute(WhatAttribute) as string; } set { InternalObject.SetAttribute(WhatAttribute, value); } }
        public string Value { get { return InternalObject.GetAttribute(ValueAttribute) as string; } set { InternalObject.SetAttribute(ValueAttribute, value); } }
        /// <summary>
        /// The int cast unboxes the stored value, so the attribute must hold an int when read.
        /// </summary>
        public int KeyType { get { return (int)InternalObject.GetAttribute(KeyTypeAttribute); } set { InternalObject.SetAttribute(KeyTypeAttribute, value); } }

        /// <summary>
        /// Kept on the adapter rather than on InternalObject, unlike the other properties.
        /// </summary>
        public ISledLuaVarBaseType WatchVar { get; set; }

        public override string[] ColumnValues { get { return new string[] { Name, What, Value }; } }

        /// <summary>The scope letter and, for locals and upvalues, their function, before the name.</summary>
        protected virtual string UniqueNamePrefix { get { return string.Empty; } }

        /// <summary>
        /// For a global named "score" this gives "Lua:G:score"; for this base class, whose prefix
        /// is empty, it gives "Lua:score".
        /// </summary>
        public void GenerateUniqueName()
        {
            UniqueName = "Lua:" + UniqueNamePrefix + Name;
        }

        public void SetNameFromUniqueName()
        {
            // Takes the text after the last ':', so "Lua:L:update:12:dt" gives back "dt".
            Name = UniqueName.Substring(UniqueName.LastIndexOf(':') + 1);
        }

        public ISledLuaVarBaseType Clone()
        {
            // The copy gets NodeVisible from this variable after the DOM clone is made.
            ISledLuaVarBaseType copy = InternalObject.Clone().CreateInterface<ISledLuaVarBaseType>();
            copy.NodeVisible = NodeVisible;
            return copy;
        }
    }

    public class SledLuaVarGlobalType : SledLuaVarBaseType, ISledLuaVarGlobalType
    {
        private const string kDomComplexType = "SledLuaVarGlobalType";
        [DomComplexType(kDomComplexType, "lua")]
        public static new DomComplexType Type = null;

        protected override string UniqueNamePrefix { get { return "G:"; } }
    }

    public class SledLuaVarLocalUpvalueBaseType : SledLuaVarBaseType, ISledLuaVarLocalUpvalueBaseType
    {
        private const string kDomComplexType = "SledLuaVarLocalUpvalueBaseType";
        [DomComplexType(kDomComplexType, "lua")]
        public static new DomComplexType Type = null;

        /// <summary>
        /// The four attributes that local and upvalue variables add to the base ones.
        /// </summary>
        [DomMetaAttribute("level", kDomComplexType, "lua")]
        public static DomMetaAttribute LevelAttribute = null;
        [DomMetaAttribute("index", kDomComplexType, "lua")]
        public static DomMetaAttribute IndexAttribute = null;
        [DomMetaAttribute("functionname", kDomComplexType, "lua")]
        public static DomMetaAttribute FunctionNameAttribute = null;
        [DomMetaAttribute("functionlinedefined", kDomComplexType, "lua")]
        public static DomMetaAttribute FunctionLineDefinedAttribute = null;

        /// <summary>
        /// Like KeyType, these int casts need the attribute to hold an int.
        /// </summary>
        public int Level { get { return (int)InternalObject.GetAttribute(LevelAttribute); } set { InternalObject.SetAttribute(LevelAttribute, value); } }
        public int Index { get { return (int)InternalObject.GetAttribute(IndexAttribute); } set { InternalObject.SetAttribute(IndexAttribute, value); } }
        public string FunctionName { get { return InternalObject.GetAttribute(FunctionNameAttribute) as string; } set { InternalObject.SetAttribute(FunctionNameAttribute, value); } }
        public int FunctionLineDefined { get { return (int)InternalObject.GetAttribute(FunctionLineDefinedAttribute); } set { InternalObject.SetAttribute(FunctionLineDefinedAttribute, value); } }

        /// <summary>
        /// Empty here; locals give "L" and upvalues "U".
        /// </summary>
        protected virtual string Scope { get { return string.Empty; } }

        protected override string UniqueNamePrefix
        {
            // Scope "L", FunctionName "update" and FunctionLineDefined 12 make "L:update:12:", so
            // a local named dt becomes "Lua:L:update:12:dt". A null FunctionName concatenates as
            // empty, giving "L::12:".
            get { return Scope + ":" + FunctionName + ":" + FunctionLineDefined + ":"; }
        }
    }

    public class SledLuaVarLocalType : SledLuaVarLocalUpvalueBaseType, ISledLuaVarLocalType
    {
        private const string kDomComplexType = "SledLuaVarLocalType";
        [DomComplexType(kDomComplexType, "lua")]
        public static new DomComplexType Type = null;

        protected override string Scope { get { return "L"; } }
    }

    public class SledLuaVarUpvalueType : SledLuaVarLocalUpvalueBaseType, ISledLuaVarUpvalueType
    {
        private const string kDomComplexType = "SledLuaVarUpvalueType";
        [DomComplexType(kDomComplexType, "lua")]
        public static new DomComplexType Type = null;

        protected override string Scope { get { return "U"; } }
    }

    public class SledLuaVarGlobalListType : SledLuaVarBaseListType
    {
        private const string kDomComplexType = "SledLuaVarGlobalListType";
        [DomComplexType(kDomComplexType, "lua")]
        public static new DomComplexType Type = null;

        [DomMetaElement("Globals", kDomComplexType, "lua")]
        public static DomMetaElement GlobalsElement = null;
        /// <summary>
        /// Reads the children under GlobalsElement through GetChildren each time it is called,
        /// typed as global variables.
        /// </summary>
        public IList<ISledLuaVarGlobalType> Globals { get { return this.GetChildren<ISledLuaVarGlobalType>(GlobalsElement); } }
    }

    public class SledLuaVarUpvalueListType : SledLuaVarBaseListType
    {
        private const string kDomComplexType = "SledLuaVarUpvalueListType";
        [DomComplexType(kDomComplexType, "lua")]
        public static new DomComplexType Type = null;

        [DomMetaElement("Upvalues", kDomComplexType, "lua")]
        public static DomMetaElement UpvaluesElement = null;
        /// <summary>
        /// Same for the children under UpvaluesElement, typed as upvalues.
        /// </summary>
        public IList<ISledLuaVarUpvalueType> Upvalues { get { return this.GetChildren<ISledLuaVarUpvalueType>(UpvaluesElement); } }
    }
}
