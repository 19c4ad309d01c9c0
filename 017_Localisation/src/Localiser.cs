/*
 * Answers text lookups from an XML localisation file held in static state: Init loads the document
 * and stores a default region, and every lookup builds an XPath over the Region/Tool/Page/Phrase
 * path with XPathLiteral-quoted names. GetStrings lists a page's semantic names or translation
 * texts. GetString returns one translation or a not-translated marker. The pair methods join the
 * two by looking up each semantic name with GetString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Localisation

{
	public class Localiser		// Finds selected localised text...
	{
		/// <summary>
		/// Shared by all lookups; Init must run first, because the GetString and region-taking
		/// GetStrings overloads read it without a null check.
		/// </summary>
		private static XmlDocument _xmlDocument = null;
		private static string _region = null;

		public static bool Init(string filename, string region)
		{
			_xmlDocument = new XmlDocument();
			// With no resolver, Load does not fetch external DTDs or entities that the file refers
			// to.
			_xmlDocument.XmlResolver = null;
			_xmlDocument.Load(filename);

			_region = region;

			if (_xmlDocument == null)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Init for the callers that give the region with each lookup; the lookups without one
		/// use "English", the region the other callers name.
		/// </summary>
		public static bool Init(string filename)
		{
			return Init(filename, "English");
		}

		/// <summary>
		/// Items come back in input order, each with its translation in the current region, with x
		/// and y passed to GetString as the tool and page names; an item missing from the page gets
		/// the not-translated marker.
		/// </summary>
		public static List<KeyValuePair<string, string>> GetLocalisationPairs(string x, string y, List<string> items)
		{
			List<KeyValuePair<string, string>> list;

			list = new List<KeyValuePair<string, string>>();

			foreach (string item in items)
			{
				string translation = GetString(x,y,item);
				list.Add(new KeyValuePair<string, string>(item, translation));
			}

			return list;
		}

		public static List<KeyValuePair<string, string>> GetStringPairs(string toolName, string pageName)
		{
			List<KeyValuePair<string, string>> mappings;
			List<string> canonicalStrings;

			mappings = new List<KeyValuePair<string, string>>();

			canonicalStrings = GetStrings(toolName, pageName, false);

			for (int n = 0; n < canonicalStrings.Count; n++)
			{
				// Each translation is looked up by its semantic name, so a Phrase with no
				// Translation text gets the not-translated marker and later pairs stay aligned.
				mappings.Add(new KeyValuePair<string,string>(canonicalStrings[n], GetString(toolName, pageName, canonicalStrings[n])));
			}

			return mappings;
		}

		public static List<string> GetStrings(string toolName, string pageName, bool translate)
		{
			string query = String.Format("/Localisation/Regions/Region[@name={0}]/Tools/Tool[@name={1}]/Dictionary/Page[@name={2}]/Phrases/Phrase/@semantic", XPathLiteral(_region), XPathLiteral(toolName), XPathLiteral(pageName));
			string queryTranslated = String.Format("/Localisation/Regions/Region[@name={0}]/Tools/Tool[@name={1}]/Dictionary/Page[@name={2}]/Phrases/Phrase/Translation/text()", XPathLiteral(_region), XPathLiteral(toolName), XPathLiteral(pageName));

			// With translate true, the list holds Translation text nodes, so a Phrase without text
			// adds nothing and indices need not match the semantic list.
			string selectedQuery = translate ? queryTranslated : query;

			List<string> strings = new List<string>();

			if (_xmlDocument == null)
			{
				return strings;
			}

			XmlNodeList list = _xmlDocument.SelectNodes(selectedQuery);

			foreach (XmlNode node in list)
			{
				strings.Add(node.Value);
			}

			return strings;
		}

		public static List<string> GetStrings(string toolName, string pageName)
		{
			return GetStrings(_region, toolName, pageName);
		}

		public static List<string> GetStrings(string region, string toolName, string pageName)
		{
			string query = String.Format("/Localisation/Regions/Region[@name={0}]/Tools/Tool[@name={1}]/Dictionary/Page[@name={2}]/Phrases/Phrase/@semantic", XPathLiteral(region), XPathLiteral(toolName), XPathLiteral(pageName));
			
			XmlNodeList list = _xmlDocument.SelectNodes(query);

			List<string> strings = new List<string>();

			// The query ends in @semantic, so each selected node is an attribute.
			foreach (XmlAttribute node in list)
			{
				strings.Add(node.Value);
			}

			return strings;
		}

		public static string GetString(string toolName, string pageName, string semanticName)
		{
			return GetString(_region, toolName, pageName, semanticName);
		}

		public static string GetString(string region, string toolName, string pageName, string semanticName)
		{
			string queryTranslated = "/Localisation/Regions/Region[@name={0}]/Tools/Tool[@name={1}]/Dictionary/Page[@name={2}]/Phrases/Phrase[@semantic={3}]/Translation/text()";

			string query;
			XmlNodeList list;

			query = String.Format(queryTranslated, XPathLiteral(region), XPathLiteral(toolName), XPathLiteral(pageName), XPathLiteral(semanticName));
			list = _xmlDocument.SelectNodes(query);

			// A missing Phrase, or one whose Translation has no text, returns a marker instead of
			// null: GetString("Editor","Main","Save") gives "*NOT TRANSLATED* Editor/Main/Save".
			if (list.Count == 0)
			{
				return String.Format("*NOT TRANSLATED* {0}/{1}/{2}", toolName, pageName, semanticName);
			}
			else
			{
				// When several text nodes match, only the first in document order is returned.
				return list[0].Value;
			}
		}

		// Builds an XPath string literal that is safe for any value, including quotes.
		private static string XPathLiteral(string value)
		{
			if (value == null)
			{
				return "''";
			}

			if (!value.Contains("'"))
			{
				return "'" + value + "'";
			}

			if (!value.Contains("\""))
			{
				return "\"" + value + "\"";
			}

			// A value holding both quote kinds is split at each single quote and rejoined with
			// concat: a'b"c becomes concat('a',"'",'b"c').
			return "concat('" + value.Replace("'", "',\"'\",'") + "')";
		}
	}
}
