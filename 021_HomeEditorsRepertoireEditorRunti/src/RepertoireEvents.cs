/*
 * Describes the events a repertoire can react to and loads them from the config's events element.
 * Each event has a value type, an enum type used to pick it in the UI, and an internal-only flag.
 * Type names are looked up in the value-type and enum tables built before this import.
 * GetEventNames lists event names and leaves out internal-only events unless the caller asks for
 * internal ones.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Home.Editors.RepertoireEditor.Runtime
{
	public class RepertoireEvent
	{
		private string m_name;
		// The type of the value a event contains
		private Type m_type;
		// The enum type for choosing the event
		private Type m_uiType;
		// Internal events are only visible with the internal profile
		private bool m_internalOnly;

		/// <summary>
		/// InternalOnly is not set here, so it starts false; both types stay null until assigned.
		/// </summary>
		public RepertoireEvent(string name)
		{
			m_name = name;
			m_type = null;
			m_uiType = null;
		}

		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public Type Type
		{
			get { return m_type; }
			set { m_type = value; }
		}

		public Type UIType
		{
			get { return m_uiType; }
			set { m_uiType = value; }
		}

		public bool InternalOnly
		{
			get { return m_internalOnly; }
			set { m_internalOnly = value; }
		}

		public bool CanAssignFrom(RepertoireValue value)
		{
			// Exact type match, so a value whose class derives from the event's type is rejected.
			// Type must be set before this is called.
			return m_type.Equals(value.GetType());
		}
	}

	public class RepertoireEvents
	{
		public static List<string> GetEventNames(Dictionary<string, RepertoireEvent> events, bool isInternal)
		{
			List<string> names = new List<string>();

			// Internal callers get every key; everyone else gets only the events whose
			// InternalOnly is false.
			if(isInternal)
			{
				names.AddRange(events.Keys);
			}
			else
			{
				foreach(KeyValuePair<string, RepertoireEvent> kvp in events)
				{
					if(!kvp.Value.InternalOnly)
					{
						names.Add(kvp.Key);
					}
				}
			}

			return names;
		}

		public static Dictionary<string, RepertoireEvent> Import(XmlNode node, Dictionary<string, Type> registeredTypes, Dictionary<string, Type> registeredEnums)
		{
			Dictionary<string, RepertoireEvent> repertoireEvents = new Dictionary<string, RepertoireEvent>();

			XmlNode eventsNode = Helpers.XmlHelper.GetChildNode(node, "events");

			// This is an optional node in the xml so just return silently
			if (eventsNode != null)
			{
				List<XmlNode> childNodes = Helpers.XmlHelper.GetChildNodes(eventsNode, "event");

				foreach (XmlNode eventNode in childNodes)
				{
					XmlAttribute nameAttribute = eventNode.Attributes["name"];
					XmlAttribute typeAttribute = eventNode.Attributes["type"];
					XmlAttribute uiTypeAttribute = eventNode.Attributes["ui_type"];
					XmlAttribute internalAttribute = eventNode.Attributes["internal"];

					// Events missing any of the three required attributes are skipped without
					// error.
					if (nameAttribute != null && typeAttribute != null && uiTypeAttribute != null)
					{
						RepertoireEvent repertoireEvent = new RepertoireEvent(nameAttribute.Value);
						// These lookups use the indexer, so an unregistered type or ui_type name
						// throws KeyNotFoundException. ui_type is looked up only in the enums
						// table.
						repertoireEvent.Type = registeredTypes[typeAttribute.Value];
						repertoireEvent.UIType = registeredEnums[uiTypeAttribute.Value];

						// The internal flag is optional
						if(internalAttribute != null)
						{
							bool result = false;
							// TryParse yields false on failure, so an unparsable value such as
							// "yes" leaves the event visible to all profiles.
							bool.TryParse(internalAttribute.Value, out result);
							repertoireEvent.InternalOnly = result;
						}

						// A later event with the same name replaces the earlier one.
						repertoireEvents[repertoireEvent.Name] = repertoireEvent;
					}
				}
			}

			return repertoireEvents;
		}
	}
}
