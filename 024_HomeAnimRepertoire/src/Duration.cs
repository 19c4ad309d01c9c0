/*
 * Holds a state or easing duration as text values: one number, or a start and an end for a range.
 * ParseXml picks the layout from the type attribute, and WriteXml chooses between a plain duration
 * element and one tagged "number:range" with two element children. ValidateData checks the value
 * count that WriteXml relies on.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Home.Plugin;

namespace Home.Anim.Repertoire
{
	public class Duration : RepertoireNode
	{
		public enum DurationType {
			NUMBER,
			NUMBER_RANGE
		}

		public List<String>          Values;
		public DurationType          Type;

		public Duration()
		{
			Type = DurationType.NUMBER;
			Values = new List<string>();
		}

		/// <summary>
		/// The list is copied entry by entry, so the copy has its own list.
		/// </summary>
		public Duration(Duration d) : this()
		{
			if(d != null) {
				Type = d.Type;

				foreach(String s in d.Values) {
					Values.Add(s);
				}
			}
		}

		internal static Duration ParseXml(XmlNode durationNode, PluginResult result)
		{
			PluginResult result2 = new PluginResult();

			Duration duration = new Duration();

			duration.Type = RepertoireSerializer.ParseAttribute<DurationType>("type", durationNode, DurationType.NUMBER, result2);

			if(duration.Type == DurationType.NUMBER_RANGE) {
				duration.Values = RepertoireSerializer.ParseElementList<String>("element", durationNode, null, result2);
			}
			else {
				duration.Values = new List<String>();
				// A missing value is recorded as an error, and "" keeps Values holding one entry.
				if(durationNode.FirstChild != null) {
					duration.Values.Add(durationNode.FirstChild.Value);
				}
				else {
					result2.Error("No value is specified");
					duration.Values.Add("");
				}
			}

			PrefixMessages(result2, "Duration");
			result.AddResult(result2);

			return duration;
		}

		/// <summary>
		/// NUMBER needs Values[0] and NUMBER_RANGE needs Values[0] and Values[1]; fewer throws,
		/// which ValidateData reports in advance.
		/// </summary>
		internal void WriteXml(XmlWriter writer) {
			switch(Type) {
				case DurationType.NUMBER: {
					RepertoireSerializer.WriteElement (Values [0], "duration", writer);
					break;
				}

				case DurationType.NUMBER_RANGE: {
					writer.WriteStartElement("duration");
					writer.WriteAttributeString("type", "number:range");
					RepertoireSerializer.WriteElement (Values [0], "element", writer);
					RepertoireSerializer.WriteElement (Values [1], "element", writer);
					writer.WriteEndElement();
					break;
				}
			}
		}

		internal override void ValidateData(PluginResult result)
		{
			PluginResult result2 = new PluginResult();

			// For example, a NUMBER_RANGE with ["1"] raises the range error; with no values it
			// raises both this error and the range error.
			if(Values.Count == 0) {
				result2.Error("No values are specified");
			}

			if(Type == DurationType.NUMBER) {
				if (Values.Count > 1)
				{
					result2.Error("Only 1 value can be specified");
				}
			}
			else {
				if(Values.Count != 2)
					result2.Error("You must specify range start and end");
			}

			PrefixMessages(result2, "Duration");
			result.AddResult(result2);
		}
	}
}
