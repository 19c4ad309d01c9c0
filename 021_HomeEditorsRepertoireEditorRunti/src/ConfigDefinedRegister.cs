using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Globalization;

namespace Home.Editors.RepertoireEditor.Runtime
{
	/// <summary>
	/// A register declared in the XML config; every setter throws, so these stay as loaded for the
	/// life of the config.
	/// </summary>
	public class ConfigDefinedRegister : IRegister
	{
		/// <summary>
		/// Shared message for every setter that rejects a change.
		/// </summary>
		private static string s_readOnlyException = "Core registers are read only and cannot be modified";

		string m_name;
		// This is the base type being manipulated by the register, if this type is a actual value then this should be the same as m_uiType
		Type m_type;
		// This is the type used within the UI, if this is a enum, it will be filled with the enum values via the xml
		Type m_uiType;
		// Indication of whether a user can read/write to it via the repertoire editor
		bool m_repertoireRead;
		bool m_repertoireWrite;
		// Indication of whether Lua can read/write to it
		bool m_luaRead;
		bool m_luaWrite;
		// Register is internal only
		bool m_internalOnly;
		// Maximum and minimum values that this register can be set with
		object m_min;
		object m_max;
		string m_values;

		public ConfigDefinedRegister(string name, Type type, Type uiType, bool repertoireRead, bool repertoireWrite, bool luaRead, bool luaWrite, bool internalOnly, object min, object max, string values)
		{
			m_name = name;
			m_type = type;
			m_uiType = uiType;
			m_repertoireRead = repertoireRead;
			m_repertoireWrite = repertoireWrite;
			m_luaRead = luaRead;
			m_luaWrite = luaWrite;
			m_min = min;
			m_max = max;
			m_values = values;
			m_internalOnly = internalOnly;
		}

		public string Name
		{
			get { return m_name; }
			// Core registers cannot be changed at runtime
			set { throw new Exception(s_readOnlyException); }
		}

		public Type BaseType
		{
			get { return m_type; }
			// Core registers cannot be changed at runtime
			set { throw new Exception(s_readOnlyException); }
		}

		public Type UIType
		{
			get { return m_uiType; }
			// Core registers cannot be changed at runtime
			set { throw new Exception(s_readOnlyException); }
		}

		public bool RepertoireWrite
		{
			get { return m_repertoireWrite; }
			// User cannot change this
			set { throw new Exception(s_readOnlyException); }
		}

		public bool InternalOnly
		{
			get { return m_internalOnly; }
			// User cannot change this
			set { throw new Exception(s_readOnlyException); }
		}

		/***
		Core configuration that defines what can be done with the register
		***/

		public bool RepertoireRead
		{
			get { return m_repertoireRead; }
			set { throw new Exception(s_readOnlyException); }
		}

		public bool LuaRead
		{
			get { return m_luaRead; }
			set { throw new Exception(s_readOnlyException); }
		}

		public bool LuaWrite
		{
			get { return m_luaWrite; }
			set { throw new Exception(s_readOnlyException); }
		}

		/***
		Limits
		***/

		public object Min
		{
			get { return m_min; }
			set { throw new Exception(s_readOnlyException); }
		}

		public object Max
		{
			get { return m_max; }
			set { throw new Exception(s_readOnlyException); }
		}

		public string Values
		{
			get { return m_values; }
			set { throw new Exception(s_readOnlyException); }
		}

		public bool IsCore
		{
			// All registers coming from the Xml config are core registers
			get { return true; }
		}

