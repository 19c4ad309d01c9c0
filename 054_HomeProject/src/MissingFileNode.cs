/*
 * Node with its own fixed icon that converts implicitly into a FileNode, carrying over its Src and
 * Uuid.
 */
using System;
using System.Runtime.Serialization;

namespace Home.Project
{
	[Serializable]
	public class MissingFileNode : Node
	{
		public MissingFileNode()
		{
			ImageIndex = 8;
			SelectedImageIndex = ImageIndex;
		}

		protected MissingFileNode(SerializationInfo info, StreamingContext ctx) : base(info, ctx) { }

		public static implicit operator FileNode(MissingFileNode node)
		{
			// The new FileNode derives Text and Tag from Src and uses the FileNode icon; nothing
			// else from the source node is copied.
			FileNode retVal = new FileNode(node.Src);
			retVal.Src = node.Src;
			retVal.Uuid = node.Uuid;
			return retVal;
		}


	}// End of class

}// End of namespace
