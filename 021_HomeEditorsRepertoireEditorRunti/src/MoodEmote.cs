/*
 * Reads and writes an emote that refers to a mood, stored as an EMOTE element. Import takes name
 * and mood from the first two attributes by position, and the optional script settings by
 * attribute name. Export writes name and mood first, which lets the positional read recover them.
 */
using System;
using System.Xml;
using Home.Editors.RepertoireEditor.Runtime.Helpers;

namespace Home.Editors.RepertoireEditor.Runtime
{
	public class MoodEmote : Emote
	{
		public MoodEmote( string name, string resource, string objectID, FocusAppScriptType scriptType )
			: base( name, resource, objectID, scriptType )
		{
		}

		// Methods
		public static MoodEmote Import( XmlNode node, Repertoire repertoire )
		{
			MoodEmote emote = null;

			// Any node other than an EMOTE element with at least two attributes yields null rather
			// than an exception.
			if ( node.Name == "EMOTE" && node.Attributes.Count >= 2 )
			{
				string name = node.Attributes[ 0 ].Value;
				string mood = node.Attributes[ 1 ].Value;
				string objectID = string.Empty;
				FocusAppScriptType scriptType = FocusAppScriptType.MiniFocus;
				if ( node.Attributes[ "script_object_id" ] != null )
				{
					objectID = node.Attributes[ "script_object_id" ].Value;
				}

				if ( node.Attributes[ "script_type" ] != null )
				{
					// Matching ignores case, so the upper-case name Export writes parses back;
					// without the attribute the type stays MiniFocus.
					scriptType = ( FocusAppScriptType )Enum.Parse( typeof( FocusAppScriptType ), node.Attributes[ "script_type" ].Value, true );
				}

				emote = new MoodEmote( name, mood, objectID, scriptType );
			}

			return emote;
		}

		public override void Export( XmlDocument document, XmlNode parent )
		{
			XmlNode emoteNode = XmlHelper.CreateAndAddChildElement( document, parent, "EMOTE" );
			XmlHelper.AddAttribute( document, emoteNode, "name", m_name );
			XmlHelper.AddAttribute( document, emoteNode, "mood", m_resource );
			// Script attributes are written only with a non-empty object ID, so a script type set
			// without an object ID is not saved.
			if ( !string.IsNullOrEmpty( m_objectID ) )
			{
				XmlHelper.AddAttribute( document, emoteNode, "script_object_id", m_objectID );
				XmlHelper.AddAttribute( document, emoteNode, "script_type", Enum.GetName( typeof( FocusAppScriptType ), m_scriptType ).ToUpper() );
			}
		}
	}
}
