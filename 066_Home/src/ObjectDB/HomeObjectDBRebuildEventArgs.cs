/*
 * Carries a read-only message, fixed at construction, along with a rebuild event.
 */
using System;

namespace Home.ObjectDB
{
	public class HomeObjectDBRebuildEventArgs :EventArgs
	{
		string m_Msg;

		public string Message
		{
			get { return m_Msg; }
		}

		public HomeObjectDBRebuildEventArgs( string msg )
		{
			m_Msg = msg;
		}
	}
}
