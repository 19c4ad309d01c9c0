using System;
using System.Runtime.Serialization;

namespace Home.Project
{
	/// <summary>
	/// Represents an item container or a 'Group' as they are known in the Project Explorer 
	/// </summary>
	[Serializable]
	public class GroupNode : Node
	{
		/// <summary>
		/// Groups start writable.
		/// </summary>
		private bool m_readOnly = false;

		public GroupNode() : this("") { }
		public GroupNode(string name)
		{
			Text = name;
			ImageIndex = 0;
			SelectedImageIndex = ImageIndex;
		}

		protected GroupNode(SerializationInfo info, StreamingContext ctx) : base(info, ctx) { }

		// Summary:
		//     Create a deep copy of this node and all its children.
		//
		// Returns:
		//     A reference to the cloned object.
		public override object Clone()
		{
			// ReadOnly belongs to this class, so Clone copies it after the base clone. Any new
			// field here needs the same step.
			GroupNode retVal = (GroupNode)base.Clone();
			retVal.ReadOnly = ReadOnly;
			return retVal;
		}

		public bool ReadOnly
		{
			get { return m_readOnly; }
			set { m_readOnly = value; }
		}

	}// End of class

}// End of namespace
