using System;
using System.Threading;
using System.Text;

namespace IpcSharp
{
	/// <summary>
	/// The context class is the root of this DLL - call it from your programs
	/// to get things moving.  Either one program should use the forceCreation
	/// flag to create the memory-mapped file that both programs use to exchange
	/// data, or manually create one with the memory-mapped file wrapper class
	/// for use in your programs.
	/// </summary>
	public class Context : IDisposable
	{				
		private MemoryMappedFile m_MappedFile;

		protected Thread m_tDataListener;
		protected volatile bool m_bStopListener;
		protected volatile bool m_bListen;		
		
		public Context(bool bForceFileCreation, string strName, uint uiMaxSize)
		{
			m_MappedFile = new MemoryMappedFile(bForceFileCreation, strName, uiMaxSize);

			m_bStopListener = false;
			m_bListen = true;
			m_tDataListener = new Thread(new ThreadStart(Listen));
			m_tDataListener.IsBackground = true;
			m_tDataListener.Start();			
		}

		~Context()
		{
			Dispose();
		}

		/// <summary>
		/// The standard disposal method, used to manually clean up
		/// the resources associated with this object
		/// </summary>
		public void Dispose()
		{
			// stop the listener and wait for it to die
			if(m_tDataListener != null && m_tDataListener.IsAlive)
			{
				m_bStopListener = true;

				// The listener checks the stop flag at least every 20 ms, so one second normally
				// suffices.
				if(!m_tDataListener.Join(1000))
				{
					// just be safe
					m_tDataListener.Abort();
				}				
			}
			m_tDataListener = null;
			
			if(m_MappedFile != null)
			{
				m_MappedFile.Dispose();
				m_MappedFile = null;
			}
		}

		/// <summary>
		/// Write a string
		/// Returns false if the last message hasn't yet been read
		/// </summary>
		/// <param name="strData">The string to be written</param>
		/// <returns>True for success</returns>
		public bool WriteString(string strData)
		{
			if(m_MappedFile == null)
			{
				return false;
			}

			byte[] aBuffer = StringToByteArray(strData);
			return m_MappedFile.WriteData(aBuffer);
		}

		/// <summary>
		/// Write data
		/// Returns false if the last message hasn't yet been read
		/// </summary>
		/// <param name="aData">The byte array to be written</param>
		/// <returns>True for success</returns>
		public bool Write(byte[] aData)
		{
			if(m_MappedFile == null)
			{
				return false;
			}

			return m_MappedFile.WriteData(aData);
		}

		/// <summary>
		/// Write a string.  Blocks until timeout or the other side has
		/// received the data.
		/// </summary>
		/// <param name="strData">The string to be written</param>
		/// <param name="uiTimeout">A timeout in milliseconds</param>
		/// <returns>True for success</returns>
		public bool WriteStringReliable(string strData, uint uiTimeout)
		{
			if(m_MappedFile == null)
			{
				return false;
			}

			byte[] aBuffer = StringToByteArray(strData);
			
			// Listening is paused during the wait. Otherwise the acknowledgement written back by
			// the reader, which Poll(false) also sees as an incoming message, would raise
			// DataReceived.
			m_bListen = false;
			bool bRet = m_MappedFile.WriteDataReliable(aBuffer, uiTimeout);
			m_bListen = true;

			return bRet;
		}

		/// <summary>
		/// Write data.  Blocks until timeout or the other side has
		/// received the data.
		/// </summary>
		/// <param name="aData">The byte array to be written</param>
		/// <param name="uiTimeout">A timeout in milliseconds</param>
		/// <returns>True for success</returns>
		public bool WriteReliable(byte[] aData, uint uiTimeout)
		{
			if(m_MappedFile == null)
			{
				return false;
			}

			// As in WriteStringReliable, the listener is paused so the acknowledgement isn't
			// reported as received data.
			m_bListen = false;
			bool bRet = m_MappedFile.WriteDataReliable(aData, uiTimeout);
			m_bListen = true;

			return bRet;
		}

		/// <summary>
		/// Did we already handle the last message or have no message?
		/// </summary>
		public bool IsEmpty()
		{
			// False is returned both when no mapping is open and when a message is waiting.
			if(m_MappedFile == null)
			{
				return false;
			}

			return m_MappedFile.IsEmpty();
		}

		/// <summary>
		/// Check for a message, doesn't read it.
		/// </summary>
		/// <returns>True if a message was found</returns>
		public bool Poll()
		{
			if(m_MappedFile == null)
			{
				return false;
			}

			return m_MappedFile.Poll(false);
		}

		/// <summary>
		/// Read a string.  Automatically flushes the memory-mapped file.
		/// </summary>
		/// <returns>An empty string for failure, a string for success</returns>
		public string ReadString()
		{
			if(m_MappedFile == null)
			{
				return "";
			}

			byte[] aBuffer = m_MappedFile.ReadData();
			if(aBuffer == null)
			{
				// A received empty string arrives as "\0", so this "" only means no message or no
				// mapping.
				return "";
			}

			return ByteArrayToString(aBuffer);
		}

		/// <summary>
		/// Read data.  Automatically flushes the memory-mapped file.
		/// </summary>
		/// <returns>Null for failure, a valid array for success</returns>
		public byte[] Read()
		{
			if(m_MappedFile == null)
			{
				return null;
			}

			return m_MappedFile.ReadData();
		}

		/// <summary>
		/// Simple delegate mechanism
		/// </summary>
		public event DataReceivedHandler DataReceived;
		protected void OnDataReceived()
		{
			if(DataReceived != null)
			{
				DataReceived(this, new EventArgs());
			}			
		}

		/// <summary>
		/// Every byte is widened to one char, including the '\0' added by StringToByteArray, so a
		/// string read back ends with that character.
		/// </summary>
		public static string ByteArrayToString(byte[] aBuffer)
		{
			string strRet = "";
			for (int i = 0; i < aBuffer.Length; i++)
			{
				strRet += (char)aBuffer[i];
			}
			return strRet;
		}

		public static byte[] StringToByteArray(string strString)
		{
			// The trailing '\0' is part of the message, so "hi" is sent as 3 bytes and an empty or
			// null string as 1. Characters outside ASCII become '?'.
			return Encoding.ASCII.GetBytes(strString + '\0');
		}

		/// <summary>
		/// Thread listening for data
		/// </summary>
		public void Listen()
		{
			while(!m_bStopListener) 
			{
				if(m_bListen)
				{
					if(Poll()) {
						// The event runs on the listener thread and nothing sleeps after it. A
						// handler that doesn't call Read or ReadString gets the same message
						// raised again in a tight loop.
						OnDataReceived();
					}
					else {
						Thread.Sleep(20);
					}
				}
				else
				{
					Thread.Sleep(20);
				}
			}
		}

		/// <summary>
		/// Gets the name of the memory mapped file
		/// </summary>
		public string Name
		{
			get
			{
				if(m_MappedFile == null)
				{
					return "";
				}

				return m_MappedFile.Name;
			}
		}

		/// <summary>
		/// Gets the maximum size of the memory mapped file
		/// </summary>
		public uint Size
		{
			get
			{				
				if(m_MappedFile == null)
				{
					return 0;
				}

				return m_MappedFile.Size;
			}
		}
	}	
}
