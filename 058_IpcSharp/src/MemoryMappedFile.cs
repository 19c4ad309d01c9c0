using System;
using System.Threading;
using System.Runtime.InteropServices;

namespace IpcSharp
{
	/// <summary>
	/// Handles the operations of the memory-mapped file used to transfer
	/// data between processes (using the convenience functions below).
	/// </summary>
	internal class MemoryMappedFile : IDisposable
	{
		/// <summary>
		/// Create/open the file for reading and writing.
		/// </summary>
		/// <remarks>
		/// kFileMapCopy is not supported.
		/// </remarks>
		protected enum Access
		{
			/// <summary>
			/// Values match the Win32 FILE_MAP_* access flags passed to OpenFileMapping and
			/// MapViewOfFile.
			/// </summary>
			kFileMapCopy = 0x00000001,
			kFileMapWrite = 0x00000002,
			kFileMapRead = 0x00000004,
			kFileMapAllAccess = 0x0000001f,
		};
		/// <summary>
		/// Protection system flags.
		/// </summary>
		/// <remarks>
		/// kSecCommit - parameter is optional and may be 0.
		/// </remarks>
		protected enum Protection
		{
			kPageNone = 0x00000000,
			kPageReadOnly = 0x00000002,
			kPageReadWrite = 0x00000004,
			kPageWriteCopy = 0x00000008,

			kSecImage = 0x01000000,
			kSecReserve = 0x04000000,
			kSecCommit = 0x08000000,
			kSecNoCache = 0x10000000
		};

		// Class constants

		protected const int GENERIC_READ = unchecked((int)0x80000000);
		protected const int GENERIC_WRITE = unchecked((int)0x40000000);				
		protected const int OPEN_ALWAYS = 4;
		private const int ERROR_ALREADY_EXISTS = 183;
		protected static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

		protected static readonly IntPtr NULL_HANDLE = IntPtr.Zero;

		/// <summary>
		/// The byte 0 values and the byte 1 values overlap numerically because they live in
		/// different header bytes.
		/// </summary>
		protected static byte EMPTY = 0x00;
		protected static byte DATA_SERVERTOCLIENT = 0x01;
		protected static byte DATA_CLIENTTOSERVER = 0x02;
		protected static byte DATA_UNRELIABLE = 0x00;
		protected static byte DATA_RELIABLE = 0x01;
		protected static byte DATA_ACKNOWLEDGEMENT = 0x02;

		// Class fields

		protected IntPtr m_hFileMap;
		protected string m_strFileName;
		protected uint m_uiMaxSize;
		protected uint m_uiHeaderSize;

		protected IntPtr m_pMappedData;
		protected bool m_bFileCreated;

		// Class functions

		[DllImport("kernel32", CharSet=CharSet.Auto, SetLastError=true)]
		protected static extern IntPtr CreateFile(
			string lpFileName,
			int dwDesiredAccess,
			int dwShareMode,
			IntPtr lpSecurityAttributes,
			int dwCreationDisposition,
			int dwFlagsAndAttributes,
			IntPtr hTemplateFile);

		[DllImport("kernel32", CharSet=CharSet.Auto, SetLastError=true)]
		protected static extern IntPtr CreateFileMapping(
			IntPtr hFile,
			IntPtr lpAttributes,
			int flProtect,
			int dwMaximumSizeLow,
			int dwMaximumSizeHigh,
			string lpName);
         
		[DllImport("kernel32", SetLastError=true)]
		protected static extern bool FlushViewOfFile(IntPtr lpBaseAddress, IntPtr dwNumBytesToFlush);  

		[DllImport("kernel32", SetLastError=true)]
		protected static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject,
			int dwDesiredAccess,  // access mode
			int dwFileOffsetHigh, // high-order 32 bits of file offset
			int dwFileOffsetLow,  // low-order 32 bits of file offset
			IntPtr dwNumBytesToMap    // number of bytes to map
			);
  
		[DllImport("kernel32", CharSet=CharSet.Auto, SetLastError=true)]
		protected static extern IntPtr OpenFileMapping(
			int dwDesiredAccess,
			bool bInheritHandle,
			string lpName);

