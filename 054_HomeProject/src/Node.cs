using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Serialization;

namespace Home.Project
{
	/// <summary>
	/// This is our base class. We use it when writing out the project in IProjectWriter and
	/// when reading it in in IProjectReader.
	/// </summary>
	[Serializable()]
	public class Node : TreeNode, IEnumerable<Node>, ISerializable
	{
		private bool m_isDirty;
		private string m_src;
		private string m_uuid;
		private bool m_hasErrors;

		/// <summary>
		/// This is the base of the class hierarchy for the tree nodes.
		/// </summary>
		public Node()
		{
			// A new node shows the folder image until a subclass or HasError changes it.
			this.ImageIndex = (int)ImageType.Folder;
		}

		/// <summary>
		/// Part of ISerializable. The base's constructor restores the tree state; our own fields
		/// are read back here.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="ctx"></param>
		protected Node(SerializationInfo info, StreamingContext ctx)
			: base(info, ctx)
		{
			foreach (SerializationEntry entry in info)
			{
				switch (entry.Name)
				{
					case "Node.Src": m_src = (string)entry.Value; break;
					case "Node.Uuid": m_uuid = (string)entry.Value; break;
					case "Node.IsDirty": m_isDirty = (bool)entry.Value; break;
					case "Node.HasError": m_hasErrors = (bool)entry.Value; break;
				}
			}
		}

		protected override void Serialize(SerializationInfo si, StreamingContext context)
		{
			base.Serialize(si, context);
			si.AddValue("Node.Src", m_src);
			si.AddValue("Node.Uuid", m_uuid);
			si.AddValue("Node.IsDirty", m_isDirty);
			si.AddValue("Node.HasError", m_hasErrors);
		}

        public override object Clone()
        {
            // TreeNode.Clone copies the child nodes and tree state but not these fields, so Src
            // and Uuid are copied by hand; IsDirty and HasError are not carried over.
            Node n = (Node)base.Clone();
            n.Src = this.Src;
            n.Uuid = this.Uuid;
			return n;
        }

		/// <summary>
		/// The path of the file this node refers to.
		/// </summary>
		public string Src
		{
			get
			{
				return m_src;
			}
			set 
			{
				m_src = value;             
			}
		}

		public bool HasError
		{
			get
			{
				return m_hasErrors;
			}
			set
			{
				m_hasErrors = value;
				// Clearing the flag leaves the CouldntLoad image in place; only setting it changes
				// the image.
				if (m_hasErrors == true)
				{
					ImageIndex = (int) ImageType.CouldntLoad;
					SelectedImageIndex = ImageIndex;
				}
			}
		}

		public string Uuid
		{
			get
			{
				return m_uuid;
			}
			set 
			{
				m_uuid = value;
			}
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

		/// <summary>
		/// Our node needs an iterator method, as it will be the
		/// basic unit of each project node
		/// </summary>
		/// <returns>
		/// An iterator for this TreeNode
		/// </returns>
		public IEnumerator<Node> GetEnumerator()
		{
			// Yields direct children only; use GetDepthFirstEnumerator to reach the whole subtree.
			foreach (Node node in Nodes)
			{
				yield return node;
			}
		}

		/// <summary>
		/// Pre-order walk that yields this node first, so a lone node gives a count of one.
		/// </summary>
		public IEnumerator<Node> GetDepthFirstEnumerator()
		{
			yield return this;
			foreach (Node node in Nodes)
			{
				IEnumerator<Node> itor = node.GetDepthFirstEnumerator();
				while (itor.MoveNext())
				{
					yield return itor.Current;
				}
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// The image indexes the view marks a node's state with (indexes of ImageType).
		/// </summary>
		public enum NodeType
		{
			OBJECT = ImageType.Object,
			NodeDiff = ImageType.Dirty,
			TemplateMismatch = ImageType.Broken,
			MissingObject = ImageType.New
		}

		/// <summary>
		/// The image the view shows for this node, taken from its image list at ImageIndex.
		/// </summary>
		[NonSerialized]
		private System.Drawing.Image m_icon;

		public System.Drawing.Image Icon
		{
			get { return m_icon; }
			set { m_icon = value; }
		}

		/// <summary>
		/// Setting the parent moves the node under it, unless it is there already.
		/// </summary>
		public new Node Parent
		{
			get { return base.Parent as Node; }
			set
			{
				if (base.Parent == value)
				{
					return;
				}
				Remove();
				if (value != null)
				{
					value.Nodes.Add(this);
				}
			}
		}

		/// <summary>
		/// Whether a direct child has this Name (compared as TreeNodeCollection keys are).
		/// </summary>
		public bool ContainsKey(string name)
		{
			return Nodes.ContainsKey(name);
		}

		public Node GetNodeByName(string name)
		{
			return Nodes[name] as Node;
		}

    }
}
