using System;
using System.Globalization;
using System.Xml;

namespace Banks {
	/// <summary>
	/// Collection of static methods to ease XML IO
	/// </summary>
	public static class XmlUtil {
		
		/// <summary>
		/// Read the text from the current element or the next element of
		/// the specified name
		/// </summary>
		/// <param name="rdr">XML stream to read from</param>
		/// <param name="name">Name of the element being read</param>
		/// <returns>Text of element being read</returns>
		/// <remarks>Assumes element is text only (no attributes or children)</remarks>
		public static string ReadElement(XmlReader rdr, string name) {
			// Fast path: if the reader already sits on the wanted start tag, read it without
			// scanning forward. Calling ReadToFollowing from here would skip it.
			if (rdr.Name == name && rdr.NodeType == XmlNodeType.Element) {
				return rdr.ReadElementString();
			}
			// ReadToFollowing searches forward through the rest of the document, not just the
			// current parent, so an element of the same name further along can be matched.
			if (rdr.ReadToFollowing(name)) {
				return rdr.ReadElementString();
			}
			// Thrown when the stream ends before a matching element is found.
			throw new ApplicationException("element not found");
		}
		
		/// <summary>
		/// Read the start of an element, or read the start of the next matching
		/// element if the current element doesn't match
		/// </summary>
		/// <param name="rdr">XML stream to read from</param>
		/// <param name="name">Name of element to read</param>
		/// <remarks>Handles empty elements without an error</remarks>
		public static void ReadStartElement(XmlReader rdr, string name) {
			if (rdr.Name == name && rdr.NodeType == XmlNodeType.Element) {
				rdr.ReadStartElement();
				return;
			}
			if (rdr.ReadToFollowing(name)) {
				rdr.ReadStartElement();
				return;
			}
			throw new ApplicationException("element not found");
		}
		
		/// <summary>
		/// Read through an element until reaching the end of the element with
		/// the specified name
		/// </summary>
		/// <param name="rdr">XML stream to read from</param>
		/// <param name="name">Name of element to read to</param>
		public static void ReadEndElement(XmlReader rdr, string name) {
			// Reads forward until the closing tag of the given name. If that closing tag never
			// comes, Read stops advancing at the end of the stream and an exception is thrown.
			while (rdr.NodeType != XmlNodeType.EndElement || rdr.Name != name) {
				if (!rdr.Read()) {
					throw new ApplicationException("element not found");
				}
			}
			rdr.ReadEndElement();
		}
		
		/// <summary>
		/// CLears everything (including sub-elements) from the current element and
		/// leaves the reader on the last child
		/// </summary>
		/// <param name="rdr">XML stream to read from</param>
		/// <remarks>Useful when encountering an unknown element and don't want to
		/// rely on the child/sub document method</remarks>
		public static void ReadToEndOfSiblings(XmlReader rdr) {
			// The depth is captured before the loop. Reading continues while nodes are at or below
			// this depth, and stops on the first shallower node or at the end of the stream.
			int depth = rdr.Depth;
			while (rdr.Read() && rdr.Depth >= depth);
		}

		/// <summary>
		/// Parses a float written with the invariant culture; text that earlier saves wrote under
		/// a comma culture falls back to the current culture
		/// </summary>
		public static float ParseFloat(string text) {
			float result;
			if (Single.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result)) {
				return result;
			}
			return Single.Parse(text);
		}
	}
}
