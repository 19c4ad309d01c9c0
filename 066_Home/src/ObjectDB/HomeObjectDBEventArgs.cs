using System;

namespace Home.ObjectDB
{
	/// <summary>
	/// Used for raising events to the parent object.
	/// </summary>
	public class HomeObjectDBEventArgs : EventArgs
	{
		#region Private Members
		int m_RecordCount;

		#endregion

		/// <summary>
		/// Settable after construction, so handlers may see it change.
		/// </summary>
		public int RecordCount
		{ get { return m_RecordCount; } set { m_RecordCount = value; } }
	}
}
