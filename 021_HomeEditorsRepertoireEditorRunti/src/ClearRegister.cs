/*
 * Represents an output step naming one register: Import copies the text of the single name child
 * into Register, and Export writes it back under an element named after the item, so the text
 * round-trips unchanged.
 */
using System;
using System.Xml;
using Home.Editors.RepertoireEditor.Runtime.Helpers;

namespace Home.Editors.RepertoireEditor.Runtime
{
	public class ClearRegister : OutputItem
	{
		public ClearRegister()
			: base( "clear_register" )
		{
			m_register = null;
		}

		// Properties
		public string Register
		{
			get { return m_register; }
			set { m_register = value; }
		}

		// Methods
		public override void Import( XmlNode node, Repertoire repertoire )
		{
			RepertoireConfig repCFG = RepertoireConfig.GetInstance();

			XmlNode nameNode = XmlHelper.GetChildNode( node, "name" );
			// A missing name element is fatal, but an empty one is accepted and gives an empty
			// Register.
			if ( nameNode == null )
			{
				throw new Exception( "Failed to import Clear Register, expected name node" );
			}

			m_register = nameNode.InnerText;
		}

		public override void Export( XmlDocument document, XmlNode parent )
		{
			XmlNode outputNode = XmlHelper.CreateAndAddChildElement( document, parent, m_name );
			if ( m_register == null )
			{
				throw new Exception( "Failed to export Clear Register, register is null" );
			}

			XmlNode nameNode = XmlHelper.CreateAndAddChildElement( document, outputNode, "name" );
			nameNode.InnerText = m_register;
		}

		// Members
		string m_register;
	}
}
