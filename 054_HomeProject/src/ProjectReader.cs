/*
 * Loads a project tree from a .hdkproj XML file and merges in the per-machine .hdkproj.local file.
 * Read parses the main file into one Project and the local file, if present, into a second, then
 * adds the first child of each matching local ObjectNode under the main ObjectNode with the same
 * Uuid. Parsing streams the XML: each group, file, object, scene or resources element becomes a
 * node under the current parent, SetAttributeValue fills it, and a non-empty element stays the
 * parent until its end tag. m_uuid and m_errorCount are shared by every node of both files.
 */
using System;
using System.IO;
using System.Xml;
using Home.Object;
using Home.Core;

namespace Home.Project
{
	public class ProjectReader : IProjectReader
	{
		private Project m_project;
		/// <summary>
		/// Last Uuid resolved from a src attribute; later name attributes and resources elements
		/// reuse it, and it is never cleared, not even between Read calls.
		/// </summary>
		private string m_uuid;
		private int m_errorCount =0;
		private IProjectWalker m_projectWalker;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ProjectReader()
		{
			m_projectWalker = new ProjectWalker();
		}

		/// <summary>
		/// True if there are errors in the project when it is read in
		/// </summary>
		public bool HasErrors
		{
			get
			{
				return m_errorCount > 0;
			}
		}

		/// <summary>
		/// The number of nodes that had errors when being read in.
		/// </summary>
		public int ErrorCount
		{
			get 
			{
				return m_errorCount;
			}
		}

		private void ReadHdkProj(Project prj, string projectPath)
		{
			Node currentNode = null;
			// A null parent sends top-level elements straight under prj.Root.
			ReadHdkProjXml(prj, currentNode, projectPath);
		}

		private void ReadHdkProjLocal(Project prj, string projectPath)
		{
			// The local file is optional; when absent the local tree stays empty and Read merges
			// nothing.
			if (File.Exists(projectPath))
			{
				ReadHdkProjXml(prj, prj.Root, projectPath);
			}
		}

        /// <summary>
        /// Gives a ResourceNode the same Name and Text a resources element gets, with an empty Src
        /// and the given uuid.
        /// </summary>
        internal ResourceNode AddResourceNode(string uuid)
        {
            ResourceNode rn = new ResourceNode();
            rn.Uuid = uuid;
			rn.Src = string.Empty;
			rn.Name = "resources";
            rn.Text = "Resources";
            return rn;
        }

		private Node ReadHdkProjXml(Project prj, Node parentNode, string fileName)
		{
			// The count is reset once per project in Read, so ErrorCount covers every file read.
			int groupCount = 0;
			using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
			{
				XmlTextReader textReader = new XmlTextReader(fs);
				// With no resolver the reader does not fetch external DTDs or entities the file
				// refers to.
				textReader.XmlResolver = null;
				XmlReader reader = textReader;
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element)
					{
						if (reader.Name == "group")
						{
							groupCount++;
							GroupNode node = new GroupNode();
							// Captured before MoveToAttribute, because once the reader sits on an
							// attribute IsEmptyElement reads false.
							bool isEmptyElement = reader.IsEmptyElement;
							int count = reader.AttributeCount;
							if (count > 0)
							{
								for (int i = 0; i < count; i++)
								{
									reader.MoveToAttribute(i);
									SetAttributeValue(node, reader.Name, reader.Value);
								}
							}
							if (parentNode != null)
							{
								parentNode.Nodes.Add(node);
							}
							else
							{
								prj.Root.Nodes.Add(node);
							}
							// A self-closing element produces no EndElement, so only elements with
							// content may become the parent; otherwise the next end tag would step
							// up one level too far.
							if (!isEmptyElement)
							{
								parentNode = node;
							}
						}
						if (reader.Name == "file")
						{
							FileNode fileNode = new FileNode();
							bool isEmptyElement = reader.IsEmptyElement;
							int count = reader.AttributeCount;
							if (count > 0)
							{
								for (int i = 0; i < count; i++)
								{
									reader.MoveToAttribute(i);
									SetAttributeValue(fileNode, reader.Name, reader.Value);
								}
							}
							if (parentNode != null)
							{
								parentNode.Nodes.Add(fileNode);
							}
							else
							{
								prj.Root.Nodes.Add(fileNode);
							}

							if (!isEmptyElement)
							{
								// A file with children becomes the parent until its end tag
								// steps back out of it.
								parentNode = fileNode;
							}
						}
						if (reader.Name == "object")
						{
							ObjectNode node = new ObjectNode();
							bool isEmptyElement = reader.IsEmptyElement;
							int count = reader.AttributeCount;
							if (count > 0)
							{
								for (int i = 0; i < count; i++)
								{
									reader.MoveToAttribute(i);
									SetAttributeValue(node, reader.Name, reader.Value);
								}
							}
							if (parentNode != null)
							{
								parentNode.Nodes.Add(node);
							}
							else
							{
								prj.Root.Nodes.Add(node);
							}
							if (!isEmptyElement)
							{
								parentNode = node;
							}
						}
						if (reader.Name == "scene")
						{
							SceneNode node = new SceneNode();
							bool isEmptyElement = reader.IsEmptyElement;
							int count = reader.AttributeCount;
							if (count > 0)
							{
								for (int i = 0; i < count; i++)
								{
									reader.MoveToAttribute(i);
									SetAttributeValue(node, reader.Name, reader.Value);
								}
							}
							if (parentNode != null)
							{
								parentNode.Nodes.Add(node);
							}
							else
							{
								prj.Root.Nodes.Add(node);
							}
							if (!isEmptyElement)
							{
								parentNode = node;
							}
						}
						if (reader.Name == "resources")
						{
							ResourceNode node = new ResourceNode();
							node.Text = "Resources";
							node.Name = "resources";
							if (m_uuid != null)
							{
								node.Uuid = m_uuid;
							}

							bool isEmptyElement = reader.IsEmptyElement;
							int count = reader.AttributeCount;
							if (count > 0)
							{
								for (int i = 0; i < count; i++)
								{
									reader.MoveToAttribute(i);
									SetAttributeValue(node, reader.Name, reader.Value);
								}
							}
							if (parentNode != null)
							{
								parentNode.Nodes.Add(node);
							}
							else
							{
								prj.Root.Nodes.Add(node);
							}
							if (!isEmptyElement)
							{
								parentNode = node;
							}
						}
					}
					else if (reader.NodeType == XmlNodeType.EndElement)
					{
						// Each end tag steps to the parent's Parent; a top-level node's Parent is
						// prj.Root, so after the first top-level element closes parentNode is the
						// root rather than null, which places later elements in the same spot.
						if (reader.Name == "group")
						{
							parentNode = parentNode.Parent as Node;
						}

						if (reader.Name == "object")
						{
							parentNode = parentNode.Parent as Node;
						}

						if (reader.Name == "file" || reader.Name == "scene")
						{
							parentNode = parentNode.Parent as Node;
						}

						if (reader.Name == "resources")
						{
							parentNode = parentNode.Parent as Node;
						}
					}
					else if (reader.NodeType != XmlNodeType.XmlDeclaration)
					{
						if (reader.NodeType == XmlNodeType.None)
						{
							return null;
						}
					}
				}
			}