		[DllImport("kernel32", SetLastError=true)]
		protected static extern bool UnmapViewOfFile(IntPtr lpBaseAddress);

		[DllImport("kernel32", SetLastError=true)]
		protected static extern bool CloseHandle(IntPtr handle);			

		/// <summary>
		/// Standard constructor
		/// </summary>
		/// <param name="bForceFileCreation">True to pick a new filename, should the file already exist</param>
		/// <param name="strFileName">Name of the file, as seen by other processes</param>
		/// <param name="uiMaxSize">Maximum message size </param>
		public MemoryMappedFile(bool bForceFileCreation, string strFileName, uint uiMaxSize)
		{
			m_hFileMap = NULL_HANDLE;
			m_strFileName = strFileName;
			// Header layout: byte 0 is the direction flag, byte 1 the reliability flag, and bytes
			// 2 to 5 hold the payload length as a uint. The payload starts at offset 6.
			m_uiHeaderSize = 6;
			m_uiMaxSize = uiMaxSize;
			m_pMappedData = IntPtr.Zero;
			m_bFileCreated = false;
			
			if(!Initialise(bForceFileCreation))
			{
				throw new Exception("Couldn't initialise the memory-mapped file!");	
			}			
		}

		/// <summary>
		/// Finalizer
		/// </summary>
		~MemoryMappedFile()
		{
			Dispose(false);
		}

