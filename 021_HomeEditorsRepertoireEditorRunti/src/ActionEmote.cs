/*
 * Reads and writes an action emote as an EMOTE element with a name, an action, and an optional
 * script object ID and script type. Export writes name before action, which is the order Import's
 * positional reads expect.
 */
using System;
using System.Xml;

namespace Home.Editors.RepertoireEditor.Runtime
{
	public class ActionEmote : Emote
	{
		public ActionEmote(string name, string resource, string objectID, FocusAppScriptType scriptType)
			: base(name, resource, objectID, scriptType)
		{
		}

		public static ActionEmote Import(XmlNode node, Repertoire repertoire)
		{
			ActionEmote emote = null;

			// Attributes are read by position: the first is the name and the second the action.
			// Any other node, or one with fewer than two attributes, returns null.
			if (node.Name == "EMOTE" && node.Attributes.Count >= 2)
			{
				string name = node.Attributes[0].Value;
				string action = node.Attributes[1].Value;
				string objectID = string.Empty;
				FocusAppScriptType scriptType = FocusAppScriptType.MiniFocus;

				if (node.Attributes["script_object_id"] != null)
				{
					objectID = node.Attributes["script_object_id"].Value;
				}

				if (node.Attributes["script_type"] != null)
				{
					// Case-insensitive parse, so the upper-cased name Export writes reads back; an
					// unknown name throws.
					scriptType = (FocusAppScriptType)Enum.Parse(typeof(FocusAppScriptType), node.Attributes["script_type"].Value, true);
				}
				
				emote = new ActionEmote(name, action, objectID, scriptType);
			}

			return emote;
		}

		public override void Export(XmlDocument document, XmlNode parent)
		{
			XmlNode element = Helpers.XmlHelper.CreateAndAddChildElement(document, parent, "EMOTE");

			Helpers.XmlHelper.AddAttribute(document, element, "name", m_name);
			Helpers.XmlHelper.AddAttribute(document, element, "action", m_resource);

			// The script type is written only with a non-empty object ID. Without an ID, Import
			// falls back to MiniFocus.
			if (!string.IsNullOrEmpty(m_objectID))
			{
				Helpers.XmlHelper.AddAttribute(document, element, "script_object_id", m_objectID);
				Helpers.XmlHelper.AddAttribute(document, element, "script_type", Enum.GetName(typeof(FocusAppScriptType), m_scriptType).ToUpper());
			}
		}
	}
}
