/*
 * Finds the global, local and upvalue variables in a set of Lua project files by driving a native
 * parser loaded from a DLL. The constructor does all the work: it creates one native instance,
 * parses each file through it, and copies each reported variable into one of three managed lists,
 * tagged with that file's path. The instance methods only forward to the static imports with the
 * stored handle, so they are only usable after the handle is created and before Dispose resets it.
 * Each run is bracketed by SledLuaVariableParserState Start and Stop calls.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Pridaren.Utilities;

namespace Pridaren.Sled.Plugin.Lua
{
	class SledLuaVariableParser : IDisposable
	{
		/// <summary>
		/// The create entry point uses StdCall because it needs no object, while every other import
		/// uses ThisCall, which passes the first argument, the stored handle, as the native object
		/// pointer.
		/// </summary>
		[DllImport(kSledVariableParserDllPath, CallingConvention = CallingConvention.StdCall, EntryPoint = "CreateSledVariableParserInstance")]
		public static extern System.IntPtr CreateSledVariableParserInstance();
		[DllImport(kSledVariableParserDllPath, CallingConvention = CallingConvention.ThisCall, EntryPoint = "Parse")]
		public static extern bool Parse(System.IntPtr _this, [MarshalAs(UnmanagedType.LPStr)] string file);

		[DllImport(kSledVariableParserDllPath, CallingConvention = CallingConvention.ThisCall, EntryPoint = "GetGlobalCount")]
		public static extern int GetGlobalCount(System.IntPtr _this);
		[DllImport(kSledVariableParserDllPath, CallingConvention = CallingConvention.ThisCall, EntryPoint = "GetGlobalName")]
		public static extern string GetGlobalName(System.IntPtr _this, int index);
		[DllImport(kSledVariableParserDllPath, CallingConvention = CallingConvention.ThisCall, EntryPoint = "GetGlobalLine")]
		public static extern int GetGlobalLine(System.IntPtr _this, int index);
		[DllImport(kSledVariableParserDllPath, CallingConvention = CallingConvention.ThisCall, EntryPoint = "GetGlobalOccurence")]
		public static extern int GetGlobalOccurence(System.IntPtr _this, int index);

		[DllImport(kSledVariableParserDllPath, CallingConvention = CallingConvention.ThisCall, EntryPoint = "GetLocalCount")]
		public static extern int GetLocalCount(System.IntPtr _this);
		[DllImport(kSledVariableParserDllPath, CallingConvention = CallingConvention.ThisCall, EntryPoint = "GetLocalName")]
		public static extern string GetLocalName(System.IntPtr _this, int index);
		[DllImport(kSledVariableParserDllPath, CallingConvention = CallingConvention.ThisCall, EntryPoint = "GetLocalLine")]
		public static extern int GetLocalLine(System.IntPtr _this, int index);
		[DllImport(kSledVariableParserDllPath, CallingConvention = CallingConvention.ThisCall, EntryPoint = "GetLocalOccurence")]
		public static extern int GetLocalOccurence(System.IntPtr _this, int index);

		[DllImport(kSledVariableParserDllPath, CallingConvention = CallingConvention.ThisCall, EntryPoint = "GetUpvalueCount")]
		public static extern int GetUpvalueCount(System.IntPtr _this);
		[DllImport(kSledVariableParserDllPath, CallingConvention = CallingConvention.ThisCall, EntryPoint = "GetUpvalueName")]
		public static extern string GetUpvalueName(System.IntPtr _this, int index);
		[DllImport(kSledVariableParserDllPath, CallingConvention = CallingConvention.ThisCall, EntryPoint = "GetUpvalueLine")]
		public static extern int GetUpvalueLine(System.IntPtr _this, int index);
		[DllImport(kSledVariableParserDllPath, CallingConvention = CallingConvention.ThisCall, EntryPoint = "GetUpvalueOccurence")]
		public static extern int GetUpvalueOccurence(System.IntPtr _this, int index);

		private const string kSledVariableParserDllPath = "Sled-LuaVariableParser.dll";

		/// <summary>
		/// Native instance handle; it is Zero until the constructor creates the instance and is set
		/// back to Zero by Dispose.
		/// </summary>
		public System.IntPtr _this = System.IntPtr.Zero;
		public IList<SledLuaGlobalVariableParserEntry> Globals
		{
			get
			{
				return m_globals;
			}
		}

		public IList<SledLuaLocalVariableParserEntry> Locals
		{
			get
			{
				return m_locals;
			}
		}

		public IList<SledLuaUpvalueVariableParserEntry> Upvalues
		{
			get
			{
				return m_upvalues;
			}
		}

		/// <summary>
		/// These lists grow across all files of one run, so entries from different files sit
		/// together and are told apart only by the path each entry carries.
		/// </summary>
		private IList<SledLuaGlobalVariableParserEntry> m_globals = new List<SledLuaGlobalVariableParserEntry>();
		private IList<SledLuaLocalVariableParserEntry> m_locals = new List<SledLuaLocalVariableParserEntry>();
		private IList<SledLuaUpvalueVariableParserEntry> m_upvalues = new List<SledLuaUpvalueVariableParserEntry>();

		public SledLuaVariableParser(SledLuaVersion luaVersion, IList<Shared.ISledProjectFilesFileType> files, bool bVerbose)
		{
			// Stop(true) is reached only if every file was handled without an exception; otherwise
			// the catch calls Stop(false).
			SledLuaVariableParserState.Start();

			try
			{
				if(bVerbose) { OutDevice.OutLine(MessageType.Diagnostic, "Variable Parser: Starting..."); }
				_this = CreateSledVariableParserInstance();
				foreach(Shared.ISledProjectFilesFileType file in files)
				{
					// The resolved path is both what the native parser reads and what each entry
					// stores as its file.
					string relativePath = Sled.Util.SledUtil.GetAbsolutePath(file.Path, Shared.SledShared.AssetDirectory);
					// On a false result no counts are read for this file, and the failure shows
					// only as a warning in verbose mode.
					if(Parse(relativePath))
					{
						// The count is read once into j, right after this file's Parse, and
						// indexes run from 0 to count minus 1; a count of 3 reads indexes 0, 1 and
						// 2, and a count of 0 skips the loop.
						for(int i = 0, j = GetGlobalCount(); i < j; ++i)
						{
							string n = GetGlobalName(i);
							string f = relativePath;
							int l = GetGlobalLine(i);
							int c = GetGlobalOccurence(i);
							SledLuaGlobalVariableParserEntry p = new SledLuaGlobalVariableParserEntry(n, f, l, c);
							m_globals.Add(p);
							if(bVerbose) { OutDevice.OutLine(MessageType.Diagnostic, "Variable Parser: " + file.Name + ": found " + p.Name + " on line " + p.Line + "!"); }
						}
						// Locals are read the same way as globals, from the same parse of this
						// file.
						for(int i = 0, j = GetLocalCount(); i < j; ++i)
						{
							string n = GetLocalName(i);
							string f = relativePath;
							int l = GetLocalLine(i);
							int c = GetLocalOccurence(i);
							SledLuaLocalVariableParserEntry p = new SledLuaLocalVariableParserEntry(n, f, l, c);
							m_locals.Add(p);
							if(bVerbose) { OutDevice.OutLine(MessageType.Diagnostic, "Variable Parser: " + file.Name + ": found " + p.Name + " on line " + p.Line + "!"); }
						}
						// Upvalues follow the same pattern and go into their own list.
						for(int i = 0, j = GetUpvalueCount(); i < j; ++i)
						{
							string n = GetUpvalueName(i);
							string f = relativePath;
							int l = GetUpvalueLine(i);
							int c = GetUpvalueOccurence(i);
							SledLuaUpvalueVariableParserEntry p = new SledLuaUpvalueVariableParserEntry(n, f, l, c);
							m_upvalues.Add(p);
							if(bVerbose) { OutDevice.OutLine(MessageType.Diagnostic, "Variable Parser: " + file.Name + ": found " + p.Name + " on line " + p.Line + "!"); }
						}
					}
					else
						if(bVerbose) { OutDevice.OutLine(MessageType.Warning, "Variable Parser: Failed parsing " + file.Name + "!"); }
				}
				if(bVerbose) { OutDevice.OutLine(MessageType.Diagnostic, "Variable Parser: Complete!"); }

				SledLuaVariableParserState.Stop(true);
			}
			catch(Exception e)
			{
				// The exception is not rethrown, so the constructor still returns, and the lists
				// keep whatever entries were added for files before the failing one.
				if(bVerbose) { OutDevice.OutLine(MessageType.Warning, "Variable Parser: " + e.Message); }

				SledLuaVariableParserState.Stop(false);
			}
		}

		/// <summary>
		/// Each wrapper passes the stored handle to the matching static import, so it must be
		/// called between construction and Dispose.
		/// </summary>
		public bool Parse(string file)
		{
			return SledLuaVariableParser.Parse(_this, file);
		}

		public int GetGlobalCount()
		{
			return SledLuaVariableParser.GetGlobalCount(_this);
		}
		public string GetGlobalName(int index)
		{
			return SledLuaVariableParser.GetGlobalName(_this, index);
		}
		public int GetGlobalLine(int index)
		{
			return SledLuaVariableParser.GetGlobalLine(_this, index);
		}
		public int GetGlobalOccurence(int index)
		{
			return SledLuaVariableParser.GetGlobalOccurence(_this, index);
		}

		public int GetLocalCount()
		{
			return SledLuaVariableParser.GetLocalCount(_this);
		}
		public string GetLocalName(int index)
		{
			return SledLuaVariableParser.GetLocalName(_this, index);
		}
		public int GetLocalLine(int index)
		{
			return SledLuaVariableParser.GetLocalLine(_this, index);
		}
		public int GetLocalOccurence(int index)
		{
			return SledLuaVariableParser.GetLocalOccurence(_this, index);
		}

		public int GetUpvalueCount()
		{
			return SledLuaVariableParser.GetUpvalueCount(_this);
		}
		public string GetUpvalueName(int index)
		{
			return SledLuaVariableParser.GetUpvalueName(_this, index);
		}
		public int GetUpvalueLine(int index)
		{
			return SledLuaVariableParser.GetUpvalueLine(_this, index);
		}
		public int GetUpvalueOccurence(int index)
		{
			return SledLuaVariableParser.GetUpvalueOccurence(_this, index);
		}

		#region IDisposable Members

		/// <summary>
		/// Makes disposal run once: a second Dispose, or the finalizer after an explicit Dispose,
		/// finds the flag set and does nothing.
		/// </summary>
		private bool m_bDisposed = false;

		[DllImport("Kernel32")]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern Boolean CloseHandle([In] IntPtr handle);

		public void Dispose()
		{
			Dispose(true);
			// Dispose(true) has already released the handle, so the finalizer is suppressed to
			// avoid running Dispose again.
			GC.SuppressFinalize(this);
		}
		public void Dispose(bool bDisposing)
		{
			if(!m_bDisposed)
			{
				// The handle is reset to Zero straight after being passed to CloseHandle, so later
				// wrapper calls pass Zero rather than the old value.
				CloseHandle(_this);
				_this = System.IntPtr.Zero;

				m_bDisposed = true;
			}
		}
		/// <summary>
		/// Runs only if Dispose was never called, and releases the handle through the same path
		/// with bDisposing false.
		/// </summary>
		~SledLuaVariableParser()
		{
			Dispose(false);
		}
		#endregion
	}
}
