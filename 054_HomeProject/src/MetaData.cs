using System;
using System.Runtime.Serialization;

namespace Home.Project
{
	[Serializable()]
	public class MetaData : Node, ISerializable
	{
		private DateTime m_saveDateTime = DateTime.Now;

		public MetaData()
		{

		}

		/// <summary>
		/// Part of ISerializable. Nothing fancy here, we just use the base's constructor.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="ctx"></param>
		protected MetaData(SerializationInfo info, StreamingContext ctx)
			: base(info, ctx)
		{}

		/// <summary>
		/// Our SaveDate has to be in UTC format. We expect the caller to send us in a local time value
		/// and render it to UTC.
		/// </summary>
		public DateTime SaveDate
		{
			get
			{
				// The stored value is kept as given and converted on each read, so a local time
				// set here comes back as UTC.
				return m_saveDateTime.ToUniversalTime();
			}
			set
			{
				m_saveDateTime = value;
			}
		}
	}

}
