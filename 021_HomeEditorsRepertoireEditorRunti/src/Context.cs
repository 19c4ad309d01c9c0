/*
 * Holds a named context as an ordered list of groups and converts it to and from a CONTEXT
 * element. Each GROUP child is passed to Group's own import and export.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Home.Editors.RepertoireEditor.Runtime
{
	public class Context
	{
		private string m_name;
		// Groups of emotes making up this context
		private List<Group> m_groups;

		public Context(string name)
		{
			m_name = name;
			m_groups = new List<Group>();
		}

		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public List<Group> Groups
		{
			get { return m_groups; }
			set { m_groups = value; }
		}

		public static Context Import(XmlNode node, Repertoire repertoire)
		{
			Context context = null;

			// A node with any other name returns null rather than throwing. A CONTEXT node without
			// a name attribute throws.
			if (node.Name == "CONTEXT")
			{
				XmlAttribute nameAttribute = node.Attributes["name"];

				if (nameAttribute == null)
				{
					throw new Exception("Failed to import emote context, name attribute expected");
				}

				context = new Context(nameAttribute.Value);

				List<XmlNode> groups = Helpers.XmlHelper.GetChildNodes(node, "GROUP");
				foreach (XmlNode conditionNode in groups)
				{
					context.Groups.Add(Group.Import(conditionNode, repertoire));
				}
			}

			return context;
		}

		public void Export(XmlDocument document, XmlNode parent)
		{
			XmlNode contextNode = Helpers.XmlHelper.CreateAndAddChildElement(document, parent, "CONTEXT");

			Helpers.XmlHelper.AddAttribute(document, contextNode, "name", m_name);

			// Groups are written in list order, the same order Import adds the GROUP children
			// back.
			foreach (Group group in m_groups)
			{
				group.Export(document, contextNode);
			}
		}
	}
}
