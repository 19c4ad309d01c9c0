using System;
using System.IO;
using System.Runtime.Serialization;

namespace Home.Project
{
	[Serializable]
	public class PackageNode : Node
	{
		#region Declarations
		private string m_packagePath;
		#endregion

		public PackageNode() : this("") { }
		public PackageNode(string packageFile)
		{
			this.Tag = packageFile;
			this.Src = packageFile;
			this.Text = Path.GetFileName(packageFile);

			ImageIndex = 9;
			SelectedImageIndex = ImageIndex;

			// PackagePath starts equal to Src but is a separate field, so the two can differ
			// later.
			m_packagePath = packageFile;
		}


		protected PackageNode(SerializationInfo info, StreamingContext ctx) : base(info, ctx) { }

		// Summary:
		//     Create a deep copy of this node and all its children.
		//
		// Returns:
		//     A reference to the cloned object.
		public override object Clone()
		{
			PackageNode retVal = (PackageNode)base.Clone();
			// PackagePath belongs to this class, so Clone copies it after the base clone. Any new
			// field here needs the same step.
			retVal.PackagePath = this.PackagePath;
			return retVal;
		}

		#region Properties
		public string PackagePath
		{
			get { return m_packagePath; }
			set { m_packagePath = value; }
		}
		#endregion

	}// End of class

}// End of namespace
