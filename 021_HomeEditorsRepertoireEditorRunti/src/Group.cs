/*
 * Holds a named group of emotes and converts it to and from a GROUP element with a name attribute
 * and EMOTE children. Import chooses the emote subtype for each child from the name of its second
 * attribute and hands the node to that subtype's Import. Export writes the group element and lets
 * each emote append its own child in list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Home.Editors.RepertoireEditor.Runtime.Helpers;

namespace Home.Editors.RepertoireEditor.Runtime
{
	public class Group
	{
		public Group( string name )
		{
			m_name = name;
			m_emotes = new List<Emote>();
		}

		// Properties
		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public List<Emote> Emotes
		{
			get { return m_emotes; }
			set { m_emotes = value; }
		}

		// Methods
		public static Group Import( XmlNode node, Repertoire repertoire )
		{
			XmlAttribute nameAttribute = node.Attributes[ "name" ];
			if ( nameAttribute == null )
			{
				throw new Exception( "Failed to import emote group, name attribute expected" );
			}

			Group group = new Group( nameAttribute.Value );
			List<XmlNode> EMOTE_nodes = XmlHelper.GetChildNodes( node, "EMOTE" );
			foreach ( XmlNode EMOTE_node in EMOTE_nodes )
			{
				// The subtype is chosen by attribute position, so a child with fewer than two
				// attributes cannot be classified; an EMOTE whose second attribute is named mood
				// goes to MoodEmote.Import.
				if ( EMOTE_node.Attributes.Count < 2 )
				{
					throw new Exception( "Failed to import emote, resource attribute expected" );
				}

				// A second attribute named anything other than action, behaviour or mood matches
				// no branch, and that child is dropped without error.
				string typeString = EMOTE_node.Attributes[ 1 ].Name;
				if ( typeString == "action" )
				{
					group.Emotes.Add( ActionEmote.Import( EMOTE_node, repertoire ) );
				}

				if ( typeString == "behaviour" )
				{
					group.Emotes.Add( BehaviourEmote.Import( EMOTE_node, repertoire ) );
				}

				if ( typeString == "mood" )
				{
					group.Emotes.Add( MoodEmote.Import( EMOTE_node, repertoire ) );
				}
			}

			return group;
		}

		public void Export( XmlDocument document, XmlNode parent )
		{
			XmlNode groupNode = XmlHelper.CreateAndAddChildElement( document, parent, "GROUP" );
			XmlHelper.AddAttribute( document, groupNode, "name", m_name );

			foreach ( Emote emote in m_emotes )
			{
				emote.Export( document, groupNode );
			}
		}

		// Members
		private string m_name;
		private List<Emote> m_emotes;
	}
}
