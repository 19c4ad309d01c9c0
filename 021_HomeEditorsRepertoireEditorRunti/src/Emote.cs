/*
 * Defines the state every emote carries (name, resource, script object ID and script type) and a
 * behaviour variant stored as an EMOTE element. Export is abstract, so each variant chooses the
 * attribute name used for the resource. Import is a separate static method on each variant.
 * BehaviourEmote writes the resource as a behaviour attribute.
 */
using System;
using System.Xml;

namespace Home.Editors.RepertoireEditor.Runtime
{
	public abstract class Emote
	{
		protected string m_name;
		protected string m_resource;
		/// <summary>
		/// Empty when the emote has no script. Export then omits both script attributes.
		/// </summary>
		protected string m_objectID;
		protected FocusAppScriptType m_scriptType;

		public Emote(string name, string resource, string objectID, FocusAppScriptType scriptType)
		{
			m_name = name;
			m_resource = resource;
			m_objectID = objectID;
			m_scriptType = scriptType;
		}

		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public string Resource
		{
			get { return m_resource; }
			set { m_resource = value; }
		}

		public string ObjectID
		{
			get { return m_objectID; }
			set { m_objectID = value; }
		}

		public FocusAppScriptType ScriptType
		{
			get { return m_scriptType; }
			set { m_scriptType = value; }
		}

		public abstract void Export(XmlDocument document, XmlNode parent);
	}

	public class BehaviourEmote : Emote
	{
		public BehaviourEmote(string name, string resource, string objectID, FocusAppScriptType scriptType)
			: base(name, resource, objectID, scriptType)
		{
		}

		public static BehaviourEmote Import(XmlNode node, Repertoire repertoire)
		{
			BehaviourEmote emote = null;

			// Attributes are read by position: the first is the name and the second the behaviour,
			// whatever they are called. A node with another name, or with fewer than two
			// attributes, returns null.
			if (node.Name == "EMOTE" && node.Attributes.Count >= 2)
			{
				string name = node.Attributes[0].Value;
				string behaviour = node.Attributes[1].Value;
				string objectID = string.Empty;
				FocusAppScriptType scriptType = FocusAppScriptType.MiniFocus;

				if (node.Attributes["script_object_id"] != null)
				{
					objectID = node.Attributes["script_object_id"].Value;
				}

				if (node.Attributes["script_type"] != null)
				{
					// Case-insensitive parse, so the upper-cased name Export writes reads back. An
					// unknown name throws.
					scriptType = (FocusAppScriptType)Enum.Parse(typeof(FocusAppScriptType), node.Attributes["script_type"].Value, true);
				}
				
				emote = new BehaviourEmote(name, behaviour, objectID, scriptType);
			}

			return emote;
		}

		public override void Export(XmlDocument document, XmlNode parent)
		{
			XmlNode element = Helpers.XmlHelper.CreateAndAddChildElement(document, parent, "EMOTE");

			Helpers.XmlHelper.AddAttribute(document, element, "name", m_name);
			Helpers.XmlHelper.AddAttribute(document, element, "behaviour", m_resource);

			// The script type is only written with a non-empty object ID. Without one, Import
			// falls back to MiniFocus.
			if (!string.IsNullOrEmpty(m_objectID))
			{
				Helpers.XmlHelper.AddAttribute(document, element, "script_object_id", m_objectID);
				Helpers.XmlHelper.AddAttribute(document, element, "script_type", Enum.GetName(typeof(FocusAppScriptType), m_scriptType).ToUpper());
			}
		}
	}
}
