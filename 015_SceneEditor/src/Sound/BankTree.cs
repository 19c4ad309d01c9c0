/*
 * Builds a WinForms TreeNode hierarchy of sound sources and serves it to a tree view through
 * ITreeAdaptor. Under a root node, category nodes ("ScreamBank" or any category passed to
 * AddAsset) are created on first use, and each bank node holds its visible sounds as children.
 * Every addition raises ItemInserted with the new node's index in its parent, while removals and
 * Clear raise no event themselves. GetInfo picks icon, leaf flag and italics from a node's depth
 * and its parent's name. For bank nodes and their sounds it queries the GameDocument given to
 * Bind, so Bind must run before GetInfo reaches those nodes.
 */
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Pridaren.Collections;
using Pridaren.Dom;
using Pridaren.Editors.Models;
using SceneInterfaces;
using SceneInterfaces.Sound.SCREAM;
using SceneEditor.Properties;
using System;
using Pridaren.Dom.Editors;
using Pridaren.Games.Editors;
using Resources = SceneEditor.Properties.Resources;

namespace SceneEditor.Sound
{
	public class BankTree: ITreeAdaptor<TreeNode>
	{
		/// <summary>
		/// Category names that GetRootType and GetInfo treat as known; AddAsset can still create
		/// categories outside this list.
		/// </summary>
		private string[] m_rootLevelTitles = new string[] {"ScreamBank", "ShoutCast", "MP3"};

		public BankTree ()
		{
			m_root = new TreeNode ("root");
			m_imageList = new ImageList();

			Image bank = Resources.sound_bank;
			Image sound = Resources.note;
			Image invalidSound = Resources.invalid_sound;
			Image mp3 = Resources.mp3;
			Image shoutCast = Resources.shoutcast;

			// GetInfo finds icons by these keys with IndexOfKey, so a renamed key yields index -1
			// there.
			m_imageList.Images.Add("bank", bank);
			m_imageList.Images.Add("sound", sound);
			m_imageList.Images.Add("invalid", invalidSound);
			m_imageList.Images.Add("mp3", mp3);
			m_imageList.Images.Add("shoutcast", shoutCast);

		}

		public void Bind(GameDocument document)
		{
			m_gameDocument = document;
		}

		public void AddBank(string name, string filename)
		{
			try
			{
				// The category node is added and announced before the bank loads, so it stays in
				// the tree even when loading fails below.
				string rootName = "ScreamBank";
				if (m_root.Nodes[rootName] == null)
				{
					TreeNode rootNode = new TreeNode(rootName);
					rootNode.Name = rootName;
					// Read before Add, so the count equals the new node's position: with two
					// categories present the index is 2.
					int index = m_root.GetNodeCount(false);
					m_root.Nodes.Add(rootNode);
					if (ItemInserted != null)
						ItemInserted(this, new ItemInsertedEventArgs<TreeNode>(index, rootNode));
				}

				IBank bank = SCREAM.CreateBank();
				// If loading throws a SystemException, the catch shows a message and no bank node
				// is added.
				bank.Load(filename);
				TreeNode node = new TreeNode(name);
				// Name is the key used by Nodes[name] in GetBank and RemoveBank, and
				// IsSoundBankReferenced compares it with file references; sound children get Text
				// only.
				node.Name = name;

				foreach (ISound sound in bank.Sounds)
				{
					if (!sound.Hidden) //Sounds with the Hidden property set to true will not be added to the scene editor
						node.Nodes.Add(sound.Name);
				}


				// This index is the bank's position inside the "ScreamBank" node. Listeners receive
				// that position.
				int index2 = m_root.Nodes[rootName].GetNodeCount(false);
				m_root.Nodes[rootName].Nodes.Add(node);
				if (ItemInserted != null)
					ItemInserted(this, new ItemInsertedEventArgs<TreeNode>(index2, node));
			}
			catch (SystemException e)
			{
				MessageBox.Show("Error loading SoundBank: " + e.Message);
			}
		}

