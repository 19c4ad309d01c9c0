/*
 * Carries the list of processed update jobs along with an update event.
 */
using System;
using System.Collections.Generic;

namespace Home.ObjectDB
{
	public class HomeObjectDBUpdateEventArgs : EventArgs
	{
		List<DBUpdateJobItem> m_jobsProcessed;

		public HomeObjectDBUpdateEventArgs(List<DBUpdateJobItem> jobList)
		{
			m_jobsProcessed = jobList;
		}

		public DBUpdateJobItem[] Jobs
		{
			// ToArray builds a new array on each call instead of exposing the stored list.
			get { return m_jobsProcessed.ToArray(); }
		}
	}
}
