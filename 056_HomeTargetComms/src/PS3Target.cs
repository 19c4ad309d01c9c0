using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Home.TargetComms
{
	/// <summary>
	/// A class representing a connection to a PS3
	/// A PS3Target is the target available for "one-on-one" communications from PC to target
	/// (mapping to the Target IDs from a TMAPI EnumerateTargets call).
	/// </summary>
	public class PS3Target
	{
		#region Public Delegates

		/// <summary>
		/// Delegate for Connect Status messages
		/// </summary>
		/// <param name="target">The target which reported the change in connect status</param>
		/// <param name="status">The status relating to the target</param>
		public delegate void ConnectStatusDelegate(PS3Target target, ConnectStatus status);
		
		/// <summary>
		/// The delegate signature for asynchronous connect calls invoked in
		/// <see cref="PS3TargetManager.ConnectToTargetAsync"/>
		/// </summary>
		/// <param name="result">The result of the Connect call</param>
		/// <param name="asyncConnectCallback">User specified callback which was initially passed to <see cref="PS3TargetManager.ConnectToTargetAsync"/></param>
		public delegate void ConnectedDelegate(SNRESULT result, PS3TargetManager.ConnectCompleteHandler asyncConnectCallback);
		
		/// <summary>
		/// Delegate called when the last line of target console output is
		/// updated. Useful for window that need to indicate the current
		/// state of a target, but don't want to implement a full console readback
		/// </summary>
		/// <param name="msg">The updated console message received from the target</param>
		public delegate void ConsoleReceiveDelegate(String msg);
		
		/// <summary>
		/// Delegate called whenever we get console output from the target
		/// </summary>
		/// <param name="target">The target the console output came from</param>
		/// <param name="streamName">The name of the stream that the data pertains to</param>
		/// <param name="msg">The console output</param>
		public delegate void TTYStreamDataDelegate(PS3Target target, String streamName, String msg);
		
		#endregion

		#region Constants, Fields and Events

		/// <summary>
		/// Commands are sent on this stream; its index is looked up in m_streamTable, which is only
		/// filled after a successful connect.
		/// </summary>
		private const string m_inputChannel = "USER 9";
		/// <summary>
		/// Only this stream gets a TTY event handler; other streams are recorded in m_streamTable
		/// but not listened to.
		/// </summary>
		private const string m_outputChannel = "USER 6";
		
		private System.Collections.Generic.Dictionary<string, uint> m_streamTable =
			new System.Collections.Generic.Dictionary<string, uint>();
		
		private int m_hId;
		private string m_name;
		private string m_homeDir;
		private string m_fileServeDir;
		private string m_info;
		private string m_IP;
		private UInt32 m_port;
		private string m_type;
		private ConnectStatus m_connectStatus;
		private StringBuilder[] m_TTYData;
		private string m_lastMessage = null;
		private ConsoleReceiveDelegate OnGotConsoleResponseField;
		private ConnectStatusDelegate ConnectStatusChangedField;
		
		/// <summary>
		/// Registers for chages in the connect status.  Note that unlike OnGotConsoleResponse these are
		/// watched automatically, and do not need to be explicitly registered after a target reboots
		/// </summary>
		public event ConnectStatusDelegate ConnectStatusChanged
		{
			// Lock-free add: retry until no other thread has swapped the field between the read
			// and the CompareExchange, so a concurrent subscription is never lost.
			add
			{
				// We need to do a thread-safe add check here
				ConnectStatusDelegate newHandler;
				ConnectStatusDelegate originalDel;
				ConnectStatusDelegate addedHandler;
				
				do
				{
					newHandler = this.ConnectStatusChangedField;
					originalDel = newHandler;
					addedHandler = (ConnectStatusDelegate) Delegate.Combine(newHandler, value );
					newHandler =  Interlocked.CompareExchange<ConnectStatusDelegate>
						(ref ConnectStatusChangedField, addedHandler, newHandler );					
				}
				while( originalDel != newHandler );				
			}

			// Same retry loop as add, so a concurrent add or remove is not overwritten.
			remove
			{					
				ConnectStatusDelegate newHandler;
				ConnectStatusDelegate originalDel;
				ConnectStatusDelegate removedHandler;
				
				do
				{
					newHandler = this.ConnectStatusChangedField;
					originalDel = newHandler;
					removedHandler = (ConnectStatusDelegate) Delegate.Remove(newHandler, value );
					newHandler =  Interlocked.CompareExchange<ConnectStatusDelegate>
						(ref ConnectStatusChangedField, removedHandler, newHandler );					
				}
				while( originalDel != newHandler );
			}
		}
		
		/// <summary>
		/// Registers for console messages from this target.  Note that this callback needs to be re-registered
		/// after a target reboot
		/// </summary>
		public event ConsoleReceiveDelegate OnGotConsoleResponse
		{
			// Lock-free add with the same retry pattern as ConnectStatusChanged.
			add
			{
				// We need to do a thread-safe add check here
				ConsoleReceiveDelegate newHandler;
				ConsoleReceiveDelegate originalDel;
				ConsoleReceiveDelegate addedHandler;
				
				do
				{
					newHandler = this.OnGotConsoleResponseField;
					originalDel = newHandler;
					addedHandler = (ConsoleReceiveDelegate) Delegate.Combine(newHandler, value );
					newHandler =  Interlocked.CompareExchange<ConsoleReceiveDelegate>
						(ref OnGotConsoleResponseField, addedHandler, newHandler );					
				}
				while( originalDel != newHandler );				
			}

			// Lock-free remove; a handler that is not subscribed leaves the field unchanged.
			remove
			{					
				ConsoleReceiveDelegate newHandler;
				ConsoleReceiveDelegate originalDel;
				ConsoleReceiveDelegate removedHandler;
				
				do
				{
					newHandler = this.OnGotConsoleResponseField;
					originalDel = newHandler;
					removedHandler = (ConsoleReceiveDelegate) Delegate.Remove(newHandler, value );
					newHandler =  Interlocked.CompareExchange<ConsoleReceiveDelegate>
						(ref OnGotConsoleResponseField, removedHandler, newHandler );					
				}
				while( originalDel != newHandler );
			}
		}
		

		#endregion                             
		
		/// <summary>
		/// Executes a local executable on the target  (Home.self)
		/// </summary>
		/// <param name="exePath"></param>
		public void LoadAndRunExecutable(string exePath)
		{
			uint processId;
			ulong entryPoint;
			// The last out values are discarded.
			SNRESULT result = PS3TMAPI.ProcessLoad(this.m_hId, 999, exePath, 0, null, 0, null,
			                                       out processId, out entryPoint, 0 );
			
			PS3TargetUtils.ThrowOnError(result);
		}
		
		/// <summary>
		/// Runs a console command or executable on the target
		/// </summary>
		/// <param name="cmd">Command or executable to run</param>
		public void RunConsoleCommand( string cmd )
		{
			// Throws KeyNotFoundException if the input stream has not been listed, which means
			// before a successful connect.
			uint streamIndex = m_streamTable[m_inputChannel];
			// The target reads a line per command, so a CR LF is appended.
			SNRESULT result = PS3TMAPI.SendTTY( this.m_hId, streamIndex, cmd + "\r\n" );
			PS3TargetUtils.ThrowOnError(result);
		}
		
		/// <summary>
		/// Runs a console command or executable on the target with commandline parameters
		/// </summary>
		/// <param name="cmd">Command or executable to run</param>
		/// <param name="args">commandline parameteres</param>
		public void RunConsoleCommand( string cmd , params object[] args )
		{
			StringBuilder cmdStr = new StringBuilder();
			
			cmdStr.Append( cmd );
			
			// Each argument is formatted and preceded by one space, e.g. ("load", 3, "x") gives
			// "load 3 x". With no arguments the plain overload runs with cmd as given.
			foreach( object arg in args )
			{
				cmdStr.AppendFormat( " {0}" , arg );
			}
			
			string finalCmd = cmdStr.ToString();
			RunConsoleCommand( finalCmd );
		}
		
		internal SNRESULT Connect()
		{
			// Synchronous connect; completion handling runs on the caller's thread with no user
			// callback.
			SNRESULT result = PS3TMAPI.Connect(this.m_hId, PS3TargetUtils.AppName);
			OnAsyncConnectCompleted(result, null);
			return result;
		}

		/// <summary>
		/// Asynchronously connect to this target
		/// </summary>
		/// <param name="userConnectCallback">
		/// The delegate to be invoked when this
		/// asynchronous operation completes.
		/// </param>
		internal IAsyncResult ConnectAsync(PS3TargetManager.ConnectCompleteHandler userConnectCallback)
		{
			// The worker posts back to OnAsyncConnectCompleted, so sync and async connects share
			// the same completion path.
			ConnectedDelegate delHandler = OnAsyncConnectCompleted;
			PS3AsyncConnectWorker worker = new PS3AsyncConnectWorker(this.m_hId, delHandler, userConnectCallback);
			return worker.PerformAsyncConnect();
		}

		/// <summary>
		/// Called when the delegate sent into the async call Connect is invoked
		/// </summary>
		/// <param name="result">Result of the connect call</param>
		/// <param name="userConnectCallback">User-specified callback which was registered to be
		/// called after the asynchronous connect call succeeds or fails</param>
		public void OnAsyncConnectCompleted(SNRESULT result, PS3TargetManager.ConnectCompleteHandler userConnectCallback)
		{
			// TTY registration happens before the status refresh and manager notification, so
			// OnConnected handlers can already send commands.
			bool connectSucceeded = PS3TMAPI.SUCCEEDED(result);
			
			if (connectSucceeded)
			{
				this.RegisterTTYHandler(m_outputChannel);
			}

			// The cached status is refreshed on failure as well as success.
			this.m_connectStatus = GetConnectStatus();
			
			// Notify the target manager that a connection attempt has concluded
			PS3TargetManager.AsyncConnectComplete(this, result);

			// call user specified callback
			if (userConnectCallback != null)
			{
				userConnectCallback(this, result);
			}
		}

		/// <summary>
		/// Disconnects from this target
		/// </summary>
		internal void Disconnect()
		{
			// Unregistering happens even when the target is not connected; it does nothing if the
			// stream was never listed.
			this.UnregisterTTYHandler(m_outputChannel);

			//only connected targets can be disconnected
			if (this.TargetConnectStatus != ConnectStatus.Connected)
			{
				return;
			}
			
			SNRESULT result = PS3TMAPI.Disconnect(this.m_hId);
			PS3TargetUtils.ThrowOnError(result);
		}
		
		/// <summary>
		/// Rebuilds m_TTYData on every call, which discards earlier buffered output. Every listed
		/// stream goes into m_streamTable by name, overwriting earlier indices.
		/// </summary>
		private void RegisterTTYHandler( String channel )
		{
			SNRESULT result;
			
			PS3TMAPI.TTYStream[] tty;
			result = PS3TMAPI.ListTTYStreams( m_hId, out tty );
			PS3TargetUtils.ThrowOnError(result);
			
			m_TTYData = new System.Text.StringBuilder[ tty.Length ];
			
			int ttyIndex = 0;
			foreach( PS3TMAPI.TTYStream stream in tty )
			{
				m_streamTable[stream.Name] = stream.Index;

				if( stream.Name == channel )
				{
					//register this TTY's handler
					result = PS3TMAPI.RegisterTTYEventHandler(m_hId, stream.Index,
					                                          OnGotTTY);
				}
				
				// result still holds the ListTTYStreams result for streams that were not
				// registered, so this check only matters for the registered channel.
				PS3TargetUtils.ThrowOnError(result);
				
				m_TTYData[ ttyIndex ] = new StringBuilder();
					
				ttyIndex++;
			}
		}
		
		private void UnregisterTTYHandler( String channel )
		{
			if( !m_streamTable.ContainsKey( channel ) )
			{
				return;
			}
			
			uint ttyIndex = m_streamTable[channel];
			
			//unregister this TTY's handler
			PS3TMAPI.CancelTTYEventHandler( m_hId, ttyIndex );
		}
		
		
		/// <summary>
		/// Any failure is reported as Unavailable rather than thrown, so construction and event
		/// handling do not fail on a status query.
		/// </summary>
		private ConnectStatus GetConnectStatus()
		{
			UInt32 conStatus;
			string conStatusString;
			SNRESULT result = PS3TMAPI.GetConnectStatus( m_hId , out conStatus , out conStatusString );
			
			if (PS3TMAPI.FAILED(result))
			{
				return ConnectStatus.Unavailable;
			}
			
			// The raw value is cast directly, so this relies on ConnectStatus values matching the
			// target manager's numbering.
			return (ConnectStatus)conStatus;
		}
		
		
		
		/// <summary>
		/// Used internally - to create a target
		/// </summary>
		/// <param name="id"></param>
		/// <param name="ti"></param>
		/// <param name="connectProps"></param>
		/// <returns></returns>
		internal static PS3Target Create(int id, PS3TMAPI.TargetInfo ti, PS3TMAPI.TCPIPConnectProperties connectProps )
		{
			PS3Target target = new PS3Target();
			target.m_hId = id;
			target.m_homeDir = ti.HomeDir;
			target.m_fileServeDir = ti.FSDir;
			target.m_info = ti.Info;
			target.m_name = ti.Name;
			target.m_type = ti.Type;
			
			target.m_IP = connectProps.IPAddress;
			target.m_port = connectProps.Port;
			
			//cache off the initial connect status
			target.m_connectStatus = target.GetConnectStatus();

			// The target event handler is registered at creation, which is why status changes need
			// no re-registration after a reboot.
			PS3TMAPI.RegisterTargetEventHandler(target.m_hId, target.OnTargetEvent);
			
			return target;
		}
		
		
		private void OnGotTTY( int id, SNRESULT res, string msg )
		{
			// Strips ANSI colour sequences such as ESC[1;31m, then trailing CR/LF; lines that end
			// up empty are dropped and LastTTY is left unchanged.
			string fixedMsg = Regex.Replace( msg, "\x1b\\[[0-9;]+m", String.Empty );
			fixedMsg = fixedMsg.TrimEnd(new char[]{'\r','\n'});
			
			if( fixedMsg == String.Empty )
				return;
			
			//cache off this last message
			m_lastMessage = fixedMsg;
			m_TTYData[m_streamTable[m_outputChannel]].AppendLine(fixedMsg);
			
			// The field is copied to a local so a concurrent unsubscribe cannot null it between
			// the check and the call.
			ConsoleReceiveDelegate handler = OnGotConsoleResponseField;
			if( handler != null )
			{
				handler(fixedMsg);
			}
		}

		/// <summary>
		/// Any TargetSpecific event in the batch triggers one status refresh and one notification,
		/// whatever the other events are.
		/// </summary>
		private void OnTargetEvent(int id, SNRESULT result, PS3TMAPI.TargetEvent[] events)
		{
			bool reportStatus = false;

			foreach ( PS3TMAPI.TargetEvent evt in events )
			{
				if ( evt.Type == PS3TMAPI.TargetEventType.TargetSpecific )
				{
					reportStatus = true;
					break;
				}
			}

			if (reportStatus )
			{
				this.m_connectStatus = GetConnectStatus();

				ConnectStatusDelegate handler = ConnectStatusChangedField;
				if( handler != null )
				{
					handler(this, this.m_connectStatus);
				}
			}
		}
		
		/// <summary>
		/// The stream index from the target manager is used as the position in m_TTYData, which
		/// assumes indices run from 0 in list order. Unknown names throw KeyNotFoundException.
		/// </summary>
		public TextReader this[ string name ]
		{
			get
			{
				uint streamIndex = m_streamTable[name];
				StringReader reader = new StringReader( m_TTYData[streamIndex].ToString() );
				
				return reader;
			}
		}
		
		/// <summary>
		/// Returns the <see cref="ConnectStatus">ConnectStatus</see> of this target
		/// </summary>
		public ConnectStatus TargetConnectStatus
		{
			get
			{ 
				return this.m_connectStatus;
			}
		}
		/// <summary>
		/// Returns the last message sent over the console/TTY channel
		/// </summary>
		public string LastTTY
		{
			get
			{
				return m_lastMessage;
			}
		}
		
		#region Convenience Properties
		
		/// <summary>
		/// Target ID
		/// </summary>
		public int hId
		{
			get
			{
				return m_hId;
			}
		}
		/// <summary>
		/// Target Name
		/// </summary>
		public string Name
		{
			get
			{
				return m_name;
			}
		}
		
		/// <summary>
		/// Returns the current Home directory of this target
		/// </summary>
		public string HomeDirectory
		{
			get
			{
				return m_homeDir;
			}
		}
		
		/// <summary>
		/// Returns the current File/Serve directory of this target
		/// </summary>
		public string FileServeDirectory
		{
			get
			{
				return m_fileServeDir;
			}
		}
		/// <summary>
		/// Target Info
		/// </summary>
		public string Info
		{
			get
			{
				return m_info;
			}
		}
		
		/// <summary>
		/// Gets the IP address for this target
		/// </summary>
		public string IP
		{
			get
			{
				return m_IP;
			}
		}
		
		/// <summary>
		/// Gets the port that this target is targeted to
		/// </summary>
		public uint Port
		{
			get
			{
				return m_port;
			}
		}
		
		#endregion Convenience Propoerties
	}
}