		public void RemoveBank(string name)
		{
			string rootName = "ScreamBank";
			// No ItemRemoved is raised here, so a listener must be told through OnItemRemoved.
			TreeNode node = m_root.Nodes[rootName].Nodes[name];
			m_root.Nodes[rootName].Nodes.Remove(node);
		}

		public TreeNode GetBank(string name)
		{
			string rootName = "ScreamBank";
			// The string indexer gives null for an unknown key, so a missing category or bank both
			// return null.
			if (m_root.Nodes[rootName] != null)
				return m_root.Nodes[rootName].Nodes[name];

			return null;
		}

		public void AddAsset(string category, Asset asset)
		{
			// Categories are created on demand, and the new one gets an insert event before its
			// first asset.
			if (m_root.Nodes[category] == null)
			{
				TreeNode categoryNode = new TreeNode(category);
				categoryNode.Name = category;
				int index1 = m_root.GetNodeCount(false);
				m_root.Nodes.Add(categoryNode);
				if (ItemInserted != null)
					ItemInserted(this, new ItemInsertedEventArgs<TreeNode>(index1, categoryNode));
			}

			TreeNode node = new TreeNode(asset.Name);
			node.Name = asset.Name;
			int index2 = m_root.Nodes[category].GetNodeCount(false);
			m_root.Nodes[category].Nodes.Add(node);
			if (ItemInserted != null)
				ItemInserted(this, new ItemInsertedEventArgs<TreeNode>(index2, node));
		}

		public void RemoveAsset(string category, Asset asset)
		{
			// Like RemoveBank, this raises no removal event.
			TreeNode node = m_root.Nodes[category].Nodes[asset.Name];
			m_root.Nodes[category].Nodes.Remove(node);
		}

		/// <summary>
		/// Returns the first top-level known category whose branch has a node with Text equal to
		/// value: a sound "Boom" inside a bank under "ScreamBank" gives "ScreamBank". Matches under
		/// unknown categories give null.
		/// </summary>
		public string GetRootType(string value)
		{
			foreach (TreeNode node in Root.Nodes)
			{
				if (BranchContainsValue(value, node))
				{
					if (new List<string>(m_rootLevelTitles).Contains(node.Text))
						return node.Text;
				}
			}

			return null;
		}

		/// <summary>
		/// Depth-first search that checks children before the node itself, so the branch's top node
		/// can also match.
		/// </summary>
		private bool BranchContainsValue(string value, TreeNode node)
		{
			foreach (TreeNode childNode in node.Nodes)
			{
				if (BranchContainsValue(value, childNode))
					return true;
			}
			if (node.Text == value)
				return true;

			return false;
		}

		public string[] RootLevelTitles
		{
			get { return m_rootLevelTitles; }
		}



		/// <summary>
		/// Leaves the root and the image list in place; callers signal listeners with OnReloaded.
		/// </summary>
		public void Clear()
		{
			m_root.Nodes.Clear();
		}

		public void DoDragDrop(ICollection<Path<System.Windows.Forms.TreeNode>> items, System.Windows.Forms.Control control)
		{
			//Really only need 1 item
			foreach(Path<TreeNode> item in items)
			{
				// The Path is the drag payload; the break means only the first item is dragged.
				control.DoDragDrop (item, System.Windows.Forms.DragDropEffects.Move);
				break;
			}
		}

		public IEnumerable<TreeNode> GetChildren(TreeNode parent)
		{
			// Copying into a list keeps the returned sequence unaffected by later changes to the
			// tree.
			ICollection<TreeNode> col = new List<TreeNode>();
			foreach (TreeNode treeNode in parent.Nodes)
			{
				col.Add(treeNode);
			}

			return col;
		}

