using System;
using System.Runtime.Serialization;

namespace Home.Project
{
	/// <summary>
	/// Represents an node for an object in a scene
	/// </summary>
	[Serializable]
	public class ObjectNode : Node, ISerializable
	{
		public ObjectNode() : this("") {}

		public ObjectNode(string uuid)
		{
			// A null or empty uuid leaves Uuid as the base class sets it.
			if(!string.IsNullOrEmpty(uuid))
			{
				Uuid = uuid;
			}
			
			ImageIndex = 1;
			SelectedImageIndex = ImageIndex;
		}

		protected ObjectNode(SerializationInfo info, StreamingContext ctx) : base(info, ctx) { }
		  
	}// End of class

}// End of namespace
