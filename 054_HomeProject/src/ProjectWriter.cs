/*
 * Writes a Project out as two XML files, the .hdkproj at Location and the machine's .hdkproj.local
 * beside it. Both passes write a metadata element, then walk the tree depth-first writing one
 * element per node, but the flags filter them: the main pass writes files, groups and resources
 * outside objects, the local pass only those inside, while objects and scenes appear in both.
 * m_inObject, set on entering an ObjectNode, drives ShouldAdd.
 */
using System.Windows.Forms;
using System.IO;
using System.Xml;

namespace Home.Project
{
	public class ProjectWriter : IProjectWriter
	{
		public const string kProjectExtension = "hdkproj";
		public const string kLocalExtension = "hdkproj.local";
		private const string kHdkNamespace = "http://hdk.example/schema/hdkproject";
		private const string kVersion = "1.65";

		Project m_project;
		XmlWriter writer;
		bool m_inObject = false;

		/// <summary>
		/// 
		/// </summary>
		/// <param name="prj"></param>
		public virtual void Save(Project prj)
		{
			SaveHdkProj(prj);
			SaveHdkProjLocal(prj);
		}

		private void SaveHdkProj(Project prj)
		{
			XmlSaver(prj, prj.Location, true, false);
		}

		private void SaveHdkProjLocal(Project prj)
		{
			XmlSaver(prj, prj.LocationOfHdkProjLocal, false, true);
		}

		private void XmlSaver(Project prj, string saveFile, bool outerGroupsAllowed, bool innerGroupsAllowed)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			using (writer = XmlWriter.Create(saveFile, settings))
			{
				writer.WriteStartDocument();
				// The root element is named after the project extension, in the HDK namespace.
				writer.WriteStartElement(kProjectExtension, kHdkNamespace);
				writer.WriteAttributeString("version", kVersion);

				writer.WriteStartElement("metadata");
				// SaveDate comes back in UTC and is formatted with the culture's full date/time
				// pattern.
				writer.WriteAttributeString("savedateutc", prj.MetaData.SaveDate.ToString("F"));
				writer.WriteAttributeString("projectlocation", prj.Location);
				writer.WriteAttributeString("projectroot", Path.GetDirectoryName(prj.ProjectRoot));
				writer.WriteEndElement();

				foreach (Node node in prj.Root)
				{
					WriteStartNode(node, outerGroupsAllowed, innerGroupsAllowed);
					WriteRecursive(node, outerGroupsAllowed, innerGroupsAllowed);
					WriteEndNode(node, outerGroupsAllowed, innerGroupsAllowed);
				}

				writer.WriteEndElement();
				writer.WriteEndDocument();
			}
		}

		private void WriteRecursive(Node parentNode, bool outerGroupsAllowed, bool innerGroupsAllowed)
		{
			foreach (Node node in parentNode.Nodes)
			{
				WriteStartNode(node, outerGroupsAllowed, innerGroupsAllowed);
				WriteRecursive(node, outerGroupsAllowed, innerGroupsAllowed);
				WriteEndNode(node, outerGroupsAllowed, innerGroupsAllowed);
			}
		}

		/// <summary>
		/// Used by the local proj output to determine if the current node should be
		/// added or not, as we only want to extract nodes from the group region and cull all
		/// other elements.
		/// </summary>
		/// <returns></returns>
		public bool ShouldAdd(bool outerGroupsAllowed, bool innerGroupsAllowed)
		{
			// Main pass (outer true, inner false) adds only outside objects; local pass (false,
			// true) only inside; both true would always add.
			bool outerAdd = !m_inObject;
			if (outerGroupsAllowed)
			{
				if (outerAdd)
				{
					return true;
				}
			}
			if (innerGroupsAllowed && m_inObject)
			{
				return true;
			}

			return false;
		}

		private void WriteStartNode(Node node, bool outerGroupsAllowed, bool innerGroupsAllowed)
		{
			// Dispatch is by exact type name, so other node types write no element, though
			// WriteRecursive still visits their children.
			switch(node.GetType().ToString())
			{
				case "Home.Project.FileNode":
					if (ShouldAdd(outerGroupsAllowed, innerGroupsAllowed))
					{
						writer.WriteStartElement("file");
						writer.WriteAttributeString("src", node.Src.ToString());
					}
					break;

				case "Home.Project.GroupNode":
					if (ShouldAdd(outerGroupsAllowed, innerGroupsAllowed))
					{
						// ReadOnly groups are skipped in both passes, and their children land at
						// the group's own level.
						if (!((GroupNode)node).ReadOnly)
						{
							writer.WriteStartElement("group");
							writer.WriteAttributeString("name", node.Text);
						}
					}
					break;

				case "Home.Project.ObjectNode":
					// Set before the children are written, so they are judged as inner nodes.
					m_inObject = true;
					writer.WriteStartElement("object");
					writer.WriteAttributeString("src", node.Src.ToString());
					break;

				case "Home.Project.SceneNode":
					// Scenes are written in every pass, so one outside any object also appears in
					// the local file.
					writer.WriteStartElement("scene");
					writer.WriteAttributeString("src", node.Src.ToString());
					break;


				case "Home.Project.ResourceNode":
					if (ShouldAdd(outerGroupsAllowed, innerGroupsAllowed))
					{
						writer.WriteStartElement("resources");
					}
					break;

			}
		}

		private void WriteEndNode(Node node, bool outerGroupsAllowed, bool innerGroupsAllowed)
		{
			switch(node.GetType().ToString())
			{
				case "Home.Project.FileNode":
					if(ShouldAdd(outerGroupsAllowed, innerGroupsAllowed))
					{
						writer.WriteEndElement();
					}
					break;

				case "Home.Project.GroupNode":
					if(ShouldAdd(outerGroupsAllowed, innerGroupsAllowed))
					{
						// These checks must mirror WriteStartNode's, or an end tag would close the
						// wrong element.
						if (!((GroupNode)node).ReadOnly)
						{
							writer.WriteEndElement();
						}
					}
					break;

				case "Home.Project.ObjectNode":
					// Cleared on close, so following siblings count as outer again.
					m_inObject = false;
					writer.WriteEndElement();
					break;

				case "Home.Project.SceneNode":
					writer.WriteEndElement();
					break;

				case "Home.Project.ResourceNode":
					if (ShouldAdd(outerGroupsAllowed, innerGroupsAllowed))
					{
						writer.WriteEndElement();
					}
					break;
			}
		}
	}
}