		public void GetInfo(TreeNode item, ItemInfo info)
		{
			info.Label = item.Text;
			// Three cases: children of Root (categories or stray banks), children of a known
			// category, and everything deeper, which are sounds inside a bank.
			if (item.Parent == Root)
			{
				if (new List<string>(m_rootLevelTitles).Contains(item.Text))
				{
					switch (item.Text)
					{
						case "ScreamBank":
							info.ImageIndex = Images.Images.IndexOfKey("bank");
							break;
						case "ShoutCast":
							info.ImageIndex = Images.Images.IndexOfKey("shoutcast");
							break;
						case "MP3":
							info.ImageIndex = Images.Images.IndexOfKey("mp3");
							break;
					}
				}
				else
				{
					// A top-level node that is not a known category is treated as a bank and
					// checked for references.
					info.ImageIndex = Images.Images.IndexOfKey("bank");
					//If the bank is not referenced, make the text Italic
					if (!IsSoundBankReferenced(item))
						info.FontStyle = System.Drawing.FontStyle.Italic;
				}
			}
			else if (new List<string>(m_rootLevelTitles).Contains(item.Parent.Name))
			{
				// Children of unknown categories fall through to the sound case below.
				switch (item.Parent.Name)
				{
					case "ScreamBank":
						// Banks under "ScreamBank" are not marked leaf because their sounds hang
						// below them.
						info.ImageIndex = Images.Images.IndexOfKey("bank");
						break;
					case "ShoutCast":
						info.ImageIndex = Images.Images.IndexOfKey("shoutcast");
						info.IsLeaf = true;
						break;
					case "MP3":
						info.ImageIndex = Images.Images.IndexOfKey("mp3");
						info.IsLeaf = true;
						break;
				}
			}
			else
			{
				info.ImageIndex = Images.Images.IndexOfKey("sound");
				info.IsLeaf = true;

				// A sound is shown as invalid when its parent bank is not referenced by any
				// SoundBank in the document.
				if (!IsSoundBankReferenced(item.Parent))
				{
					info.FontStyle = System.Drawing.FontStyle.Italic;
					info.ImageIndex = Images.Images.IndexOfKey("invalid");
				}
			}
		}

		public ImageList Images
		{
			get { return m_imageList; }
		}

		public TreeNode Root
		{
			get { return m_root; }
		}

		public event EventHandler<ItemChangedEventArgs<TreeNode>> ItemChanged;
		public event EventHandler<ItemInsertedEventArgs<TreeNode>> ItemInserted;
		public event EventHandler<ItemRemovedEventArgs<TreeNode>> ItemRemoved;
		public event EventHandler Reloaded;


		public void OnItemRemoved(ItemRemovedEventArgs<TreeNode> e)
		{
			// Copying the delegate first keeps an unsubscribe between the null check and the call
			// from causing a null call.
			EventHandler<ItemRemovedEventArgs<TreeNode>> handler = ItemRemoved;
			if (handler != null)
				handler(this, e);
		}

		public void OnItemChanged(ItemChangedEventArgs<TreeNode> e)
		{
			EventHandler<ItemChangedEventArgs<TreeNode>> handler = ItemChanged;
			if (handler != null)
				handler(this, e);
		}

		public void OnReloaded()
		{
			EventHandler handler = Reloaded;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		/// <summary>
		/// Strips leading '#' from each SoundBank "file" child's "ref" attribute and compares it
		/// with node.Name: "#Ambient" matches a node named "Ambient".
		/// </summary>
		public bool IsSoundBankReferenced(TreeNode node)
		{
			//Loop through all SoundBank objects and compare their file references
			//If a match is found, return true
			//else return false
			IList<DomObject> soundbanks = m_gameDocument.MasterCollection.FindType(SoundBank.Type);
			foreach (DomObject soundbank in soundbanks)
			{
				DomObject ele = soundbank.GetChild("file");
				if (ele != null)
				{
					string path = ele.GetAttribute("ref").ToString().TrimStart('#');
					if (path == node.Name)
						return true;
				}
			}
			return false;
		}

		private ImageList m_imageList;
		private TreeNode m_root;
		private GameDocument m_gameDocument;
	}
}
