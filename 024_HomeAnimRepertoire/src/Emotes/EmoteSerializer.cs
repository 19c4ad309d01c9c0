/*
 * Converts emote files to and from EmoteData. ReadFromFile loads the XML, then walks REGION,
 * CONTEXT, GROUP and EMOTE children in nested loops, building each level's object and adding it to
 * its parent once its children are filled in. WriteToFile walks the same tree in the same order
 * and writes one element per object, each carrying a name attribute through Start, so a written
 * file reads back with the same nesting and order.
 */
using System;
using System.Xml;
using Home.Plugin;

namespace Home.Anim.Emotes
{
	/// <summary>
	/// Reads and writes emote files: EMOTES, then REGION, CONTEXT and GROUP elements (each with a
	/// name attribute) down to EMOTE name="..." action="..." (or behaviour="...").
	/// </summary>
	public static class EmoteSerializer
	{
		/// <summary>
		/// Null, with an error in the result, when the file can't be read or has no EMOTES root.
		/// </summary>
		public static EmoteData ReadFromFile(string file, PluginResult result)
		{
			XmlDocument doc = new XmlDocument();
			try
			{
				doc.Load(file);
			}
			catch (Exception e)
			{
				result.Error("Failed to load emote file " + file + ": " + e.Message);
				return null;
			}
			// SelectSingleNode with a bare name looks only at the document's direct children, so
			// the root element itself must be named EMOTES.
			XmlNode root = doc.SelectSingleNode("EMOTES");
			if (root == null)
			{
				result.Error("No EMOTES root node in " + file);
				return null;
			}

			EmoteData data = new EmoteData();
			foreach (XmlNode rn in root.SelectNodes("REGION"))
			{
				EmoteRegion region = new EmoteRegion { Name = Name(rn) };
				foreach (XmlNode cn in rn.SelectNodes("CONTEXT"))
				{
					EmoteContext context = new EmoteContext { Name = Name(cn) };
					foreach (XmlNode gn in cn.SelectNodes("GROUP"))
					{
						EmoteGroup group = new EmoteGroup { Name = Name(gn) };
						foreach (XmlNode en in gn.SelectNodes("EMOTE"))
						{
							XmlAttribute action = en.Attributes["action"];
							XmlAttribute behaviour = en.Attributes["behaviour"];
							// When both attributes are present, action wins and IsAction is true;
							// when neither is, Resource stays null and IsAction is false, which
							// EmoteData.Validate reports as a missing behaviour.
							group.AddEmote(new Emote { Name = Name(en), IsAction = action != null,
								Resource = action != null ? action.Value : behaviour != null ? behaviour.Value : null });
						}
						context.AddEmoteGroup(group);
					}
					region.AddEmoteContext(context);
				}
				data.AddEmoteRegion(region);
			}
			return data;
		}

		/// <summary>
		/// A missing name attribute gives null rather than an empty string.
		/// </summary>
		static string Name(XmlNode node)
		{
			XmlAttribute name = node.Attributes["name"];
			return name == null ? null : name.Value;
		}

		public static bool WriteToFile(EmoteData data, string file)
		{
			XmlWriterSettings settings = new XmlWriterSettings { Indent = true, IndentChars = "\t" };
			try
			{
				using (XmlWriter writer = XmlWriter.Create(file, settings))
				{
					writer.WriteStartElement("EMOTES");
					foreach (EmoteRegion r in data.EmoteRegions)
					{
						Start(writer, "REGION", r.Name);
						foreach (EmoteContext c in r.EmoteContexts)
						{
							Start(writer, "CONTEXT", c.Name);
							foreach (EmoteGroup g in c.EmoteGroups)
							{
								Start(writer, "GROUP", g.Name);
								foreach (Emote e in g.Emotes)
								{
									Start(writer, "EMOTE", e.Name);
									// A null resource is written as an empty attribute, so it
									// reads back as an empty string rather than null.
									writer.WriteAttributeString(e.IsAction ? "action" : "behaviour", e.Resource ?? "");
									writer.WriteEndElement();
								}
								writer.WriteEndElement();
							}
							writer.WriteEndElement();
						}
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}
			}
			catch (Exception)
			{
				// Any exception while creating or writing the file is reported only as false, with
				// no message.
				return false;
			}
			return true;
		}

		static void Start(XmlWriter writer, string element, string name)
		{
			writer.WriteStartElement(element);
			writer.WriteAttributeString("name", name ?? "");
		}
	}
}
