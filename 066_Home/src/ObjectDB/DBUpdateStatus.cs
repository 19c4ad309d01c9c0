/*
 * Internal update states, where None, as value zero, is the default.
 */
using System;

namespace Home.ObjectDB
{
	internal enum DBUpdateStatus
	{
		None,
		Single,
		Rebuild
	}
}
