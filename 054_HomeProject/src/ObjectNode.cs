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

		/// <summary>
		/// Set by the view when the object's template is newer than the object.
		/// </summary>
		public bool TemplateMismatch { get; set; }
		  
	}// End of class

}// End of namespace
