using System;
using System.Security.Permissions;

namespace IpcSharp
{
	/// <summary>
	/// Delegate called when data is received
	/// </summary>
	public delegate void DataReceivedHandler(object Sender, EventArgs Args);	
}