			return parentNode;
		}

		/// <summary>
		/// reads in the project from the .hdkproj file.
		/// </summary>
		/// <param name="projectPath">The absolute path the .hdkproj file on disk</param>
		/// <returns></returns>
		public virtual Project Read(string projectPath)
		{
			m_errorCount = 0;
			Project prj = new Project();
			prj.Location = projectPath;
			ReadHdkProj(prj, projectPath);

			Project prjLocal = new Project();
			prjLocal.Location = projectPath;
			// The extension is swapped for machine name plus .hdkproj.local, so Game.hdkproj on
			// machine PC1 reads Game.PC1.hdkproj.local.
			ReadHdkProjLocal(prjLocal, prjLocal.LocationOfHdkProjLocal);

			Node[] origins = m_projectWalker.GetNodesOfType<ObjectNode>(prj.Root);
			Node[] dests = m_projectWalker.GetNodesOfType<ObjectNode>(prjLocal.Root);

			// Every origin is compared with every dest by string equality, both lists depth-first,
			// so nested objects match too and two null Uuids also count as equal.
			for (int i = 0; i < origins.Length; i++)
			{
				string o = origins[i].Uuid;
				for (int j = 0; j < dests.Length; j++)
				{
					string d = dests[j].Uuid;
					if (o == d)
					{
						// A node will only have one child, and we know for sure that objects do not
						// have child nodes other than script scenes
						if (dests[j].Nodes.Count > 0)
						{
							// Only Nodes[0] is taken; any further children of the local object
							// stay in the discarded local tree.
							origins[i].Nodes.Add(dests[j].Nodes[0]);
						}
					}
				}
			}
			return prj;
		}

		private void SetAttributeValue(Node node, string propertyName, string value)
		{
			// Name sets Text and stamps the remembered Uuid; attribute order matters, since a src
			// that comes after name can replace both.
			if (propertyName == "name")
			{
				node.Text = value;
				if (m_uuid != null)
				{
					node.Uuid = m_uuid;
				}
			}

			if (propertyName == "src")
			{
				// ObjectManager derives a Uuid from the src parsed as a relative or absolute URI;
				// a null result takes the plain-file branch below.
				Uuid uuid = ObjectManager.GetUuidFromRelativeObjectUri(new Uri(value, UriKind.RelativeOrAbsolute));
				if (uuid != null)
				{
					m_uuid = uuid.ToString();
					IObjectDef obj = ObjectManager.Instance.GetObject(uuid);
					if (obj != null)
					{
						if (node is ObjectNode)
						{
							// ObjectNodes show the object's name in the current culture, falling
							// back to the en-GB name when that is null or empty.
							string n = obj.GetName(Config.Instance.CurrentCulture.Name);
							if (string.IsNullOrEmpty(n))
							{
								n = obj.GetName("en-GB");
							}
							node.Text = n;
							node.Uuid = uuid.ToString();
						}

						// FileNodes show the file part of src, so Chapter Data/Scene.home displays
						// as Scene.home; other node types keep their Text.
						if (node is FileNode)
						{
							node.Text = Path.GetFileName(value);
							node.Uuid = uuid.ToString();
						}
					}
					else
					{
						// Can't locate the uuid in the repsitory
						node.Text = uuid.ToString() + " missing";
						// HasError switches the icon to CouldntLoad, and the count feeds HasErrors
						// and ErrorCount.
						node.HasError = true;
						m_errorCount++;
					}
				}
				else
				{
					// With no Uuid the Text is the file part of src, and the node inherits
					// whatever Uuid was last remembered.
					node.Text = Path.GetFileName(value);
					if (m_uuid != null)
					{
						node.Uuid = m_uuid;
					}
				}

				// Tag and Src both keep the raw attribute value, not resolved against the project
				// root.
				node.Tag = value;
				node.Src = value;
            }
		}
	}
}
