using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ExportConfigRunner
{
	/// <summary>
	/// List helpers and XML (de)serialisation of a type, as the export tools share them.
	/// </summary>
	public class TUtils<T>
	{
		public static bool IsInList(IEnumerable<T> list, T item)
		{
			foreach (T t in list)
			{
				if (Equals(t, item))
					return true;
			}
			return false;
		}

		public static void Append(List<T> list, IEnumerable<T> items)
		{
			list.AddRange(items);
		}

		/// <summary>Keeps the first of each value, in order.</summary>
		public static List<T> GetRemovedDuplicates(List<T> list)
		{
			List<T> result = new List<T>();
			foreach (T t in list)
			{
				if (!result.Contains(t))
					result.Add(t);
			}
			return result;
		}

		/// <summary>Null when the file is not a serialised T.</summary>
		public static T LoadObjectFromFile(string filename)
		{
			using (StreamReader reader = new StreamReader(filename))
			{
				try
				{
					return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
				}
				catch (InvalidOperationException)
				{
					return default(T);
				}
			}
		}

		/// <summary>Without an XML declaration, so the text may be saved in any encoding.</summary>
		public static string ObjToString(T obj)
		{
			StringWriter writer = new StringWriter();
			using (XmlWriter xml = XmlWriter.Create(writer, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
				new XmlSerializer(typeof(T)).Serialize(xml, obj);
			return writer.ToString();
		}

		public static T StringToObj(string str)
		{
			using (StringReader reader = new StringReader(str))
			{
				return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
			}
		}
	}
}
