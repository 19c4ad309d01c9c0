using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

namespace Home.Project
{
	/// <summary>
	/// Core data structure for our game project. Each project holds its name, the location it
	/// was saved out to or will be saved out to by default, metadata (version number), and
	/// a Node object that is the root node for all other Nodes that will be held and displayed in
	/// the tree view.
	/// </summary>
	[Serializable()]
	public class Project
	{
		private string m_name;
		private string m_location;
		private MetaData m_metaData;
		private Node m_root;
		private bool m_isDirty;
		private string m_projectRoot;
		private string m_version;

		public string Version
		{
			get { return m_version; }
			set { m_version = value; }
		}

		public Project()
		{
			m_metaData = new MetaData();
			// The root must exist before Location is set, because the Location setter writes the
			// root's Text.
			m_root = new ProjectNode();
			// Use this for the default path to the .home file that we
			// are editing.
			this.ProjectRoot = Core.PathUtils.GetProjectRoot();
		}

		/// <summary>
		/// Dirty flag has been changed since last save. Property.
		/// </summary>
		public bool IsDirty
		{
			get
			{
				return m_isDirty;
			}
			set
			{
				m_isDirty = value;
			}
		}

		public Project(Project projectToCopyFrom)
			: this()
		{
			if (projectToCopyFrom == null)
			{
				return;
			}

			this.Location = projectToCopyFrom.Location;
			this.Name = projectToCopyFrom.Name;
			this.Version = projectToCopyFrom.Version;
			// Location is set before Root is replaced, so the name it wrote goes to the root that
			// is then thrown away; the cloned root keeps its own Text.
			this.Root = (ProjectNode)projectToCopyFrom.Root.Clone();
		}

		public Node Root
		{
			get { return m_root; }
			set { m_root = value; }
		}

		public MetaData MetaData
		{
			get { return m_metaData; }
			set { m_metaData = value; }
		}

		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public string Location
		{
			get { return m_location; }
			set
			{
				m_location = value;
				// Keeps the root label in step with the file name, e.g. "C:\Games\Plaza.hdkproj"
				// shows as "Plaza".
				m_root.Text = Path.GetFileNameWithoutExtension(m_location);
			}
		}

		public string ProjectRoot
		{
			get { return m_projectRoot; }
			set { m_projectRoot = value; }
		}

		public string LocationOfHdkProjLocal
		{
			get
			{
				// The local file is per machine: for "Plaza.hdkproj" on machine PC1 this gives
				// "Plaza.PC1.hdkproj.local".
				string machineName = string.Format("{0}.hdkproj.local", System.Environment.MachineName);
				 return Path.ChangeExtension(m_location, machineName);
			}
		}

		public void Print()
		{
			// The root itself is not printed; each top-level child starts at the current trace
			// indent.
			foreach (Node node in Root)
			{
				WriteNode(node);
				PrintRecursive(node);
			}
		}

		private void PrintRecursive(Node parentNode)
		{
			// Each Indent is paired with the Unindent below, so the trace indent level is restored
			// after each subtree.
			Trace.Indent();
			foreach (Node node in parentNode.Nodes)
			{
				WriteNode(node);
				PrintRecursive(node);
			}

			Trace.Unindent();
		}
		
		private void WriteNode(Node node)
		{
			Trace.WriteLine(string.Format("{0} - {1}", node.Text, node.GetType().ToString()));
		}

		/// <summary>
		/// Counts all nodes that are currently in the project.
		/// </summary>
		/// <returns></returns>
		public int CountAllNodesInProject()
		{
			int count = 0;
			// The depth-first walk includes the root, so the count is one more than the visible
			// children.
			IEnumerator<Node> itor = this.Root.GetDepthFirstEnumerator();
			while (itor.MoveNext())
			{
				count += 1;
			}
			return count;
		}

        /// <summary>
        /// Given a relative path return the absolute one
        /// this lets us go from Chapter Data/Scene.home to 
        /// the full path of that file under the project root directory
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string ToAbsolutePath(Project prj, string path)
        {
            string projectRootPath = prj.ProjectRoot;
            // ProjectRoot holds a file path; its directory is the base that paths are resolved
            // against.
            projectRootPath = Path.GetDirectoryName(projectRootPath);

            // A path might be null if it's a group, as they don't have
            // an associated src because their purpose is purely to label filing
            // These will have Project.Src set as the path, so need to
            // exit gracfully.
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            // We haven't been set at all, crash out - probably IsBaseProject method
            // is checking to see if its a core file in Home or an external project file.
            if (string.IsNullOrEmpty(projectRootPath))
            {
                return path;
            }

            Uri filePath = new Uri(path, UriKind.RelativeOrAbsolute);

            if (filePath.IsAbsoluteUri)
            {
                return path;
            }

            // The trailing slash makes the base a directory, so "Chapter Data/Scene.home" joins
            // under it instead of replacing its last segment.
            Uri abs = new Uri(projectRootPath+ "/", UriKind.Absolute);
            Uri fullPath = new Uri(abs, path);
			return fullPath.LocalPath;
        }


        /// <summary>
        /// Given an absolute path return it relative to the project 
        /// so we remove the project root directory from it.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string ToRelativePath(Project prj, string path)
        {
            string projectRootPath = prj.ProjectRoot;
            projectRootPath = Path.GetDirectoryName(projectRootPath);

            // A path might be null if it's a group, as they don't have
            // an associated src because their purpose is purely to label filing
            // These will have Project.Src set as the path, so need to
            // exit gracfully.
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            // We haven't been set at all, crash out - probably IsBaseProject method
            // is checking to see if its a core file in Home or an external project file.
            if (string.IsNullOrEmpty(projectRootPath))
            {
                return path;
            }

            Uri filePath = new Uri(path, UriKind.RelativeOrAbsolute);

            if (filePath.IsAbsoluteUri)
            {
                Uri abs = new Uri(projectRootPath+ "/", UriKind.Absolute);
                Uri rel = abs.MakeRelativeUri(filePath);
                // MakeRelativeUri escapes characters and uses '/', so spaces are unescaped and
                // separators switched back to the platform form.
                return Uri.UnescapeDataString(rel.ToString()).Replace('/', Path.DirectorySeparatorChar);
            }

            // Relative input is returned as given.
            return path;
        }
    }
}
