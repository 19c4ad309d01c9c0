/*
 * Reads and writes repertoire data as XML. ReadFromFile loads a document, requires a root
 * "repertoire" element and passes it to Repertoire.ParseXml, while WriteToFile opens a
 * tab-indented writer and lets the repertoire write itself. Node types call the internal helpers
 * during that parse or write to locate elements or attributes by name and route each value through
 * ParseXml or WriteXml. Those two either reflect into a RepertoireNode subclass or convert enums
 * and primitives by a type-name key, and parse failures go into the shared PluginResult rather
 * than being thrown.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Reflection;
using Home.Anim.Repertoire;
using Home.Anim;
using Home.Plugin;

namespace Home.Anim.Repertoire
{
	public class RepertoireSerializer
	{
		public static Repertoire ReadFromFile(string file)
		{
			PluginResult result = new PluginResult();
			// The fresh PluginResult is not handed back, so errors recorded while parsing stay
			// invisible to this caller.
			return ReadFromFile(file, result);
		}

		public static Repertoire ReadFromFile(string file, PluginResult result)
		{
			if (!System.IO.File.Exists(file))
				throw new Exception("The file does not exist: " + file);

			XmlDocument xmlDoc = new XmlDocument();
			// Any load exception is replaced by a generic message and the original exception is
			// not kept.
			try { xmlDoc.Load(file); }
			catch { throw new Exception("The file is not a valid xml document: " + file); }

			// Queried on the document, this path matches only a root element named "repertoire".
			XmlNode rep = xmlDoc.SelectSingleNode("repertoire");
			if (rep == null)
				throw new Exception("The xml file does not contain valid repertoire data: " + file);

			return Repertoire.ParseXml(rep, result);
		}

		public static bool WriteToFile(Repertoire r, string file)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.IndentChars = ("\t");
			XmlWriter writer;

			// Only a failure to create the writer yields false; exceptions raised while writing
			// propagate.
			try { writer = XmlWriter.Create(file, settings); }
			catch { return false; }

			writer.WriteStartDocument(); 

			r.WriteXml(writer);

			writer.WriteEndDocument();
			writer.Close();
			return true;
		}

		internal static T ParseElement<T>(string name, XmlNode parentNode, T defaultValue, PluginResult result)
		{
			T element = defaultValue;
			// Only the first matching child is used, and a missing element keeps the default
			// without reporting an error.
			XmlNode node = parentNode.SelectSingleNode(name);

			if (node != null)
			{
				element = (T)ParseXml<T>(node, defaultValue, result);
			}

			return element;
		}

		internal static List<T> ParseElementList<T>(string name, XmlNode parentNode, T defaultValue, PluginResult result)
		{
			List<T> result_out = new List<T>();
			XmlNodeList nodeList = parentNode.SelectNodes(name);

			foreach (XmlNode node in nodeList)
			{
				T element = (T)ParseXml<T>(node, defaultValue, result);
				// Null results from unsupported types, or a null default after a failed parse, are
				// dropped, so the list can be shorter than the matched nodes.
				if (element != null)
					result_out.Add(element);
			}

			return result_out;
		}

		internal static List<T> ParseContainedElementList<T>(string elementName, string containerName, XmlNode parentNode, T defaultValue, PluginResult result)
		{
			List<T> result_out = new List<T>();
			XmlNode container = parentNode.SelectSingleNode(containerName);

			if (container != null)
			{
				// A missing container gives an empty list, never null.
				result_out = ParseElementList<T>(elementName, container, defaultValue, result);
			}

			return result_out;
		}

		internal static T ParseAttribute<T>(string attributeName, XmlNode parentNode, T defaultValue, PluginResult result)
		{
			T node_out = defaultValue;
			// The attribute's FirstChild is its text node, which ParseXml reads like element text.
			XmlNode node = parentNode.Attributes.GetNamedItem(attributeName);

			if (node != null)
			{
				node_out = (T)ParseXml<T>(node, defaultValue, result);
			}

			return node_out;
		}

		internal static void WriteContainedElementList<T>(List<T> elementList, string listName, XmlWriter writer)
		{
			// A null name suits RepertoireNode lists, because their WriteXml is invoked with only
			// the writer.
			WriteContainedElementList<T>(elementList, listName, null, writer);
		}

		internal static void WriteContainedElementList<T>(List<T> elementList, string listName, string elementName, XmlWriter writer)
		{
			// Nothing is written for an empty list, not even the container, and reading it back
			// gives an empty list.
			if (elementList == null || elementList.Count == 0)
				return;

			writer.WriteStartElement(listName);
			WriteElementList<T>(elementList, elementName, writer);
			writer.WriteEndElement();
		}

		internal static void WriteElementList<T>(List<T> elementList, XmlWriter writer)
		{
			WriteElementList<T>(elementList, null, writer);
		}

		internal static void WriteElementList<T>(List<T> elementList, string elementName, XmlWriter writer)
		{
			if (elementList == null || elementList.Count == 0)
				return;

			foreach (T element in elementList)
				WriteXml<T>(element, elementName, writer);
		}

		internal static void WriteElement<T>(T element, string elementName, XmlWriter writer)
		{
			if (element == null)
				return;

			WriteXml<T>(element, elementName, writer);
		}

		private static string GetTypeKey(Type type)
		{
			// typeof(float?) maps to "System.Nullable[System.Single]", giving the switches a short
			// key instead of the generic FullName.
			Type underlying = Nullable.GetUnderlyingType(type);
			if (underlying != null)
				return "System.Nullable[" + underlying.FullName + "]";
			return type.FullName;
		}

		internal static object ParseXml<T>(XmlNode node, T defaultValue, PluginResult result)
		{
			Type type = typeof(T);
			// RepertoireNode itself fails IsSubclassOf, and reflection errors here lie outside the
			// try, so they propagate.
			if (type.IsSubclassOf(typeof(RepertoireNode)))
			{
				MethodInfo method = type.GetMethod("ParseXml", BindingFlags.Static | BindingFlags.NonPublic);
				return method.Invoke(null, new object[] { node, result });
			}
			try
			{
				switch (GetTypeKey(type))
				{
					case "Home.Anim.Repertoire.Animation+AnimationType":
					case "Home.Anim.Repertoire.OutputItem+DataType":
					case "Home.Anim.Repertoire.Condition+ComparisonType":
					case "Home.Anim.Repertoire.Condition+ValueType":
					case "Home.Anim.Repertoire.Duration+DurationType":
					case "Home.Anim.Repertoire.Attribute+AttributeType":
						// Text "a:b" parses as member a_b, case-insensitively.
						return Enum.Parse(type, node.FirstChild.Value.Replace(':','_'), true);
					case "Home.Anim.Repertoire.EaseInOut+CurveType":
						return Enum.Parse(typeof(EaseInOut.CurveType), node.FirstChild.Value.Replace('-', '_'), true);
					case "System.String":
						// An empty element has no FirstChild, so the resulting exception is caught
						// and the default is returned.
						return node.FirstChild.Value;
					case "System.Single":
					case "System.Nullable[System.Single]":
						return Single.Parse(node.FirstChild.Value, System.Globalization.CultureInfo.InvariantCulture);
					case "System.Int32":
					case "System.Nullable[System.Int32]":
						// Unlike the float case, this parses with the current culture.
						return Int32.Parse(node.FirstChild.Value);
					case "System.Boolean":
						return Boolean.Parse(node.FirstChild.Value);
					default:
						// Unsupported types return null silently, not the default.
						return null;
				}
			}
			catch
			{
				result.Error("Error parsing " + node.Name + " node for type " + type.Name);
				return defaultValue;
			}
		}

		internal static void WriteXml<T>(T element, string elementName, XmlWriter writer)
		{
			Type type = typeof(T);
			if (type.IsSubclassOf(typeof(RepertoireNode)))
			{
				MethodInfo method = type.GetMethod("WriteXml", BindingFlags.Instance | BindingFlags.NonPublic);
				method.Invoke(element, new object[] { writer });
				return;
			}

			string value;
			switch (GetTypeKey(type))
			{
				case "Home.Anim.Repertoire.Animation+AnimationType":
				case "Home.Anim.Repertoire.OutputItem+DataType":
				case "Home.Anim.Repertoire.Condition+ComparisonType":
				case "Home.Anim.Repertoire.Condition+ValueType":
				case "Home.Anim.Repertoire.Duration+DurationType":
				case "Home.Anim.Repertoire.Attribute+AttributeType":
					// Reverses the parse mapping, so a_b is written as "a:b" and reads back as the
					// same member.
					value = element.ToString().Replace('_',':');
					break;
				case "Home.Anim.Repertoire.EaseInOut+CurveType":
					value = element.ToString().Replace('_', '-');
					break;
				case "System.Boolean":
					// Boolean.ToString gives "True", lowered to "true", which Boolean.Parse
					// accepts.
					value = element.ToString().ToLower();
					break;
				case "System.Single":
				case "System.Nullable[System.Single]":
					// The invariant culture writes 1.5 as "1.5", matching how the parser reads it.
					value = ((float)(object)element).ToString(System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "System.String":
				case "System.Int32":
				case "System.Nullable[System.Int32]":
					value = element.ToString();
					break;
				default:
					// Unsupported types produce an empty element.
					value = "";
					break;
			}
			writer.WriteElementString(elementName, value);
		}
	}
}
