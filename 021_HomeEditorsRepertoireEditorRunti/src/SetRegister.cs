/*
 * An output step that stores a typed value into a named register, written as a name child holding
 * the register name and a data child holding the value. Import reads the name text, then builds
 * the value from the data element's type attribute through RepertoireConfig's value types and lets
 * it read its own content. Export writes the same two children in that order.
 */
using System;
using System.Xml;
using Home.Editors.RepertoireEditor.Runtime.Helpers;

namespace Home.Editors.RepertoireEditor.Runtime
{
	public class SetRegister : OutputItem
	{
		public SetRegister()
			: base( "set_register" )
		{
			m_register = null;
			m_value = null;
		}

		// Properties
		public string Register
		{
			get { return m_register; }
			set { m_register = value; }
		}

		public RepertoireValue Value
		{
			get { return m_value; }
			set { m_value = value; }
		}

		// Methods
		public override void Export( XmlDocument document, XmlNode parent )
		{
			XmlNode outputNode = XmlHelper.CreateAndAddChildElement( document, parent, m_name );
			// Register and Value must both be set; each null check throws before that part is
			// written.
			if ( m_register == null )
			{
				throw new Exception( "Failed to export SetRegister, Register is null" );
			}

			XmlNode nameNode = XmlHelper.CreateAndAddChildElement( document, outputNode, "name" );
			nameNode.InnerText = m_register;

			XmlNode dataNode = XmlHelper.CreateAndAddChildElement( document, outputNode, "data" );
			if ( m_value == null )
			{
				throw new Exception( "Failed to export SetRegister, Value is null" );
			}

			m_value.Export( document, dataNode );
		}

		public override void Import( XmlNode node, Repertoire repertoire )
		{
			RepertoireConfig repCFG = RepertoireConfig.GetInstance();

			XmlNode nameNode = XmlHelper.GetChildNode( node, "name" );
			if ( nameNode == null )
			{
				throw new Exception( "Failed to import SetRegister, name node expected" );
			}

			// Register is assigned before the data checks, so a failure there still leaves the
			// name set on this item.
			m_register = nameNode.InnerText;

			XmlNode valueNode = XmlHelper.GetChildNode( node, "data" );
			if ( valueNode == null )
			{
				throw new Exception( "Failed to import SetRegister, data node expected" );
			}

			XmlAttribute typeAttribute = valueNode.Attributes[ "type" ];
			if ( typeAttribute == null )
			{
				throw new Exception( "Failed to import SetRegister, type attribute expected on data node" );
			}

			m_value = RepertoireValueTypes.CreateValueTypeInstance( repCFG.GetValueTypes(), typeAttribute.Value );
			m_value.Import( valueNode, repertoire );
		}

		// Members
		private string m_register;
		private RepertoireValue m_value;
	}
}
