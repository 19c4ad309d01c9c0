/*
 * Wraps the System.Xml calls the repertoire classes use: creating an element under a parent,
 * adding an attribute, and finding direct child elements by exact name. Reads go through
 * ReadChildElementInnerText, which returns the caller's default when no matching child exists.
 */
using System.Collections.Generic;
using System.Xml;

namespace Home.Editors.RepertoireEditor.Runtime.Helpers
{
	/// <summary>
	/// Small helpers for reading and writing the repertoire's XML elements and attributes.
	/// </summary>
	public static class XmlHelper
	{
		public static XmlNode CreateAndAddChildElement( XmlDocument document, XmlNode parent, string name )
		{
			XmlNode element = document.CreateElement( name );
			parent.AppendChild( element );
			return element;
		}

		public static void AddAttribute( XmlDocument document, XmlNode element, string name, object value )
		{
			XmlAttribute attribute = document.CreateAttribute( name );
			// Null is stored as an empty attribute value rather than leaving the attribute out.
			attribute.Value = value == null ? string.Empty : value.ToString();
			element.Attributes.Append( attribute );
		}

		/// <summary>
		/// Returns the first child element with the given name, or null.
		/// </summary>
		public static XmlNode GetChildNode( XmlNode node, string name )
		{
			foreach ( XmlNode child in node.ChildNodes )
			{
				// The NodeType test skips text, comment and whitespace nodes; Name compares
				// case-sensitively and includes any prefix.
				if ( child.NodeType == XmlNodeType.Element && child.Name == name )
					return child;
			}
			return null;
		}

		public static List<XmlNode> GetChildNodes( XmlNode node, string name )
		{
			List<XmlNode> nodes = new List<XmlNode>();
			foreach ( XmlNode child in node.ChildNodes )
			{
				if ( child.NodeType == XmlNodeType.Element && child.Name == name )
					nodes.Add( child );
			}
			return nodes;
		}

		public static string ReadChildElementInnerText( string name, XmlNode node, string defaultValue )
		{
			XmlNode child = GetChildNode( node, name );
			// A child that exists but is empty returns an empty string, not the default.
			return child == null ? defaultValue : child.InnerText;
		}

		public static XmlNode WriteChildElementInnerText( XmlDocument document, XmlNode parent, string name, string text )
		{
			XmlNode child = CreateAndAddChildElement( document, parent, name );
			child.InnerText = text;
			return child;
		}
	}
}
