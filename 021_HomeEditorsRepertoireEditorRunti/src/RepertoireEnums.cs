/*
 * Turns enum definitions from the config XML into real enum types at runtime, emitted into one
 * dynamic assembly shared by the process. Each literal's value is its position, so literals a, b,
 * c become 0, 1, 2. A name can be defined only once in the module. CreateEnum therefore returns
 * the existing type when called again with the same name and ignores the new literal list.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Reflection;
using System.Reflection.Emit;

namespace Home.Editors.RepertoireEditor.Runtime
{
	public static class RepertoireEnums
	{
		private static ModuleBuilder s_moduleBuilder;

		static RepertoireEnums()
		{
			AppDomain appDomain = AppDomain.CurrentDomain;
			AssemblyName aName = new AssemblyName("RepertoireEnums");
			// RunAndSave lets the emitted module be both executed and saved as
			// RepertoireEnums.dll.
			AssemblyBuilder builder = appDomain.DefineDynamicAssembly(aName, AssemblyBuilderAccess.RunAndSave);
			s_moduleBuilder = builder.DefineDynamicModule(aName.Name, aName.Name + ".dll");
		}

		private static Type GetType(string name)
		{
			return s_moduleBuilder.GetType(name);
		}

		private static bool AssemblyContainsType(string name)
		{
			return GetType(name) != null;
		}

		public static Type CreateEnum(string name, List<string> literals)
		{
			// A repeated name returns the first definition unchanged, even if its literals differ.
			if (AssemblyContainsType(name))
			{
				return GetType(name);
			}

			EnumBuilder builder = s_moduleBuilder.DefineEnum(name, TypeAttributes.Public, typeof(int));

			for (int i = 0; i < literals.Count; i++)
			{
				// Values are the literal indexes, so valid integer values for such an enum run
				// from 0 to count minus 1.
				builder.DefineLiteral(literals[i], i);
			}

			Type enumType = builder.CreateType();

			return enumType;
		}

		public static Dictionary<string, Type> Import(XmlNode node)
		{
			Dictionary<string, Type> enums = new Dictionary<string, Type>();

			XmlNode enumsNode = Helpers.XmlHelper.GetChildNode(node, "enums");

			// This is an optional node in the xml so just return silently
			if (enumsNode != null)
			{
				List<XmlNode> childEnums = Helpers.XmlHelper.GetChildNodes(enumsNode, "enum");

				foreach (XmlNode childEnumNode in childEnums)
				{
					XmlAttribute nameAttribute = childEnumNode.Attributes["name"];

					// A missing enum or literal name throws and aborts the whole import. An enum
					// with no literals is still created, with no members.
					if (nameAttribute == null)
					{
						throw new Exception("Failed to import enum, expected name attribute");
					}

					string enumName = nameAttribute.Value;

					List<XmlNode> childLiterals = Helpers.XmlHelper.GetChildNodes(childEnumNode, "enum_literal");

					List<string> literals = new List<string>();

					foreach (XmlNode childLiteralNode in childLiterals)
					{
						XmlAttribute literalNameAttribute = childLiteralNode.Attributes["name"];

						if (literalNameAttribute == null)
						{
							throw new Exception("Failed to import enum literal, expected name attribute");
						}

						literals.Add(literalNameAttribute.Value);
					}

					// Indexer assignment, so a later enum element with the same name replaces the
					// entry, though CreateEnum hands back the type emitted first.
					enums[enumName] = CreateEnum(enumName, literals);
				}
			}

			return enums;
		}
	}
}
