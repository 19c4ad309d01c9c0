/*
 * Serializable project node that only sets a fixed icon index when built; the protected
 * constructor handles deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace Home.Project
{
	[Serializable]
	public class ProjectNode : Node
	{
		public ProjectNode()
		{
			ImageIndex = 7;
			SelectedImageIndex = ImageIndex;
		}

		protected ProjectNode(SerializationInfo info, StreamingContext ctx) : base(info,ctx) { }

	}// End of class

}// End of namespace
