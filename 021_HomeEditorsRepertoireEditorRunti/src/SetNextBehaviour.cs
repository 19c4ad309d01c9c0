/*
 * An output step holding one typed value in a data child, whose type attribute picks the
 * RepertoireValue subclass. Import looks up that type among the value types from RepertoireConfig,
 * creates an instance and lets it read the data element. Export creates the data element and lets
 * the value write into it.
 */
using System;
using System.Xml;
using Home.Editors.RepertoireEditor.Runtime.Helpers;

namespace Home.Editors.RepertoireEditor.Runtime
{
	public class SetNextBehaviour : OutputItem
	{
		public SetNextBehaviour()
			: base( "set_next_behaviour" )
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
				throw new Exception( "Failed to import SetNextBehaviour, expected data node" );
			}

			XmlAttribute typeAttribute = valueNode.Attributes[ "type" ];
			if ( typeAttribute == null )
			{
				throw new Exception( "Failed to import SetNextBehaviour, expected type attribute on data node" );
			}

			// The instance must exist before its own Import can run, so the type is resolved
			// first; a missing data element or type attribute fails before anything is assigned.
			m_value = RepertoireValueTypes.CreateValueTypeInstance( repCFG.GetValueTypes(), typeAttribute.Value );
			m_value.Import( valueNode, repertoire );
		}

		public override void Export( XmlDocument document, XmlNode parent )
		{
			XmlNode outputNode = XmlHelper.CreateAndAddChildElement( document, parent, m_name );
			if ( m_value == null )
			{
				throw new Exception( "Failed to export SetNextBehaviour, missing name value" );
			}

			XmlNode valueNode = XmlHelper.CreateAndAddChildElement( document, outputNode, "data" );
			m_value.Export( document, valueNode );
		}

		// Members
		RepertoireValue m_value;
	}
}