		/// <summary>
		/// Only NumberValue and IntegerValue count as numeric; an enum ui type over IntegerValue
		/// still counts.
		/// </summary>
		public bool IsTypeNumeric()
		{
			if(m_type != null)
			{
				if (m_type == typeof(NumberValue) ||
					m_type == typeof(IntegerValue))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Checks whether a raw value or RepertoireValue can be compared against this register's
		/// type.
		/// </summary>
		public bool CanCompare(object obj)
		{
			if(m_type == typeof(NumberValue))
			{
				if(obj is float || 
					obj is double ||
					obj is float)
				{
					return true;
				}
			}

			if(m_type == typeof(IntegerValue))
			{
				if(obj is int)
				{
					// For enum-backed integers the value is an index into the enum names, e.g.
					// three literals allow 0 to 2.
					if (m_uiType != null && m_uiType.IsEnum)
					{
						string[] enumNames = Enum.GetNames(m_uiType);

						int idx = Convert.ToInt32(obj);
						if (idx < 0 || idx >= enumNames.Length)
						{
							// Out-of-range indices throw rather than returning false.
							throw new Exception(string.Format("Index is out of range must be between {0}:{1}", 0, enumNames.Length - 1));
						}
					}

					return true;
				}
			}

			if(m_type == typeof(StringValue))
			{
				if(obj is string)
				{
					return true;
				}
			}

			if(m_type == typeof(BooleanValue))
			{
				if(obj is bool)
				{
					return true;
				}
			}

			// Reached for any type not matched above, or when the raw value had the wrong CLR
			// type.
			if(obj is RepertoireValue)
			{
				RepertoireValue value = obj as RepertoireValue;
				return m_type != null && m_type.Equals(value.GetType());
			}

			return false;
		}

		public void Delete()
		{
			throw new Exception("Core registers cannot be deleted");
		}
	}

	public class ConfigDefinedRegisterHelper
	{
		/// <summary>
		/// Value types are checked before enums, so a name present in both resolves to the value
		/// type.
		/// </summary>
		private static Type ExtractTypeFromRegistered(string identifier, Dictionary<string, Type> registeredTypes, Dictionary<string, Type> registeredEnums)
		{
			Type type = null;

			if (registeredTypes.ContainsKey(identifier))
			{
				type = registeredTypes[identifier];
			}
			else if (registeredEnums.ContainsKey(identifier))
			{
				type = registeredEnums[identifier];
			}

			return type;
		}

		public static Dictionary<string, IRegister> Import(XmlNode node, Dictionary<string, Type> registeredTypes, Dictionary<string, Type> registeredEnums)
		{
			Dictionary<string, IRegister> registers = new Dictionary<string, IRegister>();

			XmlNode registerNode = Helpers.XmlHelper.GetChildNode(node, "registers");

			// This is an optional node in the xml so just return silently
			if (registerNode != null)
			{
				List<XmlNode> childNodes = Helpers.XmlHelper.GetChildNodes(registerNode, "register");

				foreach (XmlNode childNode in childNodes)
				{
					XmlAttribute nameAttribute = childNode.Attributes["name"];
					XmlAttribute typeAttribute = childNode.Attributes["type"];
					XmlAttribute uiTypeAttribute = childNode.Attributes["ui_type"];
					XmlAttribute repertoireReadAttribute = childNode.Attributes["repertoire_read"];
					XmlAttribute repertoireWriteAttribute = childNode.Attributes["repertoire_write"];
					XmlAttribute luaReadAttribute = childNode.Attributes["lua_read"];
					XmlAttribute luaWriteAttribute = childNode.Attributes["lua_write"];
					XmlAttribute minAttribute = childNode.Attributes["min"];
					XmlAttribute maxAttribute = childNode.Attributes["max"];
					XmlAttribute internalAttribute = childNode.Attributes["internal"];

					// Registers without name or type are skipped silently; an unresolvable type
					// leaves BaseType null.
					if (nameAttribute != null && typeAttribute != null)
					{
						string name = nameAttribute.Value;
						Type type = ExtractTypeFromRegistered(typeAttribute.Value, registeredTypes, registeredEnums);
						Type uiType = null;
						// Permissions default to allowed when their attribute is absent.
						bool repRead = true;
						bool repWrite = true;
						bool luaRead = true;
						bool luaWrite = true;
						object min = null;
						object max = null;
						string values = null;
						bool internalOnly = false;

						if (uiTypeAttribute != null)
						{
							// Values keeps the raw ui_type name even when it resolves to no type.
							values = uiTypeAttribute.Value;
							uiType = ExtractTypeFromRegistered(uiTypeAttribute.Value, registeredTypes, registeredEnums);
						}

						if(repertoireReadAttribute != null)
						{
							// TryParse writes false into the out variable when parsing fails, so a
							// malformed flag turns the permission off rather than keeping the
							// default.
							bool.TryParse(repertoireReadAttribute.Value, out repRead);
						}

						if(repertoireWriteAttribute != null)
						{
							bool.TryParse(repertoireWriteAttribute.Value, out repWrite);
						}

						if(luaReadAttribute != null)
						{
							bool.TryParse(luaReadAttribute.Value, out luaRead);
						}

						if(luaWriteAttribute != null)
						{
							bool.TryParse(luaWriteAttribute.Value, out luaWrite);
						}

						if(minAttribute != null)
						{
							float minValue = 0;
							// Limits are always stored as boxed floats; a malformed number becomes
							// 0.
							float.TryParse(minAttribute.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out minValue);
							min = minValue;
						}

						if(maxAttribute != null)
						{
							float maxValue = 0;
							float.TryParse(maxAttribute.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out maxValue);
							max = maxValue;
						}

						if(internalAttribute != null)
						{
							// A malformed internal flag leaves the register visible to all
							// profiles.
							bool.TryParse(internalAttribute.Value, out internalOnly);
						}

						// A duplicate register name replaces the earlier one.
						registers[name] = new ConfigDefinedRegister(name, type, uiType, repRead, repWrite, luaRead, luaWrite, internalOnly, min, max, values);
					}
				}
			}

			return registers;
		}
	}
}
