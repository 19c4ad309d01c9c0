/*
 * Tree node for one file, built from a path, with a fixed icon and an asset type that is set
 * separately after construction.
 */
using System;
using System.Runtime.Serialization;
using System.IO;

namespace Home.Project
{
	[Serializable]
	public class FileNode : Node
	{
		private string m_assetType;

		public FileNode() : this("") {}
		public FileNode(string filePath)
		{
			this.Tag = filePath;
			this.Src = filePath;
			// Text keeps only the name ("maps/a.txt" gives "a.txt"), while Tag and Src hold the
			// full path.
			this.Text = Path.GetFileName(filePath);

			ImageIndex = 4;
			SelectedImageIndex = ImageIndex;
		}

		protected FileNode(SerializationInfo info, StreamingContext ctx) : base(info,ctx) { }

		public string AssetType
		{
			get { return m_assetType; }
			set { m_assetType = value; }
		}

	}// End of class

}// End of namespace
