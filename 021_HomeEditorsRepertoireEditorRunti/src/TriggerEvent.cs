/*
 * An output step that refers to a named event from RepertoireConfig together with a typed value,
 * stored as a name child and a data child. Import resolves the name against the configured events,
 * builds the value from the data element's type attribute and checks that the event accepts it.
 * Export writes both children and repeats the check.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Home.Editors.RepertoireEditor.Runtime.Helpers;

namespace Home.Editors.RepertoireEditor.Runtime
{
	public class TriggerEvent : OutputItem
	{
		public TriggerEvent()
			: base( "trigger_event" )
		{
			m_event = null;
			m_value = null;
		}

		// Properties
		public RepertoireEvent Event
		{
			get { return m_event; }
			set { m_event = value; }
		}

		public RepertoireValue Value
		{
			get { return m_value; }
			set { m_value = value; }
		}

		// Methods
		public override void Import( XmlNode node, Repertoire repertoire )
		{
			RepertoireConfig repCFG = RepertoireConfig.GetInstance();

			// Find the event name
			XmlNode nameNode = XmlHelper.GetChildNode( node, "name" );
			if ( nameNode == null )
			{
				throw new Exception( "Failed to import TriggerEvent, expected name node" );
			}

			Dictionary<string, RepertoireEvent> objectEvents = repCFG.GetEvents();
			// TryGetValue leaves m_event null for an unknown name, which triggers the early return
			// below; m_value then stays null too, so a later Export of this item throws.
			objectEvents.TryGetValue( nameNode.InnerText, out m_event );
			if ( m_event == null )
			{
				// Not fatal, just don't import as an event may have been deleted
				return;
			}

			// Import the event value
			XmlNode valueNode = XmlHelper.GetChildNode( node, "data" );
			if ( valueNode == null )
			{
				throw new Exception( "Failed to import TriggerEvent, expected data node" );
			}

			XmlAttribute typeAttribute = valueNode.Attributes[ "type" ];
			if ( typeAttribute == null )
			{
				throw new Exception( "Failed to import TriggerEvent, expected type attribute on data node" );
			}

			m_value = RepertoireValueTypes.CreateValueTypeInstance( repCFG.GetValueTypes(), typeAttribute.Value );
			m_value.Import( valueNode, repertoire );
			// The check needs the imported value, so it comes after m_value.Import, and a mismatch
			// fails the whole import.
			if ( !m_event.CanAssignFrom( m_value ) )
			{
				throw new Exception( "Failed to import TriggerEvent, event value mismatch" );
			}
		}

		public override void Export( XmlDocument document, XmlNode parent )
		{
			XmlNode outputNode = XmlHelper.CreateAndAddChildElement( document, parent, m_name );
			if ( m_event == null )
			{
				throw new Exception( "Failed to export TriggerEvent, Event is null" );
			}

			XmlNode nameNode = XmlHelper.CreateAndAddChildElement( document, outputNode, "name" );
			nameNode.InnerText = m_event.Name;

			if ( m_value == null )
			{
				throw new Exception( "Failed to export TriggerEvent, Value is null" );
			}

			XmlNode dataNode = XmlHelper.CreateAndAddChildElement( document, outputNode, "data" );
			m_value.Export( document, dataNode );

			// Here the check comes after the data has been written, so a mismatch throws with the
			// name and data elements already in the document.
			if ( !m_event.CanAssignFrom( m_value ) )
			{
				throw new Exception( "Failed to export TriggerEvent, event value mismatch" );
			}
		}

		// Members
		private RepertoireEvent m_event;
		private RepertoireValue m_value;
	}
}