		/// <summary>
		/// The standard disposal method, used to manually clean up
		/// the resources associated with this object
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Used by the two disposal methods, performs the actual
		/// disposal
		/// </summary>
		protected virtual void Dispose(bool bDisposing)
		{
			// After this IsOpen is false, so later reads, writes and polls return false or null.
			if(m_pMappedData != IntPtr.Zero)
			{
				UnmapViewOfFile(m_pMappedData);
				m_pMappedData = IntPtr.Zero;
			}
			if(IsOpen)
			{
				CloseHandle(m_hFileMap);
			}
			m_hFileMap = NULL_HANDLE;

			if(bDisposing)
			{
				//no managed resources to free
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// Simplified version of the classic memcpy function.  Raw byte copies
		/// only, but should be universally compatible enough that we don't have to
		/// detect the native word size of the OS and set up for aligned copies.
		/// </summary>
		protected static unsafe void memcpy(void* pDst, void* pSrc, uint uiCount) 
		{
			// Copying byte by byte also handles the length field at offset 2, which isn't aligned
			// to 4 bytes.
			byte* bDst = (byte*)pDst;
			byte* bSrc = (byte*)pSrc;
			for (uint i = 0; i < uiCount; ++i) 
			{
				bDst[i] = bSrc[i];
			}
		}

		/// <summary>
		/// Called from the constructor, does any required setup/initialisation.
		/// </summary>
		/// <param name="bForceFileCreation">True to pick a new filename, should the preset one be in use</param>
		/// <returns>True for success</returns>
		protected bool Initialise(bool bForceFileCreation)
		{
			if(m_strFileName.Length <= 0) {
				return false;
			}

			if(m_uiMaxSize == 0) {
				return false;
			}
			// Example: a uiMaxSize of 1024 maps 1030 bytes, enough for one full message plus its
			// header.
			int iRealSize = (int)m_uiMaxSize + (int)m_uiHeaderSize;

			if(!bForceFileCreation) {
				// open up the file that we were passed the name of
				m_hFileMap = OpenFileMapping((int)Access.kFileMapAllAccess, false, m_strFileName);
			}
			else {
				uint uiAttempt = 0;
				string strName = m_strFileName;
				bool bNameTaken;
				do {
					strName = m_strFileName + (uiAttempt > 0 ? uiAttempt.ToString() : "");
					uiAttempt++;
					
					if(m_hFileMap != NULL_HANDLE) {

						// prep the handle to be recreated with a new name
						CloseHandle(m_hFileMap);
					}

					// attempt to create the mapping, but fail if the name already exists
					m_hFileMap = CreateFileMapping(INVALID_HANDLE_VALUE,
						IntPtr.Zero,
						(int)Protection.kPageReadWrite,
						0,
						iRealSize,
						strName);
					// CreateFileMapping returns the existing mapping with ERROR_ALREADY_EXISTS
					// when the name is in use, so the loop tries "name", "name1", "name2" and so
					// on. Callers must read Name to learn which one was used.
					bNameTaken = m_hFileMap != NULL_HANDLE && Marshal.GetLastWin32Error() == ERROR_ALREADY_EXISTS;
				} while (bNameTaken);

				m_strFileName = strName;
				// If CreateFileMapping failed outright, the loop ends with a null handle and the
				// block below tries the last name once more.
				m_bFileCreated = m_hFileMap != NULL_HANDLE;
			}

			// if we couldn't open it then it doesn't exist, so create it
			if(m_hFileMap == NULL_HANDLE)
			{
				m_hFileMap = CreateFileMapping(INVALID_HANDLE_VALUE,
					IntPtr.Zero,
					(int)Protection.kPageReadWrite,
					0,
					iRealSize,
					m_strFileName);
				if(m_hFileMap == NULL_HANDLE) {
					return false;
				}
				// A side that only asked to open still becomes the creator here. m_bFileCreated
				// decides which direction flag this side sends and accepts.
				m_bFileCreated = true;
			}

			// attach to the file
			IntPtr Size = new IntPtr(iRealSize);
			m_pMappedData = MapViewOfFile(m_hFileMap,
				(int)Access.kFileMapAllAccess,
				0,
				0,
				Size);
			if(m_pMappedData == IntPtr.Zero) {
				return false;
			}
			
			// make sure the file is initialised if we created it
			if(m_bFileCreated)
			{			
				Flush();
			}

			return true;
		}
		
		/// <summary>
		/// Write the file "empty" indication (as opposed to there simply being no data there
		/// from another program)
		/// </summary>
		public unsafe bool Flush()
		{
			if(!IsOpen) {
				return false;
			}

			if(m_pMappedData == IntPtr.Zero) {
				return false;
			}
			byte* pMappedData = (byte*)m_pMappedData.ToPointer();
			pMappedData[1] = DATA_UNRELIABLE;
			pMappedData[0] = EMPTY;
			uint uiSize = 0;
			memcpy(&pMappedData[2], &uiSize, sizeof(uint));

			return true;
		}

		/// <summary>
		/// Return true if we already read the last message (or there was no message)
		/// </summary>
		public unsafe bool IsEmpty()
		{
			if(!IsOpen) {
				return false;
			}

			if(m_pMappedData == IntPtr.Zero) {
				return false;
			}

			byte *pMappedData = (byte*)m_pMappedData.ToPointer();
			return pMappedData[0] == EMPTY;
		}

		/// <summary>
		/// Check for a message
		/// </summary>
		/// <returns>True if we found one</returns>
		public unsafe bool Poll(bool bAcknowledgement)
		{
			if(!IsOpen) {
				return false;
			}

			if(m_pMappedData == IntPtr.Zero) {
				return false;
			}
			byte *pMappedData = (byte*)m_pMappedData.ToPointer();

			if(pMappedData[0] == EMPTY) {
				return false;
			}			

			// The creating side accepts only client-to-server messages and the opening side only
			// server-to-client ones, so a side never reads its own message.
			if(m_bFileCreated) {
				if(pMappedData[0] != DATA_CLIENTTOSERVER) {
					return false;
				}
			}
			else {
				if(pMappedData[0] != DATA_SERVERTOCLIENT) {
					return false;
				}
			}

			if(bAcknowledgement) {
				if(pMappedData[1] != DATA_ACKNOWLEDGEMENT) {
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Write the contents of the buffer into the file.  We automatically
		/// write a reliability flag.
		/// </summary>
		/// <returns>True for success</returns>
		protected unsafe bool WriteData(byte[] aData, byte iReliability)
		{
			if(!IsOpen) {
				return false;
			}
			
			if(m_pMappedData == IntPtr.Zero) {
				return false;
			}

			// This keeps the payload inside the mapped area. A null aData throws here.
			if(aData.Length > m_uiMaxSize) {
				return false;
			}

			byte* pMappedData = (byte*)m_pMappedData.ToPointer();
			// Writing is refused only while the slot holds a message addressed to this side. An
			// EMPTY slot or this side's own earlier message is overwritten.
			if(pMappedData[0] != EMPTY)
			{
				if(m_bFileCreated) {
					if(pMappedData[0] == DATA_CLIENTTOSERVER) {
						return false;
					}
				}
				else {
					if(pMappedData[0] == DATA_SERVERTOCLIENT) {
						return false;
					}
				}
			}
			
			// copy the size of the data to be read after
			uint uiSize = (uint)aData.Length;
			memcpy(&pMappedData[2], &uiSize, sizeof(uint));

			// copy the data to be read
			fixed(byte* pData = aData) {
				memcpy(&pMappedData[m_uiHeaderSize], pData, uiSize);
			}

			// mark the file as reliable or unreliable
			pMappedData[1] = iReliability;

			// done.  flags must come last, so the other program knows all the preceding data is valid
			pMappedData[0] = m_bFileCreated ? DATA_SERVERTOCLIENT : DATA_CLIENTTOSERVER;

			return true;
		}

		public bool WriteData(byte[] aData)
		{
			return WriteData(aData, DATA_UNRELIABLE);
		}


		/// <summary>
		/// Write the contents of the buffer into the file.  This version blocks
		/// (uses Thread.Sleep) until the message is acknowledged or we time out.
		/// </summary>
		/// <returns>True for success</returns>
		public bool WriteDataReliable(byte[] aData, uint uiTimeout)
		{
			// A zero timeout sends without asking for an acknowledgement and returns at once.
			if(uiTimeout == 0)
			{
				return WriteData(aData);
			}
				
			if(!WriteData(aData, DATA_RELIABLE))
			{
				return false;
			}
			
			bool bAcknowledged = false;

			uint uiSlept = 0;
			// The loop polls at least once, in 10 ms steps. A timeout of 25 polls at 0, 10 and 20
			// ms and stops once 30 ms have been slept.
			do 
			{
				if(Poll(true))
				{
					bAcknowledged = true;
					break;
				}
				
				Thread.Sleep(10);
				uiSlept += 10;
			}
			while (uiSlept < uiTimeout);

			// tidy up
			Flush();

			// The slot was emptied above whether or not the acknowledgement came, so a message not
			// read in time is withdrawn.
			return bAcknowledged;
		}

		/// <summary>
		/// Read the data in the file out into a buffer (no fixed length).
		/// </summary>
		public unsafe byte[] ReadData()
		{
			if(!Poll(false))
			{
				return null;
			}

			byte* pMappedData = (byte*)m_pMappedData.ToPointer();
			
			uint size = 0;
			memcpy(&size, &pMappedData[2], sizeof(uint));

			// The length comes from the other process, so it is checked before allocating or
			// copying.
			if(size > m_uiMaxSize)
			{
				// the message doesn't fit in the mapped area, discard it
				pMappedData[0] = EMPTY;
				return null;
			}

			byte[] aData = new byte[size];
			fixed(byte* pData = aData) {
				memcpy(pData, &pMappedData[m_uiHeaderSize], size);
			}

			if(pMappedData[1] == DATA_RELIABLE) 
			{
				// acknowledge the message
				pMappedData[1] = DATA_ACKNOWLEDGEMENT;
				// The acknowledgement reuses the slot as a message addressed back to the writer,
				// with byte 1 set to DATA_ACKNOWLEDGEMENT, which the writer's Poll(true) waits
				// for.
				pMappedData[0] = m_bFileCreated ? DATA_SERVERTOCLIENT : DATA_CLIENTTOSERVER;
			}
			else 
			{
				// otherwise mark as read
				pMappedData[0] = EMPTY;
			}			

			return aData;
		}

		/// <summary>
		/// Gets the name of the memory mapped file
		/// </summary>
		public string Name
		{
			get
			{
				return m_strFileName;
			}
		}

		/// <summary>
		/// Gets the maximum size of the memory mapped file
		/// </summary>
		public uint Size
		{
			get
			{
				return m_uiMaxSize;
			}
		}

		/// <summary>
		/// Returns true when the memory map is valid
		/// </summary>
		public bool IsOpen
		{
			get
			{
				return m_hFileMap != NULL_HANDLE;
			}
		}
	}
}
