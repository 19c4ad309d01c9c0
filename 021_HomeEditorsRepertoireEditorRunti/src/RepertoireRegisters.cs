/*
 * Builds name-keyed tables of repertoire registers from two sources. One is an object definition's
 * repertoire component, whose anim_registers bag holds string, bool, number and integer register
 * lists. The other is a registers element in XML. The object-definition path fixes the value type
 * by list and defaults every access flag to false. The XML path resolves the type by name and
 * defaults every flag to true. CreateRegisterInstance then turns a table entry into a Register.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Home.Object;
using Home.Editors.RepertoireEditor.Runtime.Helpers;

namespace Home.Editors.RepertoireEditor.Runtime
{
    public class RepertoireRegisters
    {
        /// <summary>
        /// Creates a new Register from the name and the entry's Type only; the access flags and UI
        /// type are not passed on. An unknown name throws instead of returning null.
        /// </summary>
        public static Register CreateRegisterInstance(Dictionary<string, RepertoireRegister> registers, string name)
        {
            Register result = null;
            if (registers.ContainsKey(name) == true)
            {
                result = new Register(name, registers[name].Type);
            }

            if (result == null)
            {
                throw new Exception("Failed to create register from name " + name);
            }


            return result;
        }

        /// <summary>
        /// Value types win when a name is in both tables. A name in neither yields null, which the
        /// XML import stores without complaint.
        /// </summary>
        private static Type ExtractTypeFromRegistered(string identifier, Dictionary<string, Type> registeredTypes, Dictionary<string, Type> registeredEnums)
        {
            Type type = null;
            if (registeredTypes.ContainsKey(identifier) == true)
            {
                type = registeredTypes[identifier];
            }
            else if (registeredEnums.ContainsKey(identifier) == true)
            {
                type = registeredEnums[identifier];
            }
            return type;
        }

        /// <summary>
        /// Registers are processed list by list in the order string, bool, number, integer. A name
        /// repeated across lists ends up with the type of the last list that holds it; for example,
        /// a name in both the bool and integer lists becomes an IntegerValue register.
        /// </summary>
        public static Dictionary<string, RepertoireRegister> Import(IObjectDef objectDef)
        {
            // Keys read from each register bag. A missing key falls back to false for the flags
            // and to the empty string for name and values.
            const string REGISTER_NAME_IDENTIFIER = "name";
            const string REGISTER_LUA_READ = "lua_read";
            const string REGISTER_LUA_WRITE = "lua_write";
            const string REGISTER_REPERTOIRE_READ = "repertoire_read";
            const string REGISTER_REPERTOIRE_WRITE = "repertoire_write";
            Dictionary<string, RepertoireRegister> registers = new Dictionary<string, RepertoireRegister>();

            // A null object definition, a missing repertoire component or a missing anim_registers
            // bag each yield an empty table.
            if (objectDef != null)
            {
                ObjectComponent repertoireComponent = objectDef.GetComponent("repertoire");
                if (repertoireComponent != null)
                {
                    // These casts expect the component data in exactly these shapes; data of
                    // another type throws InvalidCastException.
                    ObjectBag animRegisters = (ObjectBag)repertoireComponent.GetData("anim_registers");
                    if (animRegisters != null)
                    {
                        // The four list keys are read with the indexer and no ContainsKey check,
                        // so the bag is expected to hold all four lists.
                        ObjectList stringRegisters = (ObjectList)animRegisters["string_registers"];
                        foreach (ObjectBag stringBag in stringRegisters)
                        {
                            // A bag without a name is registered under the empty string, so
                            // several nameless bags share one entry and the last one wins.
                            string name = stringBag.ContainsKey(REGISTER_NAME_IDENTIFIER) == true ? (string)stringBag[REGISTER_NAME_IDENTIFIER] : string.Empty;
                            bool luaRead = stringBag.ContainsKey(REGISTER_LUA_READ) == true ? (bool)stringBag[REGISTER_LUA_READ] : false;
                            bool luaWrite = stringBag.ContainsKey(REGISTER_LUA_WRITE) == true ? (bool)stringBag[REGISTER_LUA_WRITE] : false;
                            bool repertoireRead = stringBag.ContainsKey(REGISTER_REPERTOIRE_READ) == true ? (bool)stringBag[REGISTER_REPERTOIRE_READ] : false;
                            bool repertoireWrite = stringBag.ContainsKey(REGISTER_REPERTOIRE_WRITE) == true ? (bool)stringBag[REGISTER_REPERTOIRE_WRITE] : false;
                            // values is a comma-separated list of literals. When it is present,
                            // the register gets a generated enum as its UI type. For example, name
                            // mood with values "calm,angry" gives enum mood_enum with calm = 0 and
                            // angry = 1.
                            string values = stringBag.ContainsKey("values") == true ? (string)stringBag["values"] : string.Empty;
                            Type type = typeof(StringValue);
                            Type uiType = null;
                            if (string.IsNullOrEmpty(values) == false)
                            {
                                string enum_type_str = string.Format("{0}_enum", name);
                                // Type.GetType searches this assembly and the core library, not
                                // the dynamic enum module. CreateEnum's own check for an already
                                // emitted name is what keeps a second register from redefining
                                // mood_enum.
                                uiType = Type.GetType(enum_type_str);
                                if (uiType == null)
                                {
                                    // Split does not trim, so "calm, angry" yields the literal "
                                    // angry" with its leading space.
                                    uiType = RepertoireEnums.CreateEnum(enum_type_str, new List<string>(values.Split(new []{','})));
                                }
                            }
                            registers[name] = new RepertoireRegister(name, type, uiType, repertoireRead, repertoireWrite, luaRead, luaWrite);
                        }

                        // Bool registers take BooleanValue with no UI type; only string registers
                        // get a generated enum.
                        ObjectList boolRegisters = (ObjectList)animRegisters["bool_registers"];
                        foreach (ObjectBag boolBag in boolRegisters)
                        {
                            string name = boolBag.ContainsKey(REGISTER_NAME_IDENTIFIER) == true ? (string)boolBag[REGISTER_NAME_IDENTIFIER] : string.Empty;
                            bool luaRead = boolBag.ContainsKey(REGISTER_LUA_READ) == true ? (bool)boolBag[REGISTER_LUA_READ] : false;
                            bool luaWrite = boolBag.ContainsKey(REGISTER_LUA_WRITE) == true ? (bool)boolBag[REGISTER_LUA_WRITE] : false;
                            bool repertoireRead = boolBag.ContainsKey(REGISTER_REPERTOIRE_READ) == true ? (bool)boolBag[REGISTER_REPERTOIRE_READ] : false;
                            bool repertoireWrite = boolBag.ContainsKey(REGISTER_REPERTOIRE_WRITE) == true ? (bool)boolBag[REGISTER_REPERTOIRE_WRITE] : false;
                            registers[name] = new RepertoireRegister(name, typeof(BooleanValue), null, repertoireRead, repertoireWrite, luaRead, luaWrite);
                        }

                        ObjectList floatRegisters = (ObjectList)animRegisters["number_registers"];
                        foreach (ObjectBag floatBag in floatRegisters)
                        {

                            string name = floatBag.ContainsKey(REGISTER_NAME_IDENTIFIER) == true ? (string)floatBag[REGISTER_NAME_IDENTIFIER] : string.Empty;
                            bool luaRead = floatBag.ContainsKey(REGISTER_LUA_READ) == true ? (bool)floatBag[REGISTER_LUA_READ] : false;
                            bool luaWrite = floatBag.ContainsKey(REGISTER_LUA_WRITE) == true ? (bool)floatBag[REGISTER_LUA_WRITE] : false;
                            bool repertoireRead = floatBag.ContainsKey(REGISTER_REPERTOIRE_READ) == true ? (bool)floatBag[REGISTER_REPERTOIRE_READ] : false;
                            bool repertoireWrite = floatBag.ContainsKey(REGISTER_REPERTOIRE_WRITE) == true ? (bool)floatBag[REGISTER_REPERTOIRE_WRITE] : false;
                            if (floatBag.ContainsKey("min_value") == true) Convert.ToSingle(floatBag["min_value"]);
                            if (floatBag.ContainsKey("max_value") == true) Convert.ToSingle(floatBag["max_value"]);
                            // Number registers become NumberValue with no UI type.
                            registers[name] = new RepertoireRegister(name, typeof(NumberValue), null, repertoireRead, repertoireWrite, luaRead, luaWrite);
                        }

                        ObjectList integerRegisters = (ObjectList)animRegisters["integer_registers"];
                        foreach (ObjectBag integerBag in integerRegisters)
                        {
                            string name = integerBag.ContainsKey(REGISTER_NAME_IDENTIFIER) == true ? (string)integerBag[REGISTER_NAME_IDENTIFIER] : string.Empty;
                            bool luaRead = integerBag.ContainsKey(REGISTER_LUA_READ) == true ? (bool)integerBag[REGISTER_LUA_READ] : false;
                            bool luaWrite = integerBag.ContainsKey(REGISTER_LUA_WRITE) == true ? (bool)integerBag[REGISTER_LUA_WRITE] : false;
                            bool repertoireRead = integerBag.ContainsKey(REGISTER_REPERTOIRE_READ) == true ? (bool)integerBag[REGISTER_REPERTOIRE_READ] : false;
                            bool repertoireWrite = integerBag.ContainsKey(REGISTER_REPERTOIRE_WRITE) == true ? (bool)integerBag[REGISTER_REPERTOIRE_WRITE] : false;
                            if (integerBag.ContainsKey("min_value") == true) Convert.ToInt32(integerBag["min_value"]);
                            if (integerBag.ContainsKey("max_value") == true) Convert.ToInt32(integerBag["max_value"]);
                            // Integer registers become IntegerValue with no UI type.
                            registers[name] = new RepertoireRegister(name, typeof(IntegerValue), null, repertoireRead, repertoireWrite, luaRead, luaWrite);
                        }
                    }
                }
            }

            return registers;
        }

        /// <summary>
        /// Reads register elements from an optional registers child. Only name and type are
        /// required; elements missing either are skipped.
        /// </summary>
        public static Dictionary<string, RepertoireRegister> Import(XmlNode node, Dictionary<string, Type> registeredTypes, Dictionary<string, Type> registeredEnums)
        {
            Dictionary<string, RepertoireRegister> registers = new Dictionary<string, RepertoireRegister>();
            XmlNode registersNode = XmlHelper.GetChildNode(node, "registers");
            if (registersNode != null)
            {
                List<XmlNode> registerNodes = XmlHelper.GetChildNodes(registersNode, "register");
                foreach (XmlNode registerNode in registerNodes)
                {
                    XmlAttribute nameAttribute = registerNode.Attributes["name"];
                    XmlAttribute typeAttribute = registerNode.Attributes["type"];
                    XmlAttribute uiTypeAttribute = registerNode.Attributes["ui_type"];
                    XmlAttribute repertoireReadAttribute = registerNode.Attributes["repertoire_read"];
                    XmlAttribute repertoireWriteAttribute = registerNode.Attributes["repertoire_write"];
                    XmlAttribute luaReadAttribute = registerNode.Attributes["lua_read"];
                    XmlAttribute luaWriteAttribute = registerNode.Attributes["lua_write"];
                    if (nameAttribute != null &&
                        typeAttribute != null)
                    {
                        string name = nameAttribute.Value;
                        Type type = ExtractTypeFromRegistered(typeAttribute.Value, registeredTypes, registeredEnums);
                        Type uiType = null;
                        // Every access flag defaults to true here, the opposite of the
                        // object-definition path.
                        bool luaRead = true;
                        bool luaWrite = true;
                        bool repertoireRead = true;
                        bool repertoireWrite = true;
                        if (uiTypeAttribute != null)
                        {
                            // Like type, an unknown ui_type name gives a null UI type rather than
                            // an error.
                            uiType = ExtractTypeFromRegistered(uiTypeAttribute.Value, registeredTypes, registeredEnums);
                        }
                        if (repertoireReadAttribute != null)
                        {
                            // TryParse sets the out value to false on failure, so an unparsable
                            // flag such as "yes" turns the permission off instead of keeping the
                            // true default. The same holds for the three flags that follow.
                            bool.TryParse(repertoireReadAttribute.Value, out repertoireRead);
                        }
                        if (repertoireWriteAttribute != null)
                        {
                            bool.TryParse(repertoireWriteAttribute.Value, out repertoireWrite);
                        }
                        if (luaReadAttribute != null)
                        {
                            bool.TryParse(luaReadAttribute.Value, out luaRead);
                        }
                        if (luaWriteAttribute != null)
                        {
                            bool.TryParse(luaWriteAttribute.Value, out luaWrite);
                        }
                        // A later register element with the same name replaces the earlier entry.
                        registers[name] = new RepertoireRegister(name, type, uiType, repertoireRead, repertoireWrite, luaRead, luaWrite);
                    }
                }
            }
            return registers;
        }
    }
}
