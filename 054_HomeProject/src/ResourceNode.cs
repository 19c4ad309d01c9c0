/*
 * Serializable resource node that only fixes its icon index; the protected constructor restores
 * state during deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace Home.Project
{
	[Serializable]
	public class ResourceNode : Node
	{
		public ResourceNode()
		{
			ImageIndex = 6;
			SelectedImageIndex = ImageIndex;
		}

		protected ResourceNode(SerializationInfo info, StreamingContext ctx) : base(info,ctx) { }

	}// End of class

}// End of namespace
