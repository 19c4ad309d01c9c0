/*
 * Declares DOM interface classes for Lua variable lists: a watch list holding globals, locals and
 * upvalues, a base list with a name attribute, and a local list that adds locals to that name.
 * Each static field starts null and is tied by its attribute to the complex type named by the
 * class's kDomComplexType in the "lua" namespace. The list getters pass these fields to
 * GetChildren, so they must hold their metadata before any list is read.
 */
using System;
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Sled.Shared;
using Pridaren.Sled.Util;

namespace Pridaren.Sled.Plugin.Lua
{
    public class SledLuaVarWatchListType : SledVarBaseWatchListType, ISledLuaVarWatchListType
    {
        private const string kDomComplexType = "SledLuaVarWatchListType";
        [DomComplexType(kDomComplexType, "lua")]
        public static DomComplexType Type = null;

        [DomMetaElement("Globals", kDomComplexType, "lua")]
        public static DomMetaElement GlobalsElement = null;
        public IList<ISledLuaVarGlobalType> Globals { get { return this.GetChildren<ISledLuaVarGlobalType>(GlobalsElement); } }

        [DomMetaElement("Locals", kDomComplexType, "lua")]
        public static DomMetaElement LocalsElement = null;
        public IList<ISledLuaVarLocalType> Locals { get { return this.GetChildren<ISledLuaVarLocalType>(LocalsElement); } }

        [DomMetaElement("Upvalues", kDomComplexType, "lua")]
        public static DomMetaElement UpvaluesElement = null;
        public IList<ISledLuaVarUpvalueType> Upvalues { get { return this.GetChildren<ISledLuaVarUpvalueType>(UpvaluesElement); } }
    }

    public class SledLuaVarBaseListType : DomObjectInterface, ISledLuaVarBaseListType
    {
        private const string kDomComplexType = "SledLuaVarBaseListType";
        [DomComplexType(kDomComplexType, "lua")]
        public static DomComplexType Type = null;

        [DomMetaAttribute("name", kDomComplexType, "lua")]
        public static DomMetaAttribute NameAttribute = null;
        /// <summary>
        /// The as cast yields null when the attribute is unset or not a string.
        /// </summary>
        public string Name { get { return this.InternalObject.GetAttribute(NameAttribute) as string; } set { this.InternalObject.SetAttribute(NameAttribute, value); } }
    }

    public class SledLuaVarLocalListType : SledLuaVarBaseListType, ISledLuaVarLocalListType
    {
        private const string kDomComplexType = "SledLuaVarLocalListType";
        [DomComplexType(kDomComplexType, "lua")]
        public static DomComplexType Type = null;

        /// <summary>
        /// The local list adds its own Locals element under its own complex type, while Name still
        /// comes from the base class's attribute.
        /// </summary>
        [DomMetaElement("Locals", kDomComplexType, "lua")]
        public static DomMetaElement LocalsElement = null;
        public IList<ISledLuaVarLocalType> Locals { get { return this.GetChildren<ISledLuaVarLocalType>(LocalsElement); } }
    }
}
