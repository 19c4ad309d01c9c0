/*
 * Serializable scene node that only sets a fixed icon index; deserialization goes through the
 * protected constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Home.Project
{
	[Serializable]
	public class SceneNode : Node
	{
		public SceneNode()
		{
			ImageIndex = 2;
			SelectedImageIndex = ImageIndex;
		}

		protected SceneNode(SerializationInfo info, StreamingContext ctx) : base(info,ctx) { }
	}// End of class

}// End of namespace
