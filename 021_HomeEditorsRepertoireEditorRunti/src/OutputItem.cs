/*
 * Abstract base for output steps, where m_name is the element name each subclass writes in Export
 * and matches its registry key.
 */
using System.Xml;

namespace Home.Editors.RepertoireEditor.Runtime
{
	public abstract class OutputItem
	{
		public abstract void Import( XmlNode node, Repertoire repertoire );
		public abstract void Export( XmlDocument document, XmlNode parent );

		public OutputItem( string name )
		{
			m_name = name;
		}

		// Properties
		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		// Members
		protected string m_name;
	}
}
