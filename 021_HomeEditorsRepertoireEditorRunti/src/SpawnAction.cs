/*
 * An output step carrying one typed value in a data child. The data element's type attribute
 * selects the RepertoireValue subclass from RepertoireConfig's value types. The created value then
 * reads and writes the element's contents itself.
 */
using System;
using System.Xml;
using Home.Editors.RepertoireEditor.Runtime.Helpers;

namespace Home.Editors.RepertoireEditor.Runtime
{
	public class SpawnAction : OutputItem
	{
		public SpawnAction()
			: base( "spawn_action" )
		{
			m_value = null;
		}

		// Properties
		public RepertoireValue Value
		{
			get { return m_value; }
			set { m_value = value; }
		}

		// Methods
		public override void Import( XmlNode node, Repertoire repertoire )
		{
			RepertoireConfig repCFG = RepertoireConfig.GetInstance();

			XmlNode valueNode = XmlHelper.GetChildNode( node, "data" );
			if ( valueNode == null )
			{
				throw new Exception( "Failed to import SpawnAction, expected data node" );
			}

			XmlAttribute typeAttribute = valueNode.Attributes[ "type" ];
			if ( typeAttribute == null )
			{
				throw new Exception( "Failed to import SpawnAction, expected type attribute on data node" );
			}

			m_value = RepertoireValueTypes.CreateValueTypeInstance( repCFG.GetValueTypes(), typeAttribute.Value );
			m_value.Import( valueNode, repertoire );
		}

		public override void Export( XmlDocument document, XmlNode parent )
		{
			XmlNode outputNode = XmlHelper.CreateAndAddChildElement( document, parent, m_name );
			if ( m_value == null )
			{
				throw new Exception( "Failed to export SpawnAction, value is null" );
			}

			// No type attribute is written on the data element here; whatever it contains comes
			// from the value's Export.
			XmlNode dataNode = XmlHelper.CreateAndAddChildElement( document, outputNode, "data" );
			m_value.Export( document, dataNode );
		}

		// Members
		RepertoireValue m_value;
	}
}
