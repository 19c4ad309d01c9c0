/*
 * Implements the Lua language plugin for the IDE. It builds the Lua globals, locals, upvalues,
 * call stack, profiler, memory trace and watch panes, fills them from messages sent by a connected
 * target, and sends variable edits and filter settings back as brace-delimited command strings.
 * Each new or opened project gets DOM collections for these panes, which are bound to the editors
 * and registered in the project repository; closing the project destroys them. Target messages are
 * token arrays whose first two tokens pick a handler, and a call stack frame must arrive before
 * its locals and upvalues. A watch refresh is bracketed by begin and end messages that carry
 * watched names across the rebuild, while static filter state hides variables locally and is
 * mirrored to the target.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors;
using Pridaren.Editors.Models;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Sled.Controls;
using Pridaren.Sled.Models;
using Pridaren.Sled.Plugin.Lua;
using Pridaren.Sled.Services;
using Pridaren.Sled.Shared;
using Pridaren.Sled.Util;
using Pridaren.Utilities;
using Pridaren.Collections;
using Pridaren.Sled.Collection;

namespace Pridaren.Sled.Plugin.Lua
{
	/// <summary>
	/// Acts as the language plugin and also as all three watch callback interfaces, so the variable
	/// list command plugin created in Init is handed this one object for globals, locals and
	/// upvalues.
	/// </summary>
	public class SledLuaLanguagePlugin : SledLanguagePlugin, ISledLuaWatchGlobal, ISledLuaWatchLocal, ISledLuaWatchUpvalue
	{
		// state
		ISledIDE							m_mainApp = null;
		/// <summary>
		/// Project currently open; it is null between OnProjectClose and the next open or new, and
		/// then the project watch helpers do nothing.
		/// </summary>
		ISledProjectFilesType				m_project = null;
		SledCollection						m_projectCallStackCollection = null;
		/// <summary>
		/// Globals pane context, created per project by CreateGlobalsCollection; the hover tooltip
		/// and variable edits search it by name.
		/// </summary>
		SledDomLuaVarContext				m_projectGlobalsCollection = null;
		/// <summary>
		/// One context per call stack frame, indexed by frame level, so entry n holds the locals of
		/// the frame whose Level is n. RemoteTargetCallStackNew fills it and
		/// RemoteTargetCallStackClear empties it.
		/// </summary>
		List<SledDomLightLuaVarContext>		m_projectLocalsCollection = new List<SledDomLightLuaVarContext>();
		/// <summary>
		/// Upvalue contexts, indexed by frame level in the same way as the locals list.
		/// </summary>
		List<SledDomLightLuaVarContext>		m_projectUpvalsCollection = new List<SledDomLightLuaVarContext>();
		SledCollection						m_projectProfileInfoCollection = null;
		SledCollection						m_projectMemoryTraceCollection = null;
		SledCollection						m_projectWatchCollection = null;
		SledCollection						m_projectProfileFuncCallsCollection = null;

		/// <summary>
		/// Pane editors are created once in Init and live for the whole plugin; only the
		/// collections bound to them change from project to project.
		/// </summary>
		SledDomListTreeEditor				m_projectCallStack = null;
		SledDomListTreeEditor				m_projectProfileInfo = null;
		SledDomListTreeEditor				m_projectMemoryTrace = null;
		SledDomLuaVarEditor					m_projectLocals = null;
		SledDomLuaVarEditor					m_projectUpvals = null;

		SledDomLuaVarEditor					m_projectGlobals = null;
		SledDomLuaVarEditor					m_projectWatches = null;
		SledDomProfileFunctionCallEditor	m_projectProfileFuncCalls = null;

		/// <summary>
		/// Set while UndoAttributeChange writes an old value back, so the AttributeChanged handler
		/// ignores that write.
		/// </summary>
		bool								m_bUndoingAttribute = false;
		/// <summary>
		/// Local record of whether the profiler and memory tracer are on; each toggle command flips
		/// it and disconnect resets it, and no reply from the target confirms it.
		/// </summary>
		bool								m_bProfilerRunning = false;
		bool								m_bMemoryTracerRunning = false;
		/// <summary>
		/// True only while LoadSavedWatches runs. It stops AddWatchToProject and
		/// RemoveWatchFromProject from touching the project watch list that the loop is iterating.
		/// </summary>
		bool								m_bLoadingWatches = false;

		IStatusText							m_profileInfoStatus = null;
		IStatusText							m_memoryTraceStatus = null;

		IStatusService						m_statusService = null;
		ICommandService						m_commandService = null;
		IImageService						m_imageService = null;
		/// <summary>
		/// Results of the last successful source parse, keyed by variable name; a Multimap keeps
		/// every occurrence of a name, and each global entry becomes one location record on the
		/// matching global.
		/// </summary>
		Multimap<string, SledLuaGlobalVariableParserEntry> m_parsedGlobals = new Multimap<string,SledLuaGlobalVariableParserEntry>();
		Multimap<string, SledLuaLocalVariableParserEntry> m_parsedLocals = new Multimap<string, SledLuaLocalVariableParserEntry>();
		Multimap<string, SledLuaUpvalueVariableParserEntry> m_parsedUpvals = new Multimap<string, SledLuaUpvalueVariableParserEntry>();

		/// <summary>
		/// Each watch kind has a live dictionary and a temp dictionary, both keyed by unique name.
		/// During a target update, begin moves the names into temp with null values, the add
		/// handlers fill in fresh objects for names that reappear, and end rebuilds the watches
		/// from temp.
		/// </summary>
		Dictionary<string, ISledLuaVarGlobalType> m_watchedGlobalsTempList = new Dictionary<string, ISledLuaVarGlobalType>();
		Dictionary<string, ISledLuaVarGlobalType> m_watchedGlobals = new Dictionary<string, ISledLuaVarGlobalType>();
		Dictionary<string, ISledLuaVarLocalType> m_watchedLocalsTempList = new Dictionary<string, ISledLuaVarLocalType>();
		Dictionary<string, ISledLuaVarLocalType> m_watchedLocals = new Dictionary<string, ISledLuaVarLocalType>();
		Dictionary<string, ISledLuaVarUpvalueType> m_watchedUpvaluesTempList = new Dictionary<string, ISledLuaVarUpvalueType>();
		Dictionary<string, ISledLuaVarUpvalueType> m_watchedUpvalues = new Dictionary<string, ISledLuaVarUpvalueType>();

		/// <summary>
		/// m_globalLock guards the globals handlers, and m_callStackLock guards the frame, locals
		/// and upvalue handlers.
		/// </summary>
		object m_globalLock = new object();
		object m_callStackLock = new object();
		/// <summary>
		/// Function of the most recent call stack frame message. Locals and upvalue messages copy
		/// its name and line, so they rely on a frame message having come first.
		/// </summary>
		SledFunction m_currentFunction = null;

		// filters
		private static class SledLuaGlobalVariableFilterState
		{
			/// <summary>
			/// Flags indexed by the integer that SledLuaUtil.LuaTypeStringToInt returns. A true
			/// LocalFilterTypes entry hides that type in the panes, while NetFilterTypes entries
			/// are sent to the target. These classes are static, so filter choices outlive any one
			/// project.
			/// </summary>
			public static bool[] LocalFilterTypes = new bool[9];
			public static bool[] NetFilterTypes = new bool[9];
			/// <summary>
			/// Name patterns in which each '*' matches any run of characters; VarNameFiltered tests
			/// the local ones and SendNetVarFilterNamesInternal sends the net ones.
			/// </summary>
			public static List<string> LocalFilterNames = new List<string>();
			public static List<string> NetFilterNames = new List<string>();
		}
		/// <summary>
		/// Same layout as the globals filter state, used for locals.
		/// </summary>
		private static class SledLuaLocalVariableFilterState
		{
			public static bool[] LocalFilterTypes = new bool[9];
			public static bool[] NetFilterTypes = new bool[9];
			public static List<string> LocalFilterNames = new List<string>();
			public static List<string> NetFilterNames = new List<string>();
		}
		/// <summary>
		/// Same layout as the globals filter state, used for upvalues.
		/// </summary>
		private static class SledLuaUpvalueVariableFilterState
		{
			public static bool[] LocalFilterTypes = new bool[9];
			public static bool[] NetFilterTypes = new bool[9];
			public static List<string> LocalFilterNames = new List<string>();
			public static List<string> NetFilterNames = new List<string>();
		}

		/// <summary>
		/// Separator used to split a filter pattern into the literal pieces between its '*'
		/// wildcards.
		/// </summary>
		char[] m_chPatternSep = new char[] { '*' };

		/// <summary>
		/// Keeps the IDE reference; the collection fields stay null or empty until a project is
		/// opened or created.
		/// </summary>
		public SledLuaLanguagePlugin(ISledIDE mainApp)
		{
			m_mainApp = mainApp;
			m_projectGlobalsCollection = null;
			m_projectCallStackCollection = null;
			m_projectLocalsCollection = new List<SledDomLightLuaVarContext>();
			m_projectUpvalsCollection = new List<SledDomLightLuaVarContext>();
			m_projectProfileInfoCollection = null;
			m_projectMemoryTraceCollection = null;
			m_projectWatchCollection = null;
			m_projectProfileFuncCallsCollection = null;
		}

		/// <summary>
		/// Registers the Lua DOM interfaces first, then gets the command, status and image
		/// services. It then builds every pane editor, registers commands and images, and adds two
		/// status texts that start as OFF.
		/// </summary>
		protected override bool Init(PluginDictionary plugins)
		{
			DomInterfaceRegistry.RegisterInterface<SledLuaVarBaseType>();
			DomInterfaceRegistry.RegisterInterface<SledLuaVarLocalUpvalueBaseType>();
			DomInterfaceRegistry.RegisterInterface<SledLuaVarGlobalType>();
			DomInterfaceRegistry.RegisterInterface<SledLuaVarLocalType>();
			DomInterfaceRegistry.RegisterInterface<SledLuaVarUpvalueType>();
			DomInterfaceRegistry.RegisterInterface<SledLuaVarBaseListType>();
			DomInterfaceRegistry.RegisterInterface<SledLuaVarGlobalListType>();
			DomInterfaceRegistry.RegisterInterface<SledLuaVarLocalListType>();
			DomInterfaceRegistry.RegisterInterface<SledLuaVarUpvalueListType>();
			DomInterfaceRegistry.RegisterInterface<SledLuaVarWatchListType>();

			m_commandService = plugins.GetPlugin<ICommandService>();
			m_statusService = plugins.GetPlugin<IStatusService>();
			m_imageService = plugins.GetPlugin<IImageService>();

			m_projectGlobals = new SledDomLuaVarEditor(Localization.SledLuaGlobalsTitle,
													   SledLuaVarBaseType.ColumnNames,
													   StandardControlGroup.Left);
			m_projectGlobals.Initialize(plugins);
			m_projectGlobals.AllowSorting = true;
			// Double-clicking a global asks the IDE to go to that variable in the source.
			m_projectGlobals.ListTreeView.Control.MouseDoubleClick += new MouseEventHandler(m_projectGlobals_MouseDoubleClick);

			m_projectLocals = new SledDomLuaVarEditor(Localization.SledLuaLocalsTitle,
													  SledLuaVarBaseType.ColumnNames,
													  StandardControlGroup.Bottom);
			m_projectLocals.Initialize(plugins);

			m_projectUpvals = new SledDomLuaVarEditor(Localization.SledLuaUpvaluesTitle,
													  SledLuaVarBaseType.ColumnNames,
													  StandardControlGroup.Bottom);
			m_projectUpvals.Initialize(plugins);
			// The variable list command plugin is given this object once per watch interface, so
			// watch requests from any list come back to the LuaWatch methods below.
			plugins.Add(new SledCommandPlugin_VariableLists(m_mainApp, this, this, this));

			m_projectCallStack = new SledDomListTreeEditor(Localization.SledLuaCallStackTitle,
														   SledCallStackType.ColumnNames,
														   StandardControlGroup.Left);
			m_projectCallStack.Initialize(plugins);
			// A single click on a frame switches the locals and upvalue panes to that frame; a
			// double click opens its file.
			m_projectCallStack.ListTreeView.Control.MouseClick += new MouseEventHandler(m_projectCallStack_MouseClick);
			m_projectCallStack.ListTreeView.Control.MouseDoubleClick += new MouseEventHandler(m_projectCallStack_MouseDoubleClick);

			m_projectProfileInfo = new SledDomListTreeEditor(Localization.SledLuaProfileInfoTitle,
															 SledProfileInfoType.ColumnNames,
															 StandardControlGroup.Left);
			m_projectProfileInfo.Initialize(plugins);
			m_projectProfileInfo.ListTreeView.Control.MouseDoubleClick += new MouseEventHandler(m_projectProfileInfo_Control_MouseDoubleClick);

			m_projectMemoryTrace = new SledDomListTreeEditor(Localization.SledLuaMemoryTraceTitle,
															 SledMemoryTraceType.ColumnNames,
															 StandardControlGroup.Left);
			m_projectMemoryTrace.Initialize(plugins);

			m_projectWatches = new SledDomLuaVarEditor(Localization.SledLuaWatchListTitle,
													   SledLuaVarBaseType.ColumnNames,
													   StandardControlGroup.Bottom);
			m_projectWatches.Initialize(plugins);
			m_projectWatches.AllowSorting = true;

			m_projectProfileFuncCalls = new SledDomProfileFunctionCallEditor(Localization.SledLuaProfileFuncCallsTitle,
																			 new string[] { "Function" },
																			 StandardControlGroup.Left);
			m_projectProfileFuncCalls.Initialize(plugins);
			m_projectProfileFuncCalls.AllowSorting = true;

			m_imageService.GetImageList16();

			RegisterCommands();
			RegisterImages();

			m_imageService.GetImageList16();

			// These status texts track m_bProfilerRunning and m_bMemoryTracerRunning; only the
			// toggle commands and disconnect change them.
			m_profileInfoStatus = m_statusService.AddText(0);
			m_profileInfoStatus.Text = "Profiler: OFF";
			m_memoryTraceStatus = m_statusService.AddText(115);
			m_memoryTraceStatus.Text = "Memory Tracer: OFF";

			return base.Init(plugins);
		}

		/// <summary>
		/// Creates fresh, empty collections for every pane; passing true skips any file already in
		/// the project directory.
		/// </summary>
		public override void OnProjectNew(ISledProjectFilesType project)
		{
			m_project = project;

			CreateGlobalsCollection(true);
			CreateCallStackCollection(true);
			CreateProfileInfoCollection(true);
			CreateProfileFuncCallCollection(true);
			CreateMemoryTraceCollection(true);
			CreateWatchCollection(true);
		}

		/// <summary>
		/// Same as OnProjectNew, then restores the watches named in the project. LoadSavedWatches
		/// must run after CreateWatchCollection, because adding a watch inserts into the watch
		/// editor bound there.
		/// </summary>
		public override void OnProjectOpen(ISledProjectFilesType project)
		{
			m_project = project;

			CreateGlobalsCollection(true);
			CreateCallStackCollection(true);
			CreateProfileInfoCollection(true);
			CreateProfileFuncCallCollection(true);
			CreateMemoryTraceCollection(true);
			CreateWatchCollection(true);

			LoadSavedWatches();
		}

		/// <summary>
		/// Only the memory trace, profile info and profile function call collections can mark the
		/// project dirty; the variable, call stack and watch collections are not checked.
		/// </summary>
		public override bool OnDoesProjectNeedSaving(ISledProjectFilesType project)
		{
			bool bDirty = false;

			if (m_projectMemoryTraceCollection != null)
				if ((bool)m_projectMemoryTraceCollection.Dirty)
					bDirty = true;
			if (m_projectProfileInfoCollection != null)
				if ((bool)m_projectProfileInfoCollection.Dirty)
					bDirty = true;
			if (m_projectProfileFuncCallsCollection != null)
				if ((bool)m_projectProfileFuncCallsCollection.Dirty)
					bDirty = true;

			return bDirty;
		}
		
		/// <summary>
		/// Writes the same three collections that OnDoesProjectNeedSaving checks, skipping any that
		/// is null.
		/// </summary>
		public override void OnProjectSave(ISledProjectFilesType project)
		{
			if (m_projectProfileInfoCollection != null)
				m_projectProfileInfoCollection.Write();
			if (m_projectMemoryTraceCollection != null)
				m_projectMemoryTraceCollection.Write();
			if (m_projectProfileFuncCallsCollection != null)
				m_projectProfileFuncCallsCollection.Write();
		}

		/// <summary>
		/// Tears down every collection and its editor binding, then forgets all watched names.
		/// Afterwards m_project is null, so the project watch helpers do nothing.
		/// </summary>
		public override void OnProjectClose(ISledProjectFilesType project)
		{
			DestroyGlobalsCollection();
			DestroyLocalsCollection();
			DestroyUpvalsCollection();
			DestroyCallStackCollection();
			DestroyProfileInfoCollection();
			DestroyProfileFuncCallsCollection();
			DestroyMemoryTraceCollection();
			DestroyWatchCollection();

			m_watchedGlobals.Clear();
			m_watchedLocals.Clear();
			m_watchedUpvalues.Clear();
			m_project = null;
		}

		/// <summary>
		/// Parses each project file with a .lua extension, compared case-insensitively, into its
		/// list of functions, keyed by the project-relative path. A file that fails to open or read
		/// is left out, and its document editor is disposed whether or not the read worked.
		/// </summary>
		public override IDictionary<string, IList<ISledFunction>> OnProjectGetFunctions(ISledProjectFilesFileType[] files)
		{
			IDictionary<string, IList<ISledFunction>> dicFiles = new Dictionary<string, IList<ISledFunction>>();
			foreach (ISledProjectFilesFileType fileType in files)
			{
				string szAbsolutePath = SledUtil.GetAbsolutePath(fileType.Path, SledShared.AssetDirectory);
				string szExt = Path.GetExtension(szAbsolutePath).ToLower();
				if (szExt == ".lua")
				{
					bool bReadSuccess = false;
					FileStream fs = null;
					SledDocument sledDocument = new SledDocument(Languages.Lua);
					sledDocument.PathName = szAbsolutePath;
					sledDocument.IsNew = false;
					sledDocument.Dirty = false;
					try
					{
						fs = File.OpenRead(szAbsolutePath);
						bReadSuccess = sledDocument.Read(fs);
					}
					catch { }
					finally
					{
						if (fs != null)
							fs.Close();
					}

					// Only files that were read get an entry, so a missing key means either a
					// failed read or a file that is not Lua.
					if (bReadSuccess)
						dicFiles[fileType.Path] = SledLuaDocument.ParseFunctions(sledDocument);
					sledDocument.Editor.Dispose();
				}
			}
			return dicFiles;
		}

		/// <summary>
		/// On connect, it refreshes the parsed variable locations used to annotate globals, then
		/// sends the net filter state so the target starts with the current filters.
		/// </summary>
		public override void OnRemoteTargetConnected(object sender, SledTargetConnectionEventArgs e)
		{
			ParseVariables(false);
			SendNetVarFilterState();
		}

		/// <summary>
		/// The target does not report profiler or tracer state, so both are assumed off once it is
		/// gone.
		/// </summary>
		public override void OnRemoteTargetDisconnected(object sender, SledTargetConnectionEventArgs e)
		{
			m_profileInfoStatus.Text = "Profiler: OFF";
			m_bProfilerRunning = false;

			m_memoryTraceStatus.Text = "Memory Tracer: OFF";
			m_bMemoryTracerRunning = false;
		}

		/// <summary>
		/// Dispatches one target message by its first token (category) and second token (action);
		/// the remaining tokens are fields in fixed positions. Any parse or index error, such as a
		/// missing token or a non-numeric field, is caught below and the whole message is echoed to
		/// the output.
		/// </summary>
		public override void OnRemoteTargetMessage(object sender, SledTargetConnectionEventArgs e)
		{
			try
			{
				switch (e.Message[0])
				{
					// global
					case "up":
						// Watch refresh bracket: begin stashes the watched names and end rebuilds
						// the watch list from them.
						switch (e.Message[1])
						{
							case "b":
								RemoteTargetUpdateBegin();
								break;

							case "e":
								RemoteTargetUpdateEnd();
								break;
						}
						break;

					case "gl":
						switch (e.Message[1])
						{
							case "n":
								RemoteTargetGlobalNew();
								break;
							// Builds a global from tokens 2 to 5 (name, type text, value, key
							// type) and computes its unique name before adding it, because watch
							// matching uses the unique name.
							case "a":
								{
									SledLuaVarGlobalType sledVarGlobal = new DomObject(SledLuaVarGlobalType.Type).CreateInterface<SledLuaVarGlobalType>();
									sledVarGlobal.Name = e.Message[2];
									sledVarGlobal.What = e.Message[3];
									sledVarGlobal.Value = e.Message[4];
									sledVarGlobal.KeyType = int.Parse(e.Message[5]);
									sledVarGlobal.GenerateUniqueName();

									RemoteTargetGlobalAdd(sledVarGlobal);
								}
								break;
							case "f":
								RemoteTargetGlobalFinished();
								break;
						}
						break;

					case "cs":
						switch (e.Message[1])
						{
							case "c":
								RemoteTargetCallStackClear();
								break;
							// Appends a frame and records its function, so the locals and upvalue
							// messages that follow can be tagged with it.
							case "n":
								{
									SledCallStackType sledCallStack = new DomObject(SledCallStackType.Type).CreateInterface<SledCallStackType>();
									sledCallStack.File = e.Message[2];
									sledCallStack.LineDefined = int.Parse(e.Message[3]);
									sledCallStack.LineEnd = int.Parse(e.Message[4]);
									sledCallStack.Function = e.Message[5];
									sledCallStack.Level = int.Parse(e.Message[6]);

									m_currentFunction = new SledFunction(sledCallStack.Function, sledCallStack.LineDefined);

									RemoteTargetCallStackNew(sledCallStack);
								}
								break;
							case "l":
								{
									SledLuaVarLocalType local = new DomObject(SledLuaVarLocalType.Type).CreateInterface<SledLuaVarLocalType>();
									local.Name = e.Message[2];
									// Names starting with '(' are dropped: the break leaves the
									// case without adding the local. An empty name throws and is
									// reported by the catch.
									if (local.Name[0] == '(')
										break;
									local.What = e.Message[3];
									local.Value = e.Message[4];
									local.Level = int.Parse(e.Message[5]);
									local.Index = int.Parse(e.Message[6]);
									local.KeyType = int.Parse(e.Message[7]);

									// Needs an earlier frame message; with no frame yet,
									// m_currentFunction is null and the exception handler reports
									// the message.
									local.FunctionName = m_currentFunction.Name;
									local.FunctionLineDefined = m_currentFunction.LineDefined;

									local.GenerateUniqueName();

									RemoteTargetCallStackLocal(local);
								}
								break;
							case "u":
								{
									SledLuaVarUpvalueType upvalue = new DomObject(SledLuaVarUpvalueType.Type).CreateInterface<SledLuaVarUpvalueType>();
									upvalue.Name = e.Message[2];
									// Same '(' rule as for locals; an empty name also ends in the
									// catch.
									if (upvalue.Name[0] == '(')
										break;
									upvalue.What = e.Message[3];
									upvalue.Value = e.Message[4];
									upvalue.Level = int.Parse(e.Message[5]);
									upvalue.Index = int.Parse(e.Message[6]);
									upvalue.KeyType = int.Parse(e.Message[7]);

									upvalue.FunctionName = m_currentFunction.Name;
									upvalue.FunctionLineDefined = m_currentFunction.LineDefined;

									upvalue.GenerateUniqueName();

									RemoteTargetCallStackUpvalue(upvalue);
								}
								break;
						}
						break;

					case "pi":
						switch (e.Message[1])
						{
							case "n":
								RemoteTargetProfileInfoNew();
								break;

							// Profile record with eight timing fields kept as the target's strings
							// and three numeric fields. The file path has '/' changed to '\' and
							// is lower-cased, so Scripts/Main.lua becomes scripts\main.lua.
							case "a":
								{
									SledProfileInfoType profileInfo = new DomObject(SledProfileInfoType.Type).CreateInterface<SledProfileInfoType>();
									profileInfo.Function = e.Message[2];
									profileInfo.TimeTotal = e.Message[3];
									profileInfo.TimeAverage = e.Message[4];
									profileInfo.TimeMin = e.Message[5];
									profileInfo.TimeMax = e.Message[6];
									profileInfo.TimeTotalInner = e.Message[7];
									profileInfo.TimeAverageInner = e.Message[8];
									profileInfo.TimeMinInner = e.Message[9];
									profileInfo.TimeMaxInner = e.Message[10];
									profileInfo.NumCalls = int.Parse(e.Message[11]);
									profileInfo.Line = int.Parse(e.Message[12]);
									profileInfo.File = e.Message[13].Replace('/', '\\').ToLower();

									RemoteTargetProfileInfoAdd(profileInfo);
								}
								break;
							// A shorter record with only function, call count, line and file; it
							// goes to the function call pane, not the profile info pane.
							case "t":
								{
									SledProfileInfoType profileInfo = new DomObject(SledProfileInfoType.Type).CreateInterface<SledProfileInfoType>();
									profileInfo.Function = e.Message[2];
									profileInfo.NumCalls = int.Parse(e.Message[3]);
									profileInfo.Line = int.Parse(e.Message[4]);
									profileInfo.File = e.Message[5].Replace('/', '\\').ToLower();

									RemoteTargetProfileFuncCallAdd(profileInfo);
								}
								break;
						}
						break;
					case "mt":
						switch (e.Message[1])
						{
							case "n":
								RemoteTargetMemoryTraceNew();
								break;

							case "a":
								{
									SledMemoryTraceType memoryTrace = new DomObject(SledMemoryTraceType.Type).CreateInterface<SledMemoryTraceType>();
									// Order comes from a shared counter that is post-incremented.
									// After ToggleMemoryTracer resets it to 1, the first entry
									// gets "1" and the next "2".
									memoryTrace.Order = (SledMemoryTraceType.s_numMemTrace++).ToString();
									// Token 2 "a" gives Allocation, "r" gives Reallocation, and
									// any other value gives Deallocation.
									memoryTrace.What = (e.Message[2] == "a" ? "Allocation" : (e.Message[2] == "r" ? "Reallocation" : "Deallocation"));
									memoryTrace.OldSize = int.Parse(e.Message[3]);
									memoryTrace.NewSize = int.Parse(e.Message[4]);
									// Addresses are kept as text, with "0x" put in front of the
									// token.
									memoryTrace.OldAddress = "0x" + e.Message[5];
									memoryTrace.NewAddress = "0x" + e.Message[6];

									RemoteTargetMemoryTraceAdd(memoryTrace);
								}
								break;
							case "f":
								RemoteTargetMemoryTraceFinished();
								break;
						}
						break;
				}
			}
			catch (System.Exception ex)
			{
				// Prints the offending tokens separated by spaces, then the exception text; the
				// message itself is dropped.
				OutDevice.OutLine(MessageType.Out, "Lua Plugin: Error processing server message:\r\n");
				foreach (string str in e.Message)
					OutDevice.Out(MessageType.Out, str + " ");
				OutDevice.OutLine(MessageType.Out, "\r\n");

				OutDevice.OutLine(MessageType.Out, "Lua Plugin: " + string.Format("Error: {0}\r\n", ex.Message));
			}
		}

		/// <summary>
		/// Builds a hover tooltip for the identifier under the mouse, but only while connected. The
		/// token is joined with neighbouring tokens on its line, then looked up by name in the
		/// globals and in every frame's locals and upvalues, so one name can give several tooltip
		/// lines.
		/// </summary>
		public override void OnMouseHoveringOverToken(object sender, MouseHoverOverTokenEventArgs e)
		{
			if (!SledTargetConnection.Connected)
				return;

			ISyntaxEditorControl editorControl = (ISyntaxEditorControl)sender;
			if (editorControl == null)
				return;
			// SledUtil.FindAndConcatTokens returns the combined identifier; null or empty means
			// there is nothing to show.
			string szIdentifier = SledUtil.FindAndConcatTokens(e.Token, editorControl.GetTokens(e.LineNumber));
			if (!String.IsNullOrEmpty(szIdentifier))
			{
				List<DomObject> objects = new List<DomObject>();
				if (m_projectGlobalsCollection != null)
				{
					DomObject globalFound = m_projectGlobalsCollection.FindItemByAttribute("name", szIdentifier);
					if (globalFound != null)
						objects.Add(globalFound);
				}
				if (m_projectLocalsCollection != null)
				{
					for (int n = 0; n < m_projectLocalsCollection.Count; n++)
					{
						DomObject localFound = m_projectLocalsCollection[n].FindItemByAttribute("name", szIdentifier);
						if (localFound != null)
							objects.Add(localFound);
					}
				}
				if (m_projectUpvalsCollection != null)
				{
					for (int n = 0; n < m_projectUpvalsCollection.Count; n++)
					{
						DomObject upvalueFound = m_projectUpvalsCollection[n].FindItemByAttribute("name", szIdentifier);
						if (upvalueFound != null)
							objects.Add(upvalueFound);
					}
				}

				if (objects.Count > 0)
				{
					// Each match becomes a SledLuaVariable whose Value starts with [G], [L] or
					// [U], which tells the scopes apart.
					List<SledLuaVariable> vars = new List<SledLuaVariable>();
					foreach (DomObject obj in objects)
					{
						SledLuaVariable var = null;
						if (obj.Type == SledLuaVarGlobalType.Type)
						{
							SledLuaVarGlobalType Global = obj.CreateInterface<SledLuaVarGlobalType>();
							var = new SledLuaVariable();
							var.Name = Global.Name;
							var.Type = SledLuaUtil.LuaTypeStringToInt(Global.What);
							var.Value = "[G]: " + Global.Value;
						}
						else if (obj.Type == SledLuaVarLocalType.Type)
						{
							SledLuaVarLocalType Local = obj.CreateInterface<SledLuaVarLocalType>();
							var = new SledLuaVariable();
							var.Name = Local.Name;
							var.Type = SledLuaUtil.LuaTypeStringToInt(Local.What);
							var.Value = "[L]: " + Local.Value;
						}
						else if (obj.Type == SledLuaVarUpvalueType.Type)
						{
							SledLuaVarUpvalueType Upvalue = obj.CreateInterface<SledLuaVarUpvalueType>();
							var = new SledLuaVariable();
							var.Name = Upvalue.Name;
							var.Type = SledLuaUtil.LuaTypeStringToInt(Upvalue.What);
							var.Value = "[U]: " + Upvalue.Value;
						}

						if (var != null)
							vars.Add(var);
					}

					if (vars.Count > 0)
					{
						string szVarTip = null;
						foreach (SledLuaVariable var in vars)
						{
							string szTip = null;
							// Booleans, numbers and strings show their value, tables show the
							// prefix plus the type name, and other types add nothing. For example,
							// a global number 5 and a local string hi give "[G]: 5<br/>[L]: hi".
							switch (SledLuaUtil.IntToLuaType(var.Type))
							{
								case LuaType.LUA_TBOOLEAN:
								case LuaType.LUA_TNUMBER:
								case LuaType.LUA_TSTRING:
									szTip = var.Value;
									break;

								case LuaType.LUA_TTABLE:
									// Substring(0, 5) keeps the five-character prefix such as
									// "[G]: ", so a table shows as "[G]: LUA_TTABLE".
									szTip = var.Value.Substring(0, 5) + "LUA_TTABLE";
									break;
							}

							if (szTip != null)
							{
								if (szVarTip == null)
									szVarTip = szTip;
								else
									szVarTip += "<br/>" + szTip;
							}
						}

						// The tooltip is left unchanged when no match had a type that can be
						// shown.
						if (szVarTip != null)
							e.TooltipText = szVarTip;
					}
				}
			}
		}

		public override void Shutdown()
		{
		}

		#region "Commands"

		/// <summary>
		/// New Lua file and the three filter dialogs are always available. Syntax check needs an
		/// active, non-empty project, and the profiler and memory tracer toggles need a live target
		/// connection. Tags of any other type return false.
		/// </summary>
		public override bool CanDoCommand(object commandTag)
		{
			bool bCanDo = false;
			if (commandTag is SledLuaCommand)
			{
				switch ((SledLuaCommand)commandTag)
				{
					case SledLuaCommand.FileNewLua:
						bCanDo = true;
						break;

					case SledLuaCommand.LuaGlobalVariableFilter:
					case SledLuaCommand.LuaLocalVariableFilter:
					case SledLuaCommand.LuaUpvalueVariableFilter:
						bCanDo = true;
						break;

					case SledLuaCommand.LuaSyntaxCheck:
						bCanDo = m_mainApp.IsProjectActive() && !m_mainApp.IsProjectEmpty();
						break;

					case SledLuaCommand.LuaProfilerToggle:
						bCanDo = SledTargetConnection.Connected;
						break;

					case SledLuaCommand.LuaMemoryTraceToggle:
						bCanDo = SledTargetConnection.Connected;
						break;
				}
			}
			return bCanDo;
		}

		public override void DoCommand(object commandTag)
		{
			if (commandTag is SledLuaCommand)
			{
				switch ((SledLuaCommand)commandTag)
				{
					#region Experimental

					// These experimental commands are accepted but do nothing.
					case SledLuaCommand.LuaParseGlobals:
						break;

					case SledLuaCommand.LuaVersion502:
						break;
					case SledLuaCommand.LuaVersion511:
						break;

					#endregion

					case SledLuaCommand.FileNewLua:
						{
							m_mainApp.FileNew(Languages.Lua);
						}
						break;

					// The dialog is given the static filter arrays and lists for globals.
					// Afterwards, a changed local filter re-evaluates visibility in the pane, and
					// a changed target filter resends the net filters of every category, not just
					// globals.
					case SledLuaCommand.LuaGlobalVariableFilter:
						{
							SledLuaVariableFilterForm dialog = new SledLuaVariableFilterForm();
							dialog.LocalFilterTypes = SledLuaGlobalVariableFilterState.LocalFilterTypes;
							dialog.LocalFilterNames = SledLuaGlobalVariableFilterState.LocalFilterNames;
							dialog.TargetFilterTypes = SledLuaGlobalVariableFilterState.NetFilterTypes;
							dialog.TargetFilterNames = SledLuaGlobalVariableFilterState.NetFilterNames;
							dialog.Text = "Lua Global Variable Filter";
							dialog.ShowDialog();

							if (dialog.LocalFilterStateChanged)
								ReFilterGlobals();
							if (dialog.TargetFilterStateChanged)
								SendNetVarFilterState();
						}
						break;

					case SledLuaCommand.LuaLocalVariableFilter:
						{
							SledLuaVariableFilterForm dialog = new SledLuaVariableFilterForm();
							dialog.LocalFilterTypes = SledLuaLocalVariableFilterState.LocalFilterTypes;
							dialog.LocalFilterNames = SledLuaLocalVariableFilterState.LocalFilterNames;
							dialog.TargetFilterTypes = SledLuaLocalVariableFilterState.NetFilterTypes;
							dialog.TargetFilterNames = SledLuaLocalVariableFilterState.NetFilterNames;
							dialog.Text = "Lua Local Variable Filter";
							dialog.ShowDialog();

							if (dialog.LocalFilterStateChanged)
								ReFilterLocals();
							if (dialog.TargetFilterStateChanged)
								SendNetVarFilterState();
						}
						break;

					case SledLuaCommand.LuaUpvalueVariableFilter:
						{
							SledLuaVariableFilterForm dialog = new SledLuaVariableFilterForm();
							dialog.LocalFilterTypes = SledLuaUpvalueVariableFilterState.LocalFilterTypes;
							dialog.LocalFilterNames = SledLuaUpvalueVariableFilterState.LocalFilterNames;
							dialog.TargetFilterTypes = SledLuaUpvalueVariableFilterState.NetFilterTypes;
							dialog.TargetFilterNames = SledLuaUpvalueVariableFilterState.NetFilterNames;
							dialog.Text = "Lua Upvalue Variable Filter";
							dialog.ShowDialog();

							if (dialog.LocalFilterStateChanged)
								ReFilterUpvalues();
							if (dialog.TargetFilterStateChanged)
								SendNetVarFilterState();
						}
						break;

					// Verbose mode clears the output before the check runs.
					case SledLuaCommand.LuaSyntaxCheck:
						CheckSyntax(true);
						break;

					case SledLuaCommand.LuaProfilerToggle:
						ToggleProfiler();
						break;

					case SledLuaCommand.LuaMemoryTraceToggle:
						ToggleMemoryTracer();
						break;
				}
			}
		}

		public override void UpdateCommand(object commandTag, CommandState state)
		{
		}

		#endregion "Commands"

		#region "Properties"

		public override string LanguageName
		{
			get
			{
				return "Lua";
			}
		}

		/// <summary>
		/// Extensions include the leading dot, matching the comparison in OnProjectGetFunctions.
		/// </summary>
		public override string[] LanguageExtensions
		{
			get
			{
				return (new string[] { ".lua" });
			}
		}

		public override string LanguageDescription
		{
			get
			{
				return "Lua scripting language";
			}
		}

		#endregion

		// LuaDataWatch callbacks -------------------------
		#region "Globals"
		public bool LuaWatch_IsGlobalWatched(string name, ISledLuaVarGlobalType global)
		{
			// A global counts as watched if its unique name is in m_watchedGlobals, or if the node
			// sits under the watch list root, which holds for a watch entry and for any child of
			// one.
			if (m_watchedGlobals.ContainsKey(global.UniqueName))
				return true;

			// Climbs to the topmost ancestor; only that ancestor's type is checked.
			DomObject rootObject = global.InternalObject;
			while (rootObject.Parent != null)
				rootObject = rootObject.Parent;
			if (rootObject.Type == SledLuaVarWatchListType.Type)
				return true;

			return false;
		}

		/// <summary>
		/// Adds a global watch. A null global, as used when restoring saved watches or when a
		/// watched name did not reappear in an update, gets a placeholder built from the unique
		/// name with N/A values and key type -1. Otherwise the global is cloned, and the original
		/// and the clone point at each other through WatchVar. Dictionary.Add throws if the unique
		/// name is already watched.
		/// </summary>
		public void LuaWatch_AddGlobal(string name, ISledLuaVarGlobalType global)
		{
			if (global == null)
			{
				// add what is not already there
				SledLuaVarGlobalType newWatchVar = new DomObject(SledLuaVarGlobalType.Type).
														CreateInterface<SledLuaVarGlobalType>();
				newWatchVar.UniqueName = name;
				newWatchVar.SetNameFromUniqueName();
				newWatchVar.What = "N/A";
				newWatchVar.Value = "N/A";
				newWatchVar.KeyType = -1;
				newWatchVar.NodeVisible = true;
				newWatchVar.WatchVar = null;

				m_watchedGlobals.Add(newWatchVar.UniqueName, newWatchVar);
				m_projectWatches.InsertOnRoot(newWatchVar.InternalObject);
				// Records the name in the project's watch list, unless watches are being loaded or
				// the name is already there.
				AddWatchToProject(newWatchVar.UniqueName);
			}
			else
			{
				SledLuaVarGlobalType newWatchVar = (SledLuaVarGlobalType)global.Clone();
				global.WatchVar = newWatchVar;
				newWatchVar.WatchVar = global;

				m_watchedGlobals.Add(newWatchVar.UniqueName, newWatchVar);
				m_projectWatches.InsertOnRoot(newWatchVar.InternalObject);
				AddWatchToProject(newWatchVar.UniqueName);
			}
		}

		/// <summary>
		/// Finds the top-level entry that the node belongs to and removes that watch. rootObject
		/// ends as the direct child of the root: the node itself if it is top-level, otherwise its
		/// top-level ancestor.
		/// </summary>
		public void LuaWatch_RemoveGlobal(string name, ISledLuaVarGlobalType global)
		{
			DomObject rootObject = global.InternalObject.Parent;
			if (rootObject.Parent != null)
				while (rootObject.Parent.Parent != null)
					rootObject = rootObject.Parent;
			else
				rootObject = global.InternalObject;
			ISledLuaVarGlobalType globalWatched =  null;

			// In the globals pane, the watch is the clone linked through WatchVar; in the watch
			// pane, it is the top-level entry itself. A root of any other type removes nothing.
			if (rootObject.Parent.Type == SledLuaVarGlobalListType.Type)
				globalWatched = (SledLuaVarGlobalType)global.WatchVar;
			else if (rootObject.Parent.Type == SledLuaVarWatchListType.Type)
				globalWatched = rootObject.CreateInterface<SledLuaVarGlobalType>();
			
			if (globalWatched != null)
			{
				RemoveWatchFromProject(globalWatched.UniqueName);
				m_watchedGlobals.Remove(globalWatched.UniqueName);
				m_projectWatches.Remove(globalWatched.InternalObject);
			}
		}
		
		#endregion
		#region "Locals"

		/// <summary>
		/// Same rules as LuaWatch_IsGlobalWatched, applied to locals.
		/// </summary>
		public bool LuaWatch_IsLocalWatched(string name, ISledLuaVarLocalType local)
		{
			if (m_watchedLocals.ContainsKey(local.UniqueName))
				return true;

			DomObject rootObject = local.InternalObject;
			while (rootObject.Parent != null)
				rootObject = rootObject.Parent;
			if (rootObject.Type == SledLuaVarWatchListType.Type)
				return true;

			return false;
		}

		/// <summary>
		/// Same as LuaWatch_AddGlobal for locals, including the placeholder for a null local and
		/// the two-way WatchVar link.
		/// </summary>
		public void LuaWatch_AddLocal(string name, ISledLuaVarLocalType local)
		{
			if (local == null)
			{
				// add what is not already there
				SledLuaVarLocalType newWatchVar = new DomObject(SledLuaVarLocalType.Type).
														CreateInterface<SledLuaVarLocalType>();
				newWatchVar.UniqueName = name;
				newWatchVar.SetNameFromUniqueName();
				newWatchVar.What = "N/A";
				newWatchVar.Value = "N/A";
				newWatchVar.KeyType = -1;
				newWatchVar.NodeVisible = true;
				newWatchVar.WatchVar = null;

				m_watchedLocals.Add(newWatchVar.UniqueName, newWatchVar);
				m_projectWatches.InsertOnRoot(newWatchVar.InternalObject);
				AddWatchToProject(newWatchVar.UniqueName);
			}
			else
			{
				SledLuaVarLocalType newWatchVar = (SledLuaVarLocalType)local.Clone();
				local.WatchVar = newWatchVar;
				newWatchVar.WatchVar = local;

				m_watchedLocals.Add(newWatchVar.UniqueName, newWatchVar);
				m_projectWatches.InsertOnRoot(newWatchVar.InternalObject);
				AddWatchToProject(newWatchVar.UniqueName);
			}
		}

		/// <summary>
		/// Same root search as LuaWatch_RemoveGlobal; here the locals list is the pane whose watch
		/// is reached through WatchVar.
		/// </summary>
		public void LuaWatch_RemoveLocal(string name, ISledLuaVarLocalType local)
		{
			DomObject rootObject = local.InternalObject.Parent;
			if (rootObject.Parent != null)
				while (rootObject.Parent.Parent != null)
					rootObject = rootObject.Parent;
			else
				rootObject = local.InternalObject;
			ISledLuaVarLocalType localWatched =  null;

			if (rootObject.Parent.Type == SledLuaVarLocalListType.Type)
				localWatched = (SledLuaVarLocalType)local.WatchVar;
			else if (rootObject.Parent.Type == SledLuaVarWatchListType.Type)
				localWatched = rootObject.CreateInterface<SledLuaVarLocalType>();
			
			if (localWatched != null)
			{
				RemoveWatchFromProject(localWatched.UniqueName);
				m_watchedLocals.Remove(localWatched.UniqueName);
				m_projectWatches.Remove(localWatched.InternalObject);
			}
		}

		#endregion
		#region "Upvalues"

		/// <summary>
		/// Same rules as LuaWatch_IsGlobalWatched, applied to upvalues.
		/// </summary>
		public bool LuaWatch_IsUpvalueWatched(string name, ISledLuaVarUpvalueType upvalue)
		{
			if (m_watchedUpvalues.ContainsKey(upvalue.UniqueName))
				return true;

			DomObject rootObject = upvalue.InternalObject;
			while (rootObject.Parent != null)
				rootObject = rootObject.Parent;
			if (rootObject.Type == SledLuaVarWatchListType.Type)
				return true;

			return false;
		}

		/// <summary>
		/// Same as LuaWatch_AddGlobal for upvalues, with the placeholder for a null upvalue and the
		/// two-way WatchVar link.
		/// </summary>
		public void LuaWatch_AddUpvalue(string name, ISledLuaVarUpvalueType upvalue)
		{
			if (upvalue == null)
			{
				// add what is not already there
				SledLuaVarUpvalueType newWatchVar = new DomObject(SledLuaVarUpvalueType.Type).
														CreateInterface<SledLuaVarUpvalueType>();
				newWatchVar.UniqueName = name;
				newWatchVar.SetNameFromUniqueName();
				newWatchVar.What = "N/A";
				newWatchVar.Value = "N/A";
				newWatchVar.KeyType = -1;
				newWatchVar.NodeVisible = true;
				newWatchVar.WatchVar = null;

				m_watchedUpvalues.Add(newWatchVar.UniqueName, newWatchVar);
				m_projectWatches.InsertOnRoot(newWatchVar.InternalObject);
				AddWatchToProject(newWatchVar.UniqueName);
			}
			else
			{
				SledLuaVarUpvalueType newWatchVar = (SledLuaVarUpvalueType)upvalue.Clone();
				upvalue.WatchVar = newWatchVar;
				newWatchVar.WatchVar = upvalue;

				m_watchedUpvalues.Add(newWatchVar.UniqueName, newWatchVar);
				m_projectWatches.InsertOnRoot(newWatchVar.InternalObject);
				AddWatchToProject(newWatchVar.UniqueName);
			}
		}

		/// <summary>
		/// Same root search as LuaWatch_RemoveGlobal, with the upvalue list as the pane whose watch
		/// is reached through WatchVar.
		/// </summary>
		public void LuaWatch_RemoveUpvalue(string name, ISledLuaVarUpvalueType upvalue)
		{
			DomObject rootObject = upvalue.InternalObject.Parent;
			if (rootObject.Parent != null)
				while (rootObject.Parent.Parent != null)
					rootObject = rootObject.Parent;
			else
				rootObject = upvalue.InternalObject;
			ISledLuaVarUpvalueType upvalueWatched =  null;

			if (rootObject.Parent.Type == SledLuaVarUpvalueListType.Type)
				upvalueWatched = (SledLuaVarUpvalueType)upvalue.WatchVar;
			else if (rootObject.Parent.Type == SledLuaVarWatchListType.Type)
				upvalueWatched = rootObject.CreateInterface<SledLuaVarUpvalueType>();
			
			if (upvalueWatched != null)
			{
				RemoveWatchFromProject(upvalueWatched.UniqueName);
				m_watchedUpvalues.Remove(upvalueWatched.UniqueName);
				m_projectWatches.Remove(upvalueWatched.InternalObject);
			}
		}

		#endregion

		/// <summary>
		/// Registers one icon per Lua type under a resource key ending in the type name.
		/// </summary>
		private void RegisterImages()
		{
			m_imageService.RegisterImage("Pridaren.Sled.Plugin.Lua.Resources.Icons.LUA_TNONE", GdiUtil.GetImage("Pridaren.Sled.Plugin.Lua.Resources.Icons.LUA_TNONE16x16.png"));
			m_imageService.RegisterImage("Pridaren.Sled.Plugin.Lua.Resources.Icons.LUA_TNIL", GdiUtil.GetImage("Pridaren.Sled.Plugin.Lua.Resources.Icons.LUA_TNIL16x16.png"));
			m_imageService.RegisterImage("Pridaren.Sled.Plugin.Lua.Resources.Icons.LUA_TBOOLEAN", GdiUtil.GetImage("Pridaren.Sled.Plugin.Lua.Resources.Icons.LUA_TBOOLEAN16x16.png"));
			m_imageService.RegisterImage("Pridaren.Sled.Plugin.Lua.Resources.Icons.LUA_TLIGHTUSERDATA", GdiUtil.GetImage("Pridaren.Sled.Plugin.Lua.Resources.Icons.LUA_TLIGHTUSERDATA16x16.png"));
			m_imageService.RegisterImage("Pridaren.Sled.Plugin.Lua.Resources.Icons.LUA_TNUMBER", GdiUtil.GetImage("Pridaren.Sled.Plugin.Lua.Resources.Icons.LUA_TNUMBER16x16.png"));
			m_imageService.RegisterImage("Pridaren.Sled.Plugin.Lua.Resources.Icons.LUA_TSTRING", GdiUtil.GetImage("Pridaren.Sled.Plugin.Lua.Resources.Icons.LUA_TSTRING16x16.png"));
			m_imageService.RegisterImage("Pridaren.Sled.Plugin.Lua.Resources.Icons.LUA_TTABLE", GdiUtil.GetImage("Pridaren.Sled.Plugin.Lua.Resources.Icons.LUA_TTABLE16x16.png"));
			m_imageService.RegisterImage("Pridaren.Sled.Plugin.Lua.Resources.Icons.LUA_TFUNCTION", GdiUtil.GetImage("Pridaren.Sled.Plugin.Lua.Resources.Icons.LUA_TFUNCTION16x16.png"));
			m_imageService.RegisterImage("Pridaren.Sled.Plugin.Lua.Resources.Icons.LUA_TUSERDATA", GdiUtil.GetImage("Pridaren.Sled.Plugin.Lua.Resources.Icons.LUA_TUSERDATA16x16.png"));
			m_imageService.RegisterImage("Pridaren.Sled.Plugin.Lua.Resources.Icons.LUA_TTHREAD", GdiUtil.GetImage("Pridaren.Sled.Plugin.Lua.Resources.Icons.LUA_TTHREAD16x16.png"));
		}

		/// <summary>
		/// Ignores clicks that miss an item or land on a node that is not a global.
		/// </summary>
		private void m_projectGlobals_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			ISledListTreeView listTreeView = (ISledListTreeView)sender;
			if (listTreeView == null)
				return;
			DomObject domObjectFound = listTreeView.GetItemAt(e.Location);
			if (domObjectFound == null)
				return;
			if (domObjectFound.Type != SledLuaVarGlobalType.Type)
				return;
			SledLuaVarGlobalType global = domObjectFound.CreateInterface<SledLuaVarGlobalType>();
			m_mainApp.GotoVariable(global);
		}

		/// <summary>
		/// Picks the frame's locals and upvalues by its Level, which indexes the per-frame lists
		/// filled by RemoteTargetCallStackNew.
		/// </summary>
		private void m_projectCallStack_MouseClick(object sender, MouseEventArgs e)
		{
			ISledListTreeView listTreeView = (ISledListTreeView)sender;
			if (listTreeView == null)
				return;
			DomObject domObjectFound = listTreeView.GetItemAt(e.Location);
			if (domObjectFound == null)
				return;
			if (domObjectFound.Type != SledCallStackType.Type)
				return;
			SledCallStackType call = domObjectFound.CreateInterface<SledCallStackType>();
			
			// Show the locals and upvalues of the frame that was clicked

			// Zero out any DomEditorContext data before binding to a new 
			//	DomEditorContext. This is because Clear() does not clear meta.
			m_projectLocals.Bind((DomEditorContext)null);
			m_projectLocals.Bind(m_projectLocalsCollection[call.Level]);

			// Zero out any DomEditorContext data before binding to a new 
			//	DomEditorContext. This is because Clear() does not clear meta.
			m_projectUpvals.Bind((DomEditorContext)null);
			m_projectUpvals.Bind(m_projectUpvalsCollection[call.Level]);
		}

		/// <summary>
		/// Opens the frame's file, with the path resolved against the asset directory, at the line
		/// where its function is defined. Nothing happens if the file does not exist.
		/// </summary>
		private void m_projectCallStack_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			ISledListTreeView listTreeView = (ISledListTreeView)sender;
			if (listTreeView == null)
				return;
			DomObject domObjectFound = listTreeView.GetItemAt(e.Location);
			if (domObjectFound == null)
				return;
			if (domObjectFound.Type != SledCallStackType.Type)
				return;
			SledCallStackType call = domObjectFound.CreateInterface<SledCallStackType>();

			string szAbsolutePath = SledUtil.GetAbsolutePath(call.File, SledShared.AssetDirectory);
			if (!File.Exists(szAbsolutePath))
				return;
			m_mainApp.GotoLine(szAbsolutePath, call.LineDefined, false);
		}

		/// <summary>
		/// Works like the call stack double click, but goes to the profile record's Line.
		/// </summary>
		private void m_projectProfileInfo_Control_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			ISledListTreeView listTreeView = (ISledListTreeView)sender;
			if (listTreeView == null)
				return;
			DomObject domObjectFound = listTreeView.GetItemAt(e.Location);
			if (domObjectFound == null)
				return;
			if (domObjectFound.Type != SledProfileInfoType.Type)
				return;
			SledProfileInfoType info = domObjectFound.CreateInterface<SledProfileInfoType>();

			string szAbsolutePath = SledUtil.GetAbsolutePath(info.File, SledShared.AssetDirectory);

			if (!File.Exists(szAbsolutePath))
				return;
			m_mainApp.GotoLine(szAbsolutePath, info.Line, false);
		}

		/// <summary>
		/// Creates the globals collection backed by lua-globals.xml in the project directory. With
		/// bNew false, an existing file is read through a new repository; a missing file falls back
		/// to a new collection whose root is named after the project. The result is wrapped, bound
		/// to the globals pane, hooked for edits and added to the project repository.
		/// </summary>
		private bool CreateGlobalsCollection(bool bNew)
		{
			string szFilename = SledShared.ProjectDirectory + @"\lua-globals.xml";
			Uri uri = new Uri(szFilename);

			if (!bNew)
				if (!File.Exists(szFilename))
					bNew = true;

			DomCollection collection = null;
			if (bNew)
			{
				collection = new DomCollection(uri,
											   new XmlQualifiedName("SledLuaVarGlobals", SledShared.SledXmlNamespace),
											   "name");
				SledLuaVarGlobalListType sledVarGlobals = collection.RootDomObject.CreateInterface<SledLuaVarGlobalListType>();
				sledVarGlobals.Name = SledShared.ProjectName + " Lua Globals";
			}
			else
			{
				// Create a new repository and read/load the data.
				DomRepository repository = new DomRepository();
				collection = repository.ReadCollection(uri, "name");
			}
			m_projectGlobalsCollection = new SledDomLuaVarContext(collection);
			m_projectGlobals.Bind(m_projectGlobalsCollection);

			// Edits in the globals pane reach SledCollection_AttributeChanged, which either sends
			// them to the target or undoes them.
			m_projectGlobalsCollection.MasterCollection.AttributeChanged += new EventHandler<AttributeEventArgs>(GlobalsCollection_AttributeChanged);
			SledShared.ProjectRepository.Add(m_projectGlobalsCollection.MasterCollection);

			return true;
		}

		/// <summary>
		/// Same pattern for the call stack, with duplicates allowed and no attribute handler
		/// attached.
		/// </summary>
		private bool CreateCallStackCollection(bool bNew)
		{
			string szFilename = SledShared.ProjectDirectory + @"\lua-callstack.xml";
			Uri uri = new Uri(szFilename);

			if (!bNew)
				if (!File.Exists(szFilename))
					bNew = true;

			DomCollection collection = null;
			if (bNew)
			{
				collection = new DomCollection(uri,
											   new XmlQualifiedName("SledLuaCallStack", SledShared.SledXmlNamespace),
											   "name");
				SledCallStackListType sledCallStack = collection.RootDomObject.CreateInterface<SledCallStackListType>();
				sledCallStack.Name = SledShared.ProjectName + " Lua Call Stack";
			}
			else
			{
				// Create a new repository and read/load the data.
				DomRepository repository = new DomRepository();
				collection = repository.ReadCollection(uri, "name");
			}
			m_projectCallStackCollection = new SledCollection(collection);
			m_projectCallStackCollection.AllowDuplicates = true;
			m_projectCallStack.Bind(m_projectCallStackCollection);

			SledShared.ProjectRepository.Add(m_projectCallStackCollection.MasterCollection);

			return true;
		}

		/// <summary>
		/// Same pattern for profile info; no attribute handler is attached, so edits here are never
		/// sent to the target.
		/// </summary>
		private bool CreateProfileInfoCollection(bool bNew)
		{
			string szFilename = SledShared.ProjectDirectory + @"\lua-profileinfo.xml";
			Uri uri = new Uri(szFilename);

			if (!bNew)
				if (!File.Exists(szFilename))
					bNew = true;

			DomCollection collection = null;
			if (bNew)
			{
				collection = new DomCollection(uri,
											   new XmlQualifiedName("SledLuaProfileInfo", SledShared.SledXmlNamespace),
											   "name");
				SledProfileInfoListType sledProfileInfo = collection.RootDomObject.CreateInterface<SledProfileInfoListType>();
				sledProfileInfo.Name = SledShared.ProjectName + " Lua Profile Info";
			}
			else
			{
				// Create a new repository and read/load the data.
				DomRepository repository = new DomRepository();
				collection = repository.ReadCollection(uri, "name");
			}

			m_projectProfileInfoCollection = new SledCollection(collection);
			m_projectProfileInfo.Bind(m_projectProfileInfoCollection);
			SledShared.ProjectRepository.Add(m_projectProfileInfoCollection.MasterCollection);

			return true;
		}

		/// <summary>
		/// Same pattern for profile function calls; the root uses the profile info list interface.
		/// </summary>
		private bool CreateProfileFuncCallCollection(bool bNew)
		{
			string szFilename = SledShared.ProjectDirectory + @"\lua-profilefunccalls.xml";
			Uri uri = new Uri(szFilename);

			if (!bNew)
				if (!File.Exists(szFilename))
					bNew = true;

			DomCollection collection = null;
			if (bNew)
			{
				collection = new DomCollection(uri,
											   new XmlQualifiedName("SledLuaProfileFuncCalls", SledShared.SledXmlNamespace),
											   "name");
				SledProfileInfoListType sledProfileInfo = collection.RootDomObject.CreateInterface<SledProfileInfoListType>();
				sledProfileInfo.Name = SledShared.ProjectName + " Lua Profile Func Calls";
			}
			else
			{
				// Create a new repository and read/load the data.
				DomRepository repository = new DomRepository();
				collection = repository.ReadCollection(uri, "name");
			}

			m_projectProfileFuncCallsCollection = new SledCollection(collection);
			m_projectProfileFuncCalls.Bind(m_projectProfileFuncCallsCollection);
			SledShared.ProjectRepository.Add(m_projectProfileFuncCallsCollection.MasterCollection);

			return true;
		}

		/// <summary>
		/// Same pattern for the memory trace, again without an attribute handler.
		/// </summary>
		private bool CreateMemoryTraceCollection(bool bNew)
		{
			string szFilename = SledShared.ProjectDirectory + @"\lua-memorytrace.xml";
			Uri uri = new Uri(szFilename);

			if (!bNew)
				if (!File.Exists(szFilename))
					bNew = true;

			DomCollection collection = null;
			if (bNew)
			{
				collection = new DomCollection(uri,
											   new XmlQualifiedName("SledLuaMemoryTrace", SledShared.SledXmlNamespace),
											   "name");
				SledMemoryTraceListType sledMemoryTrace = collection.RootDomObject.CreateInterface<SledMemoryTraceListType>();
				sledMemoryTrace.Name = SledShared.ProjectName + " Lua Memory Trace";
			}
			else
			{
				// Create a new repository and read/load the data.
				DomRepository repository = new DomRepository();
				collection = repository.ReadCollection(uri, "name");
			}

			m_projectMemoryTraceCollection = new SledCollection(collection);
			m_projectMemoryTrace.Bind(m_projectMemoryTraceCollection);
			SledShared.ProjectRepository.Add(m_projectMemoryTraceCollection.MasterCollection);

			return true;
		}

		/// <summary>
		/// Same pattern for the watch list, with duplicates allowed and edits routed through
		/// WatchCollection_AttributeChanged like the globals.
		/// </summary>
		private bool CreateWatchCollection(bool bNew)
		{
			string szFilename = SledShared.ProjectDirectory + @"\lua-watchlist.xml";
			Uri uri = new Uri(szFilename);

			if (!bNew)
				if (!File.Exists(szFilename))
					bNew = true;

			DomCollection collection = null;
			if (bNew)
			{
				collection = new DomCollection(uri,
											   new XmlQualifiedName("SledLuaVarWatchList", SledShared.SledXmlNamespace),
											   "name");
				SledLuaVarWatchListType sledVarGlobals = collection.RootDomObject.CreateInterface<SledLuaVarWatchListType>();
				sledVarGlobals.Name = SledShared.ProjectName + " Lua Watch List";
			}
			else
			{
				// Create a new repository and read/load the data.
				DomRepository repository = new DomRepository();
				collection = repository.ReadCollection(uri, "name");
			}
			m_projectWatchCollection = new SledCollection(collection);
			m_projectWatchCollection.AllowDuplicates = true;
			m_projectWatches.Bind(m_projectWatchCollection);

			m_projectWatchCollection.MasterCollection.AttributeChanged += new EventHandler<AttributeEventArgs>(WatchCollection_AttributeChanged);
			SledShared.ProjectRepository.Add(m_projectWatchCollection.MasterCollection);

			return true;
		}

		/// <summary>
		/// Unhooks and disposes the globals context, then unbinds the globals, locals and upvalue
		/// panes. Removing a newly built delegate works because delegates compare equal by target
		/// and method.
		/// </summary>
		private void DestroyGlobalsCollection()
		{
			if (m_projectGlobalsCollection != null)
			{
				m_projectGlobalsCollection.MasterCollection.AttributeChanged -= new EventHandler<AttributeEventArgs>(GlobalsCollection_AttributeChanged);

				m_projectGlobalsCollection.Dispose();
				m_projectGlobalsCollection = null;
			}
			m_projectGlobals.Bind((DomEditorContext)null, true);
			m_projectLocals.Bind((DomEditorContext)null, true);
			m_projectUpvals.Bind((DomEditorContext)null, true);
		}

		/// <summary>
		/// Unbinds the locals pane, unhooks each frame context and removes it from the project
		/// repository. It then leaves an empty list rather than null, so later Count checks and Add
		/// calls still work.
		/// </summary>
		private void DestroyLocalsCollection()
		{
			// Zero out any DomEditorContext data before binding to a new 
			//	DomEditorContext. This is because Clear() does not clear meta.
			m_projectLocals.Bind((DomEditorContext)null, true);
			if (m_projectLocalsCollection != null)
			{
				for (int i = 0; i < m_projectLocalsCollection.Count; i++)
				{
					m_projectLocalsCollection[i].MasterCollection.AttributeChanged -= new EventHandler<AttributeEventArgs>(LocalCollection_AttributeChanged);
					SledShared.ProjectRepository.Remove(m_projectLocalsCollection[i].MasterCollection);
				}
				m_projectLocalsCollection.Clear();
				m_projectLocalsCollection = null;
				m_projectLocalsCollection = new List<SledDomLightLuaVarContext>();
			}
		}

		/// <summary>
		/// Same teardown as DestroyLocalsCollection, for the upvalue contexts.
		/// </summary>
		private void DestroyUpvalsCollection()
		{
			// Zero out any DomEditorContext data before binding to a new 
			//	DomEditorContext. This is because Clear() does not clear meta.
			m_projectUpvals.Bind((DomEditorContext)null, true);
			if (m_projectUpvalsCollection != null)
			{
				for (int i = 0; i < m_projectUpvalsCollection.Count; i++)
				{
					m_projectUpvalsCollection[i].MasterCollection.AttributeChanged -= new EventHandler<AttributeEventArgs>(UpvalueCollection_AttributeChanged);
					SledShared.ProjectRepository.Remove(m_projectUpvalsCollection[i].MasterCollection);
				}
				m_projectUpvalsCollection.Clear();
				m_projectUpvalsCollection = null;
				m_projectUpvalsCollection = new List<SledDomLightLuaVarContext>();
			}
		}

		/// <summary>
		/// Disposes the call stack context and unbinds its pane; the Destroy methods that follow
		/// use the same shape.
		/// </summary>
		private void DestroyCallStackCollection()
		{
			if (m_projectCallStackCollection != null)
			{
				m_projectCallStackCollection.Dispose();
				m_projectCallStackCollection = null;
			}
			m_projectCallStack.Bind((DomEditorContext)null);
		}

		private void DestroyProfileInfoCollection()
		{
			if (m_projectProfileInfoCollection != null)
			{
				m_projectProfileInfoCollection.Dispose();
				m_projectProfileInfoCollection = null;
			}
			m_projectProfileInfo.Bind((DomEditorContext)null);
		}

		private void DestroyProfileFuncCallsCollection()
		{
			if (m_projectProfileFuncCallsCollection != null)
			{
				m_projectProfileFuncCallsCollection.Dispose();
				m_projectProfileFuncCallsCollection = null;
			}
			m_projectProfileFuncCalls.Bind((DomEditorContext)null, true);
		}

		private void DestroyMemoryTraceCollection()
		{
			if (m_projectMemoryTraceCollection != null)
			{
				m_projectMemoryTraceCollection.Dispose();
				m_projectMemoryTraceCollection = null;
			}
			m_projectMemoryTrace.Bind((DomEditorContext)null);
		}

		private void DestroyWatchCollection()
		{
			if (m_projectWatchCollection != null)
			{
				m_projectWatchCollection.MasterCollection.AttributeChanged -= new EventHandler<AttributeEventArgs>(WatchCollection_AttributeChanged);

				m_projectWatchCollection.Dispose();
				m_projectWatchCollection = null;
			}
			m_projectWatches.Bind((DomEditorContext)null, true);
		}

		/// <summary>
		/// Forwards to SledCollection_AttributeChanged; the locals, upvalue and watch handlers
		/// below do the same.
		/// </summary>
		private void GlobalsCollection_AttributeChanged(object sender, AttributeEventArgs e)
		{
			SledCollection_AttributeChanged(sender, e);
		}

		private void LocalCollection_AttributeChanged(object sender, AttributeEventArgs e)
		{
			SledCollection_AttributeChanged(sender, e);
		}

		private void UpvalueCollection_AttributeChanged(object sender, AttributeEventArgs e)
		{
			SledCollection_AttributeChanged(sender, e);
		}

		private void WatchCollection_AttributeChanged(object sender, AttributeEventArgs e)
		{
			SledCollection_AttributeChanged(sender, e);
		}

		/// <summary>
		/// Start of a target update. It empties the watch pane's globals, locals and upvalues,
		/// moves every watched unique name into the temp dictionary with a null value, and clears
		/// the live dictionary. The add handlers replace a null with the fresh variable when a
		/// matching unique name arrives.
		/// </summary>
		private void RemoteTargetUpdateBegin()
		{
			if (m_projectWatchCollection != null)
			{
				// The pane is unbound while its lists are cleared and bound again afterwards, as
				// elsewhere in this class.
				m_projectWatches.Bind((DomEditorContext)null);
				SledLuaVarWatchListType watchlist = m_projectWatchCollection.MasterCollection.RootDomObject.CreateInterface<SledLuaVarWatchListType>();
				watchlist.Globals.Clear();
				watchlist.Locals.Clear();
				watchlist.Upvalues.Clear();
				m_projectWatches.Bind(m_projectWatchCollection);
			}

			m_watchedGlobalsTempList.Clear();
			foreach (string name in m_watchedGlobals.Keys)
				m_watchedGlobalsTempList[name] = null;
			m_watchedGlobals.Clear();
			m_watchedLocalsTempList.Clear();
			foreach (string name in m_watchedLocals.Keys)
				m_watchedLocalsTempList[name] = null;
			m_watchedLocals.Clear();
			m_watchedUpvaluesTempList.Clear();
			foreach (string name in m_watchedUpvalues.Keys)
				m_watchedUpvaluesTempList[name] = null;
			m_watchedUpvalues.Clear();
		}

		/// <summary>
		/// End of a target update; re-adds every stashed watch. Names seen during the update get a
		/// linked clone of the new variable, and names not seen get an N/A placeholder.
		/// AddWatchToProject finds these names already present, so the project list does not grow.
		/// </summary>
		private void RemoteTargetUpdateEnd()
		{
			foreach (KeyValuePair<string, ISledLuaVarGlobalType> pair in m_watchedGlobalsTempList)
				LuaWatch_AddGlobal(pair.Key, pair.Value);
			foreach (KeyValuePair<string, ISledLuaVarLocalType> pair in m_watchedLocalsTempList)
				LuaWatch_AddLocal(pair.Key, pair.Value);
			foreach (KeyValuePair<string, ISledLuaVarUpvalueType> pair in m_watchedUpvaluesTempList)
				LuaWatch_AddUpvalue(pair.Key, pair.Value);
		}

		/// <summary>
		/// Clears the globals list under m_globalLock, with the pane unbound meanwhile; does
		/// nothing when there is no project collection.
		/// </summary>
		private void RemoteTargetGlobalNew()
		{
			lock (m_globalLock)
			{
				if (m_projectGlobalsCollection != null)
				{
					// Zero out any DomEditorContext data before binding to a new 
					//	DomEditorContext. This is because Clear() does not clear meta.
					m_projectGlobals.Bind((DomEditorContext)null);
					SledLuaVarGlobalListType globals = m_projectGlobalsCollection.MasterCollection.RootDomObject.CreateInterface<SledLuaVarGlobalListType>();
					globals.Globals.Clear();
					m_projectGlobals.Bind(m_projectGlobalsCollection);
				}
			}
		}

		/// <summary>
		/// Attaches one location record per parsed occurrence of the global's name, applies the
		/// local filters, takes a pending watch slot if its unique name was watched, and inserts it
		/// into the pane. The type filter is checked before the name filter, and a node hidden by
		/// either keeps NodeVisible false.
		/// </summary>
		private void RemoteTargetGlobalAdd(SledLuaVarGlobalType varGlobal)
		{
			lock (m_globalLock)
			{
				if (m_projectGlobalsCollection != null)
				{
					if (m_parsedGlobals.ContainsKey(varGlobal.Name))
					{
						foreach (SledLuaGlobalVariableParserEntry entry in m_parsedGlobals[varGlobal.Name])
						{
							SledVarLocationType sledLocation = new DomObject(SledVarLocationType.Type).CreateInterface<SledVarLocationType>();
							sledLocation.File = entry.File;
							sledLocation.Line = entry.Line;
							sledLocation.Occurence = entry.Occurence;
							varGlobal.Locations.Add(sledLocation);
						}
					}

					varGlobal.NodeVisible = true;
					if (SledLuaGlobalVariableFilterState.LocalFilterTypes[SledLuaUtil.LuaTypeStringToInt(varGlobal.What)])
						varGlobal.NodeVisible = false;
					else if (VarNameFiltered(varGlobal.Name, SledLuaGlobalVariableFilterState.LocalFilterNames))
						varGlobal.NodeVisible = false;

					// Only names stashed by RemoteTargetUpdateBegin are updated; a global that was
					// never watched is not added to the temp list.
					if (m_watchedGlobalsTempList.ContainsKey(varGlobal.UniqueName))
						m_watchedGlobalsTempList[varGlobal.UniqueName] = varGlobal;

					m_projectGlobals.Insert(varGlobal.InternalObject);
				}
			}
		}

		private void RemoteTargetGlobalFinished()
		{
		}

		/// <summary>
		/// Adds the frame to the call stack list and gives it its own locals and upvalue
		/// collections, each registered in the project repository. Only frame 0's collections are
		/// bound to the panes at once; the other frames are shown when clicked.
		/// </summary>
		private void RemoteTargetCallStackNew(ISledCallStackType cs)
		{
			lock (m_callStackLock)
			{
				SledCallStackListType callStack = m_projectCallStackCollection.MasterCollection.RootDomObject.CreateInterface<SledCallStackListType>();
				callStack.CallStack.Add(cs);

				// Note: the locals and upvalues collections are indexed by call stack level, so this
				//	assumes the call stack entries arrive in order and a proper index is established 
				//	in the "callstack" collection.
				DomCollection locals = new DomCollection(new Uri(SledShared.ProjectDirectory + @"\locals" + cs.Level + ".xml"),
														 new XmlQualifiedName("SledLuaVarLocals", SledShared.SledXmlNamespace),
														 "name");
				SledLuaVarLocalListType sledLuaLocals = (SledLuaVarLocalListType)locals.RootDomObject.CreateInterface<SledLuaVarLocalListType>();
				sledLuaLocals.Name = SledShared.ProjectName + " Lua Locals" + cs.Level;
				SledDomLightLuaVarContext lightLuaVarContext = new SledDomLightLuaVarContext(locals);
				m_projectLocalsCollection.Add(lightLuaVarContext);
				if (cs.Level == 0)
					m_projectLocals.Bind(m_projectLocalsCollection[0]);
				// Hooking the frame's collection here lets edits to that frame's locals reach
				// SledCollection_AttributeChanged.
				m_projectLocalsCollection[cs.Level].MasterCollection.AttributeChanged += new EventHandler<AttributeEventArgs>(LocalCollection_AttributeChanged);
				SledShared.ProjectRepository.Add(m_projectLocalsCollection[cs.Level].MasterCollection);

				DomCollection upvals = new DomCollection(new Uri(SledShared.ProjectDirectory + @"\upvalues" + cs.Level + ".xml"),
														 new XmlQualifiedName("SledLuaVarUpvalues", SledShared.SledXmlNamespace),
														 "name");
				SledLuaVarUpvalueListType sledLuaUpvalues = (SledLuaVarUpvalueListType)upvals.RootDomObject.CreateInterface<SledLuaVarUpvalueListType>();
				sledLuaUpvalues.Name = SledShared.ProjectName + " Lua Upvals" + cs.Level;
				SledDomLightLuaVarContext lightLuaVarContext2 = new SledDomLightLuaVarContext(upvals);
				m_projectUpvalsCollection.Add(lightLuaVarContext2);
				if (cs.Level == 0)
					m_projectUpvals.Bind(m_projectUpvalsCollection[0]);
				m_projectUpvalsCollection[cs.Level].MasterCollection.AttributeChanged += new EventHandler<AttributeEventArgs>(UpvalueCollection_AttributeChanged);
				SledShared.ProjectRepository.Add(m_projectUpvalsCollection[cs.Level].MasterCollection);
			}
		}

		/// <summary>
		/// Clears the call stack and removes every frame's locals and upvalue contexts from the
		/// repository, leaving empty lists. Sorting is turned on for both panes here.
		/// </summary>
		private void RemoteTargetCallStackClear()
		{
			m_projectCallStack.Bind((DomEditorContext)null);
			m_projectCallStackCollection.RemoveAllItems();
			m_projectCallStack.Bind(m_projectCallStackCollection);

			m_projectLocals.AllowSorting = true;
			// Zero out any DomEditorContext data before binding to a new 
			//	DomEditorContext. This is because Clear() does not clear meta.
			m_projectLocals.Bind((DomEditorContext)null);
			foreach (SledDomLightLuaVarContext localsContext in m_projectLocalsCollection)
				SledShared.ProjectRepository.Remove(localsContext.MasterCollection);
			m_projectLocalsCollection.Clear();
			m_projectLocalsCollection = null;
			m_projectLocalsCollection = new List<SledDomLightLuaVarContext>();

			m_projectUpvals.AllowSorting = true;
			// Zero out any DomEditorContext data before binding to a new 
			//	DomEditorContext. This is because Clear() does not clear meta.
			m_projectUpvals.Bind((DomEditorContext)null);
			foreach (SledDomLightLuaVarContext upvalsContext in m_projectUpvalsCollection)
				SledShared.ProjectRepository.Remove(upvalsContext.MasterCollection);
			m_projectUpvalsCollection.Clear();
			m_projectUpvalsCollection = null;
			m_projectUpvalsCollection = new List<SledDomLightLuaVarContext>();
		}

		/// <summary>
		/// Inserts a local into its frame's collection under m_callStackLock; a local whose Level
		/// has no frame collection yet is dropped. Before inserting, it takes any pending watch
		/// slot and applies the local filters. Insert gets false for level 0 and true for deeper
		/// levels.
		/// </summary>
		private void RemoteTargetCallStackLocal(SledLuaVarLocalType local)
		{
			lock (m_callStackLock)
			{
				int callStackSize = m_projectLocalsCollection.Count;
				if (callStackSize > local.Level)
				{
					if (m_watchedLocalsTempList.ContainsKey(local.UniqueName))
						m_watchedLocalsTempList[local.UniqueName] = local;

					local.NodeVisible = true;
					if (SledLuaLocalVariableFilterState.LocalFilterTypes[SledLuaUtil.LuaTypeStringToInt(local.What)])
						local.NodeVisible = false;
					else if (VarNameFiltered(local.Name, SledLuaLocalVariableFilterState.LocalFilterNames))
						local.NodeVisible = false;

					m_projectLocalsCollection[local.Level].Insert(local.InternalObject, (local.Level == 0 ? false : true));
				}
			}
		}

		/// <summary>
		/// Same as RemoteTargetCallStackLocal, for upvalues and the upvalue filters.
		/// </summary>
		private void RemoteTargetCallStackUpvalue(SledLuaVarUpvalueType upvalue)
		{
			lock (m_callStackLock)
			{
				int callStackSize = m_projectUpvalsCollection.Count;
				if (callStackSize > upvalue.Level)
				{
					if (m_watchedUpvaluesTempList.ContainsKey(upvalue.UniqueName))
						m_watchedUpvaluesTempList[upvalue.UniqueName] = upvalue;

					upvalue.NodeVisible = true;
					if (SledLuaUpvalueVariableFilterState.LocalFilterTypes[SledLuaUtil.LuaTypeStringToInt(upvalue.What)])
						upvalue.NodeVisible = false;
					else if (VarNameFiltered(upvalue.Name, SledLuaUpvalueVariableFilterState.LocalFilterNames))
						upvalue.NodeVisible = false;

					m_projectUpvalsCollection[upvalue.Level].Insert(upvalue.InternalObject, (upvalue.Level == 0 ? false : true));
				}
			}
		}

		/// <summary>
		/// Starts a new profile by emptying both the profile info and function call lists, each
		/// with its pane unbound during the clear. Bind is called again even when the collection is
		/// null.
		/// </summary>
		private void RemoteTargetProfileInfoNew()
		{
			// Zero out any DomEditorContext data before binding to a new 
			//	DomEditorContext. This is because Clear() does not clear meta.
			m_projectProfileInfo.Bind((DomEditorContext)null);
			if (m_projectProfileInfoCollection != null)
			{
				SledProfileInfoListType profile = m_projectProfileInfoCollection.MasterCollection.RootDomObject.CreateInterface<SledProfileInfoListType>();
				profile.ProfileInfo.Clear();
			}
			m_projectProfileInfo.Bind(m_projectProfileInfoCollection);

			// Zero out any DomEditorContext data before binding to a new 
			//	DomEditorContext. This is because Clear() does not clear meta.
			m_projectProfileFuncCalls.Bind((DomEditorContext)null);
			if (m_projectProfileFuncCallsCollection != null)
			{
				SledProfileInfoListType profile = m_projectProfileFuncCallsCollection.MasterCollection.RootDomObject.CreateInterface<SledProfileInfoListType>();
				profile.ProfileInfo.Clear();
			}
			m_projectProfileFuncCalls.Bind(m_projectProfileFuncCallsCollection);
		}

		private void RemoteTargetProfileInfoAdd(SledProfileInfoType info)
		{
			if (m_projectProfileInfoCollection != null)
			{
				SledProfileInfoListType profile = m_projectProfileInfoCollection.MasterCollection.RootDomObject.CreateInterface<SledProfileInfoListType>();
				profile.ProfileInfo.Add(info);
			}
		}

		/// <summary>
		/// Keys the node by call count and function, so 12 calls of update gives 12:update; NodeTag
		/// also holds the count.
		/// </summary>
		private void RemoteTargetProfileFuncCallAdd(SledProfileInfoType info)
		{
			info.NodeUniqueName = info.NumCalls + ":" + info.Function;
			info.NodeVisible = true;
			info.NodeTag = info.NumCalls;

			m_projectProfileFuncCalls.Insert(info.InternalObject);
		}

		private void RemoteTargetMemoryTraceNew()
		{
		}

		private void RemoteTargetMemoryTraceAdd(SledMemoryTraceType memoryTrace)
		{
			if (m_projectMemoryTraceCollection != null)
			{
				SledMemoryTraceListType traceList = m_projectMemoryTraceCollection.MasterCollection.RootDomObject.CreateInterface<SledMemoryTraceListType>();
				traceList.MemoryTrace.Add(memoryTrace);
			}
		}

		private void RemoteTargetMemoryTraceFinished()
		{
		}

		/// <summary>
		/// Reparses the project's files for variable occurrences, unless there is no active
		/// project, the project is empty, or a parse is already running. The stored results are
		/// replaced only when the parser reports success, so a failed parse keeps the previous
		/// ones.
		/// </summary>
		private void ParseVariables(bool bVerbose)
		{
			if (!m_mainApp.IsProjectActive())
				return;
			if (m_mainApp.IsProjectEmpty())
				return;
			if (SledLuaVariableParserState.Running)
				return;

			using (SledLuaVariableParser parser = new SledLuaVariableParser(
				SledLuaVersion.v511,
				m_mainApp.Project_GetFiles(),
				bVerbose))
			{
				if (SledLuaVariableParserState.LastRunSuccessfull)
				{
					m_parsedGlobals.Clear();
					m_parsedLocals.Clear();
					m_parsedUpvals.Clear();
					for (int i = 0; i < parser.Globals.Count; i++)
						m_parsedGlobals.Add(parser.Globals[i].Name, parser.Globals[i]);
					for (int i = 0; i < parser.Locals.Count; i++)
						m_parsedLocals.Add(parser.Locals[i].Name, parser.Locals[i]);
					for (int i = 0; i < parser.Upvalues.Count; i++)
						m_parsedUpvals.Add(parser.Upvalues[i].Name, parser.Upvalues[i]);
				}
			}
		}

		/// <summary>
		/// Saves open documents and, in verbose mode, clears the output before the checker is
		/// created on the project file list. The checker is created and disposed in place, and no
		/// result is read here.
		/// </summary>
		private void CheckSyntax(bool bVerbose)
		{
			if (!m_mainApp.IsProjectActive())
				return;
			if (m_mainApp.IsProjectEmpty())
				return;

			m_mainApp.Project_SaveOpenDocuments();
			if (bVerbose)
				OutDevice.Clear();

			using (SledLuaSyntaxChecker checker = new SledLuaSyntaxChecker(
				SledLuaVersion.v511,
				m_mainApp.Project_GetFiles(),
				bVerbose))
			{
			}
		}

		/// <summary>
		/// Re-evaluates NodeVisible for every global and its child nodes against the current local
		/// filters, with the pane unbound meanwhile.
		/// </summary>
		private void ReFilterGlobals()
		{
			if (m_projectGlobalsCollection == null)
				return;

			// Zero out any DomEditorContext data before binding to a new 
			//	DomEditorContext. This is because Clear() does not clear meta.
			m_projectGlobals.Bind((DomEditorContext)null);
			foreach (DomObject domObject in m_projectGlobalsCollection.MasterCollection.RootDomObject.Children)
				ReFilterGlobalsInternal(domObject);
			m_projectGlobals.Bind(m_projectGlobalsCollection);
		}

		/// <summary>
		/// A child that is not a global returns here, so the recursion does not go below it. The
		/// type filter is checked first and the name filter second; a node hidden by either stays
		/// hidden.
		/// </summary>
		private void ReFilterGlobalsInternal(DomObject domObject)
		{
			if (!domObject.CanCreateInterface<SledLuaVarGlobalType>())
				return;

			SledLuaVarGlobalType luaGlobal = domObject.CreateInterface<SledLuaVarGlobalType>();
			luaGlobal.NodeVisible = true;
			if (SledLuaGlobalVariableFilterState.LocalFilterTypes[SledLuaUtil.LuaTypeStringToInt(luaGlobal.What)])
				luaGlobal.NodeVisible = false;
			else if (VarNameFiltered(luaGlobal.Name, SledLuaGlobalVariableFilterState.LocalFilterNames))
				luaGlobal.NodeVisible = false;

			if (domObject.HasChildren)
				foreach (DomObject domGlobalLocation in domObject.Children)
					ReFilterGlobalsInternal(domGlobalLocation);
		}

		/// <summary>
		/// Re-filters every frame's locals, then rebinds the pane to frame 0, whichever frame was
		/// shown before. Returns early when there are no frames.
		/// </summary>
		private void ReFilterLocals()
		{
			if (m_projectLocalsCollection == null)
				return;
			if (m_projectLocalsCollection.Count <= 0)
				return;

			// Zero out any DomEditorContext data before binding to a new 
			//	DomEditorContext. This is because Clear() does not clear meta.
			m_projectLocals.Bind((DomEditorContext)null);
			foreach (SledDomLightLuaVarContext locals in m_projectLocalsCollection)
				foreach (DomObject domObject in locals.MasterCollection.RootDomObject.Children)
					ReFilterLocalsInternal(domObject);
			m_projectLocals.Bind(m_projectLocalsCollection[0]);
		}

		/// <summary>
		/// Same visibility rules as ReFilterGlobalsInternal, using the locals filter state.
		/// </summary>
		private void ReFilterLocalsInternal(DomObject domObject)
		{
			if (!domObject.CanCreateInterface<SledLuaVarLocalType>())
				return;

			SledLuaVarLocalType luaLocal = domObject.CreateInterface<SledLuaVarLocalType>();
			luaLocal.NodeVisible = true;
			if (SledLuaLocalVariableFilterState.LocalFilterTypes[SledLuaUtil.LuaTypeStringToInt(luaLocal.What)])
				luaLocal.NodeVisible = false;
			else if (VarNameFiltered(luaLocal.Name, SledLuaLocalVariableFilterState.LocalFilterNames))
				luaLocal.NodeVisible = false;

			if (domObject.HasChildren)
				foreach (DomObject domLocalLocation in domObject.Children)
					ReFilterLocalsInternal(domLocalLocation);
		}

		/// <summary>
		/// Same as ReFilterLocals for upvalues; the pane is also rebound to frame 0 afterwards.
		/// </summary>
		private void ReFilterUpvalues()
		{
			if (m_projectUpvalsCollection == null)
				return;
			if (m_projectUpvalsCollection.Count <= 0)
				return;

			// Zero out any DomEditorContext data before binding to a new 
			//	DomEditorContext. This is because Clear() does not clear meta.
			m_projectUpvals.Bind((DomEditorContext)null);
			foreach (SledDomLightLuaVarContext upvals in m_projectUpvalsCollection)
				foreach (DomObject domObject in upvals.MasterCollection.RootDomObject.Children)
					ReFilterUpvaluesInternal(domObject);
			m_projectUpvals.Bind(m_projectUpvalsCollection[0]);
		}

		/// <summary>
		/// Same visibility rules as ReFilterGlobalsInternal, using the upvalue filter state.
		/// </summary>
		private void ReFilterUpvaluesInternal(DomObject domObject)
		{
			if (!domObject.CanCreateInterface<SledLuaVarUpvalueType>())
				return;

			SledLuaVarUpvalueType luaUpvalue = domObject.CreateInterface<SledLuaVarUpvalueType>();
			luaUpvalue.NodeVisible = true;
			if (SledLuaUpvalueVariableFilterState.LocalFilterTypes[SledLuaUtil.LuaTypeStringToInt(luaUpvalue.What)])
				luaUpvalue.NodeVisible = false;
			else if (VarNameFiltered(luaUpvalue.Name, SledLuaUpvalueVariableFilterState.LocalFilterNames))
				luaUpvalue.NodeVisible = false;

			if (domObject.HasChildren)
				foreach (DomObject domUpvalueLocation in domObject.Children)
					ReFilterUpvaluesInternal(domUpvalueLocation);
		}

		/// <summary>
		/// Registers the File/New/Lua command, the Lua menu and its six commands, all handled by
		/// this plugin through CanDoCommand and DoCommand.
		/// </summary>
		private void RegisterCommands()
		{
			m_commandService.RegisterCommand(SledLuaCommand.FileNewLua, StandardMenu.File, StandardCommandGroup.File,
												"File/New/Lua", "Create a new Lua file", Keys.None, "Sled.icons.file_new_lua.png", CommandVisibility.Menu, this);

			m_commandService.RegisterMenu(SledLuaMenu.Lua, "&Lua", "Lua Plugin Options" );
			m_commandService.RegisterCommand(SledLuaCommand.LuaSyntaxCheck, SledLuaMenu.Lua, SledLuaCommandGroup.Lua,
											 "Syntax Check", "Checks scripts for syntax errors", Keys.None, "Sled.icons.project_check_scripts.png", CommandVisibility.ToolBar | CommandVisibility.Menu, this);
			m_commandService.RegisterCommand(SledLuaCommand.LuaGlobalVariableFilter, SledLuaMenu.Lua, SledLuaCommandGroup.Lua,
											 "Filter Global Variables", "Filter global variables", Keys.None, null, CommandVisibility.Menu, this);
			m_commandService.RegisterCommand(SledLuaCommand.LuaLocalVariableFilter, SledLuaMenu.Lua, SledLuaCommandGroup.Lua,
											 "Filter Local Variables", "Filter local variables", Keys.None, null, CommandVisibility.Menu, this);
			m_commandService.RegisterCommand(SledLuaCommand.LuaUpvalueVariableFilter, SledLuaMenu.Lua, SledLuaCommandGroup.Lua,
											 "Filter Upvalue Variables", "Filter upvalue variables", Keys.None, null, CommandVisibility.Menu, this);
			m_commandService.RegisterCommand(SledLuaCommand.LuaProfilerToggle, SledLuaMenu.Lua, SledLuaCommandGroup.Lua,
											 "Toggle Lua Profiler", "Toggles the Lua profiler on/off", Keys.None, null, CommandVisibility.ToolBar | CommandVisibility.Menu, this);
			m_commandService.RegisterCommand(SledLuaCommand.LuaMemoryTraceToggle, SledLuaMenu.Lua, SledLuaCommandGroup.Lua,
											 "Toggle Lua Memory Tracer", "Toggles the Lua memory tracer on/off", Keys.None, null, CommandVisibility.ToolBar | CommandVisibility.Menu, this);
		}

		/// <summary>
		/// Sends a pane edit to the target as an update command, or restores the old value. It
		/// rejects the edit when the target does not allow changes, when the node is not a global,
		/// local or upvalue, when the type cannot be modified, or when the new value does not suit
		/// the type.
		/// </summary>
		private void SledCollection_AttributeChanged(object sender, AttributeEventArgs e)
		{
			// Set only during UndoAttributeChange; returning here stops the restoring write from
			// being treated as a new edit.
			if (m_bUndoingAttribute)
				return;

			if (!SledTargetConnection.CanModifyVariables)
			{
				OutDevice.OutLine(MessageType.Out, "Debug: Cannot modify Lua globals/locals/upvalues at this time!");
				UndoAttributeChange(sender, e);
				return;
			}
			if (e.DomObject == null)
				return;
			SledLuaVariable modifyVariable = null;

			try
			{
				if (e.DomObject.Type == SledLuaVarGlobalType.Type)
				{
					SledLuaVarGlobalType Global = e.DomObject.CreateInterface<SledLuaVarGlobalType>();
					modifyVariable = new SledLuaVariable();
					modifyVariable.What = 'g';
					modifyVariable.Name = Global.Name;
					modifyVariable.Type = SledLuaUtil.LuaTypeStringToInt(Global.What);
					modifyVariable.Value = Global.Value;
					modifyVariable.KeyType = Global.KeyType;
				}
				else if (e.DomObject.Type == SledLuaVarLocalType.Type)
				{
					SledLuaVarLocalType Local = e.DomObject.CreateInterface<SledLuaVarLocalType>();
					modifyVariable = new SledLuaVariable();
					modifyVariable.What = 'l';
					modifyVariable.Name = Local.Name;
					modifyVariable.Type = SledLuaUtil.LuaTypeStringToInt(Local.What);
					modifyVariable.Value = Local.Value;
					modifyVariable.Level = Local.Level;
					modifyVariable.Index = Local.Index;
					modifyVariable.KeyType = Local.KeyType;
				}
				else if (e.DomObject.Type == SledLuaVarUpvalueType.Type)
				{
					SledLuaVarUpvalueType Upvalue = e.DomObject.CreateInterface<SledLuaVarUpvalueType>();
					modifyVariable = new SledLuaVariable();
					modifyVariable.What = 'u';
					modifyVariable.Name = Upvalue.Name;
					modifyVariable.Type = SledLuaUtil.LuaTypeStringToInt(Upvalue.What);
					modifyVariable.Value = Upvalue.Value;
					modifyVariable.Level = Upvalue.Level;
					modifyVariable.Index = Upvalue.Index;
					modifyVariable.KeyType = Upvalue.KeyType;
				}
			}
			catch
			{
				// Reading the node's fields threw, so the edit is rolled back.
				OutDevice.OutLine(MessageType.Out, "Debug: Unknown variable type or variable out of scope.");
				UndoAttributeChange(sender, e);
				return;
			}

			// Reached when the edited node is of any other type; the change is undone.
			if (modifyVariable == null)
			{
				UndoAttributeChange(sender, e);
				return;
			}
			if (!SledLuaVariable.CanModifyVariableType(SledLuaUtil.IntToLuaType(modifyVariable.Type)))
			{
				OutDevice.OutLine(MessageType.Out, "Debug: No support for modifying " + SledLuaUtil.LuaTypeIntToString(modifyVariable.Type) + "'s");
				UndoAttributeChange(sender, e);
				return;
			}

			// check sanity of modification
			switch (modifyVariable.Type)
			{
				case (int)LuaType.LUA_TBOOLEAN:
					{
						// Accepts true, false, 1 or 0 in any case. true and false are rewritten as
						// 1 and 0, while 1 and 0 leave the value read from the node as it is;
						// anything else is undone.
						string newBool = e.NewValue.ToString().ToLower();
						if (newBool == "true")
							modifyVariable.Value = "1";
						else if (newBool == "false")
							modifyVariable.Value = "0";
						else if (newBool != "1" && newBool != "0")
						{
							OutDevice.OutLine(MessageType.Out, @"Debug: Invalid value " + e.NewValue + " for type LUA_TBOOLEAN. Must be true/false/1/0");
							UndoAttributeChange(sender, e);
							return;
						}
					}
					break;

				case (int)LuaType.LUA_TNUMBER:
					{
						// Numbers must parse as a 32-bit integer, so 3.5 or 1e3 is rejected and
						// undone.
						int integer;
						if (!Int32.TryParse(e.NewValue.ToString(), out integer))
						{
							OutDevice.OutLine(MessageType.Out, @"Debug: Invalid value " + e.NewValue + " for type LUA_TNUMBER. Must be an integer");
							UndoAttributeChange(sender, e);
							return;
						}
					}
					break;
			}

			// A dotted name such as t.x edits a table field. The part before the first dot becomes
			// the variable name, its key type must be modifiable, and each later segment becomes
			// one key entry.
			int dot = modifyVariable.Name.IndexOf('.');
			if (dot != -1)
			{
				string szFullVarName = modifyVariable.Name;

				modifyVariable.Table = true;
				modifyVariable.Name = szFullVarName.Substring(0, dot);

				DomObject nameFound = null;
				switch (modifyVariable.What)
				{
					case 'g':
						if (m_projectGlobalsCollection != null)
							nameFound = m_projectGlobalsCollection.FindItemByAttribute("name", modifyVariable.Name);
						break;
					case 'l':
						if (m_projectLocalsCollection != null && m_projectLocalsCollection.Count > modifyVariable.Level)
							nameFound = m_projectLocalsCollection[modifyVariable.Level].FindItemByAttribute("name", modifyVariable.Name);
						break;
					case 'u':
						if (m_projectUpvalsCollection != null && m_projectUpvalsCollection.Count > modifyVariable.Level)
							nameFound = m_projectUpvalsCollection[modifyVariable.Level].FindItemByAttribute("name", modifyVariable.Name);
						break;
				}

				if (nameFound == null)
				{
					OutDevice.OutLine(MessageType.Debug, "Debug: Cannot modify " + szFullVarName);
					UndoAttributeChange(sender, e);
					return;
				}
				if (nameFound.Type == SledLuaVarGlobalType.Type)
					modifyVariable.KeyType = nameFound.CreateInterface<SledLuaVarGlobalType>().KeyType;
				else if (nameFound.Type == SledLuaVarLocalType.Type)
					modifyVariable.KeyType = nameFound.CreateInterface<SledLuaVarLocalType>().KeyType;
				else if (nameFound.Type == SledLuaVarUpvalueType.Type)
					modifyVariable.KeyType = nameFound.CreateInterface<SledLuaVarUpvalueType>().KeyType;

				if (!SledLuaVariable.CanModifyVariableType(SledLuaUtil.IntToLuaType(modifyVariable.KeyType)))
				{
					OutDevice.OutLine(MessageType.Out, "Debug: Cannot modify " + szFullVarName);
					UndoAttributeChange(sender, e);
					return;
				}

				// Walks one dot at a time. For t.a.b, the first pass looks up node t.a with key a
				// and the second looks up t.a.b with key b. Each looked-up node supplies that
				// step's key type, and a missing node or an unmodifiable type undoes the edit.
				while (dot != -1)
				{
					int lastDot = dot;
					dot = szFullVarName.IndexOf('.', lastDot + 1);
					string keyValueName = szFullVarName.Substring(lastDot + 1, (dot != -1 ? dot - lastDot - 1 : (szFullVarName.Length - lastDot - 1)));
					string currentDotVarName = szFullVarName.Substring(0, (dot != -1 ? dot : szFullVarName.Length));

					DomObject currentDotVar = null;
					switch (modifyVariable.What)
					{
						case 'g':
							if (m_projectGlobalsCollection != null)
								currentDotVar = m_projectGlobalsCollection.FindItemByAttribute("name", currentDotVarName);
							break;
						case 'l':
							if (m_projectLocalsCollection != null && m_projectLocalsCollection.Count > modifyVariable.Level)
								currentDotVar = m_projectLocalsCollection[modifyVariable.Level].FindItemByAttribute("name", currentDotVarName);
							break;
						case 'u':
							if (m_projectUpvalsCollection != null && m_projectUpvalsCollection.Count > modifyVariable.Level)
								currentDotVar = m_projectUpvalsCollection[modifyVariable.Level].FindItemByAttribute("name", currentDotVarName);
							break;
					}

					if (currentDotVar == null)
					{
						OutDevice.OutLine(MessageType.Out, "Debug: Cannot modify " + szFullVarName);
						UndoAttributeChange(sender, e);
						return;
					}

					LuaType kvType = LuaType.LUA_TNONE;
					if (currentDotVar.Type == SledLuaVarGlobalType.Type)
						kvType = SledLuaUtil.IntToLuaType(currentDotVar.CreateInterface<SledLuaVarGlobalType>().KeyType);
					else if (currentDotVar.Type == SledLuaVarLocalType.Type)
						kvType = SledLuaUtil.IntToLuaType(currentDotVar.CreateInterface<SledLuaVarLocalType>().KeyType);
					else if (currentDotVar.Type == SledLuaVarUpvalueType.Type)
						kvType = SledLuaUtil.IntToLuaType(currentDotVar.CreateInterface<SledLuaVarUpvalueType>().KeyType);

					if (!SledLuaVariable.CanModifyVariableType(kvType))
					{
						OutDevice.OutLine(MessageType.Out, "Debug: Cannot modify " + szFullVarName);
						UndoAttributeChange(sender, e);
						return;
					}

					SledLuaVariableKV kv = new SledLuaVariableKV();
					kv.Name = keyValueName;
					kv.Type = (int)kvType;
					modifyVariable.KeyValues.Add(kv);
				}
			}

			// Command layout: {update:what:name,keytype,type, then level,index, for locals and
			// upvalues, then either 1,count followed by key,type pairs for a table field or 0, and
			// finally the value}. A level 2 local n at index 3 set to 7 gives
			// {update:l:n,K,T,2,3,0,7}, where K and T are its key type and type numbers.
			System.Text.StringBuilder cmd = new System.Text.StringBuilder();
			cmd.Append("{update:");
			cmd.Append(modifyVariable.What);
			cmd.Append(':');
			cmd.Append(modifyVariable.Name);
			cmd.Append(',');
			cmd.Append(modifyVariable.KeyType);
			cmd.Append(',');
			cmd.Append(modifyVariable.Type);
			cmd.Append(',');
			switch (modifyVariable.What)
			{
				case 'l':
					cmd.Append(modifyVariable.Level);
					cmd.Append(',');
					cmd.Append(modifyVariable.Index);
					cmd.Append(',');
					break;
				case 'u':
					cmd.Append(modifyVariable.Level);
					cmd.Append(',');
					cmd.Append(modifyVariable.Index);
					cmd.Append(',');
					break;
			}
			if (modifyVariable.Table)
			{
				cmd.Append('1');
				cmd.Append(',');
				cmd.Append(modifyVariable.KeyValues.Count);
				cmd.Append(',');
				foreach (SledLuaVariableKV kv in modifyVariable.KeyValues)
				{
					cmd.Append(kv.Name);
					cmd.Append(',');
					cmd.Append(kv.Type);
					cmd.Append(',');
				}
			}
			else
			{
				cmd.Append('0');
				cmd.Append(',');
			}
			cmd.Append(modifyVariable.Value);
			cmd.Append('}');

			OutDevice.OutLine(MessageType.Debug, "Debug: Modification sent");
			SledTargetConnection.SendString(cmd.ToString());
		}

		/// <summary>
		/// Writes the old value back with m_bUndoingAttribute set, so the AttributeChanged event it
		/// raises is ignored.
		/// </summary>
		private void UndoAttributeChange(object sender, AttributeEventArgs e)
		{
			m_bUndoingAttribute = true;
			e.DomObject.SetAttribute(e.MetaAttribute, e.OldValue);
			m_bUndoingAttribute = false;
		}

		/// <summary>
		/// Sends the toggle command and flips the local flag and status text; the target's actual
		/// state is never queried.
		/// </summary>
		private void ToggleProfiler()
		{
			SledTargetConnection.SendString("{profiler}");

			if (m_bProfilerRunning)
				m_profileInfoStatus.Text = "Profiler: OFF";
			else
				m_profileInfoStatus.Text = "Profiler: ON";

			m_bProfilerRunning = !m_bProfilerRunning;
		}

		/// <summary>
		/// Sends the toggle command first. Turning the tracer on also clears the trace list, marks
		/// it dirty and resets the order counter to 1; turning it off only updates the status.
		/// </summary>
		private void ToggleMemoryTracer()
		{
			SledTargetConnection.SendString("{memorytrace}");

			if (m_bMemoryTracerRunning)
				m_memoryTraceStatus.Text = "Memory Tracer: OFF";
			else
			{
				// Zero out any DomEditorContext data before binding to a new DomEditorContext.  
				m_projectMemoryTrace.Bind((DomEditorContext)null);
				if (m_projectMemoryTraceCollection != null)
				{
					SledMemoryTraceListType memoryTrace = m_projectMemoryTraceCollection.MasterCollection.RootDomObject.CreateInterface<SledMemoryTraceListType>();
					memoryTrace.MemoryTrace.Clear();
					m_projectMemoryTraceCollection.Dirty = true;
				}
				m_projectMemoryTrace.Bind(m_projectMemoryTraceCollection);
				SledMemoryTraceType.s_numMemTrace = 1;

				m_memoryTraceStatus.Text = "Memory Tracer: ON";
			}

			m_bMemoryTracerRunning = !m_bMemoryTracerRunning;
		}

		/// <summary>
		/// Sends {filterc:c} first, then the type filters of globals, locals and upvalues, then
		/// their name patterns, in that order.
		/// </summary>
		private void SendNetVarFilterState()
		{
			OutDevice.OutLine(MessageType.Debug, "Lua: Sending updated variable network filter state");
			SledTargetConnection.SendString("{filterc:c}");
			SendNetVarFilterTypesInternal(SledLuaGlobalVariableFilterState.NetFilterTypes, 'g');
			SendNetVarFilterTypesInternal(SledLuaLocalVariableFilterState.NetFilterTypes, 'l');
			SendNetVarFilterTypesInternal(SledLuaUpvalueVariableFilterState.NetFilterTypes, 'u');
			SendNetVarFilterNamesInternal(SledLuaGlobalVariableFilterState.NetFilterNames, 'g');
			SendNetVarFilterNamesInternal(SledLuaLocalVariableFilterState.NetFilterNames, 'l');
			SendNetVarFilterNamesInternal(SledLuaUpvalueVariableFilterState.NetFilterNames, 'u');
		}

		/// <summary>
		/// Sends nothing when no type is flagged. Otherwise it lists the flagged indices: for
		/// locals with indices 1 and 3 set, it sends {filtert:l,1,3}.
		/// </summary>
		private void SendNetVarFilterTypesInternal(bool[] bFilterTypes, char chWhat)
		{
			bool bSendit = false;
			for (int i = 0; i < bFilterTypes.Length && !bSendit; i++)
			{
				if (bFilterTypes[i])
					bSendit = true;
			}

			if (bSendit)
			{
				System.Text.StringBuilder cmd = new System.Text.StringBuilder();
				cmd.Append("{filtert:" + chWhat + ",");

				bool bFirst = true;
				for (int i = 0; i < bFilterTypes.Length; i++)
				{
					if (bFilterTypes[i])
					{
						if (!bFirst)
							cmd.Append(',');
						cmd.Append(i);

						if (bFirst)
							bFirst = false;
					}
				}

				cmd.Append("}");

				SledTargetConnection.SendString(cmd.ToString());
			}
		}

		/// <summary>
		/// Sends one command per pattern with these fields: a leading '*' flag, a trailing '*'
		/// flag, the count of non-wildcard characters, the number of literal pieces, then the
		/// pieces. For *foo* that is {filtern:g,1,1,3,1,foo,}, and a plain name bar gives
		/// {filtern:g,0,0,3,1,bar,}.
		/// </summary>
		private void SendNetVarFilterNamesInternal(List<string> lstNames, char chWhat)
		{
			if (lstNames.Count > 0)
			{
				foreach (string name in lstNames)
				{
					int[] indices = SledUtil.IndicesOf(name, '*');
					string[] patterns = name.Split(m_chPatternSep, StringSplitOptions.RemoveEmptyEntries);

					System.Text.StringBuilder cmd = new System.Text.StringBuilder();
					cmd.Append("{filtern:" + chWhat + ",");

					if (indices.Length > 0)
					{
						if (indices[0] == 0)
							cmd.Append("1,");
						else
							cmd.Append("0,");
						if (indices[indices.Length - 1] == name.Length - 1)
							cmd.Append("1,");
						else
							cmd.Append("0,");
					}
					else
						cmd.Append("0,0,");

					cmd.Append(name.Length - indices.Length);
					cmd.Append(',');
					cmd.Append(patterns.Length);
					cmd.Append(',');
					foreach (string pattern in patterns)
					{
						cmd.Append(pattern);
						cmd.Append(',');
					}

					cmd.Append("}");

					SledTargetConnection.SendString(cmd.ToString());
				}
			}
		}

		/// <summary>
		/// Restores watches from the project's saved names. Names are split on ':', and only
		/// entries whose first part is Lua are used; the second part G, L or U picks the kind, so
		/// Lua:G:score becomes a global placeholder. The flag keeps the add calls from changing
		/// m_project.Watches while this loop enumerates it.
		/// </summary>
		private void LoadSavedWatches()
		{
			if (m_project == null)
				return;

			m_bLoadingWatches = true;
			foreach (ISledProjectFilesWatchType watches in m_project.Watches)
			{
				string[] temp = watches.Name.Split(new char[] { ':' });
				if (temp[0] != "Lua")
					continue;

				if (temp[1] == "G")
					LuaWatch_AddGlobal(watches.Name, null);
				else if (temp[1] == "L")
					LuaWatch_AddLocal(watches.Name, null);
				else if (temp[1] == "U")
					LuaWatch_AddUpvalue(watches.Name, null);
			}
			m_bLoadingWatches = false;
		}

		/// <summary>
		/// Appends the name to the project's watch list unless watches are loading, no project is
		/// open, or the name is already present, so repeated adds of one name leave one entry.
		/// </summary>
		private void AddWatchToProject(string szName)
		{
			if (m_bLoadingWatches)
				return;
			if (m_project == null)
				return;

			bool bFound = false;
			foreach (ISledProjectFilesWatchType watch in m_project.Watches)
			{
				if (watch.Name == szName)
				{
					bFound = true;
					break;
				}
			}

			if (!bFound)
			{
				SledProjectFilesWatchType sledWatch = new DomObject(SledProjectFilesWatchType.Type).CreateInterface<SledProjectFilesWatchType>();
				sledWatch.Name = szName;
				m_project.Watches.Add(sledWatch);
			}
		}

		/// <summary>
		/// Removes the first project watch with exactly this name; does nothing while loading or
		/// when no project is open.
		/// </summary>
		private void RemoveWatchFromProject(string szName)
		{
			if (m_bLoadingWatches)
				return;
			if (m_project == null)
				return;

			ISledProjectFilesWatchType watchToRemove = null;
			foreach (ISledProjectFilesWatchType watch in m_project.Watches)
			{
				if (watch.Name == szName)
				{
					watchToRemove = watch;
					break;
				}
			}

			if (watchToRemove != null)
				m_project.Watches.Remove(watchToRemove);
		}

		/// <summary>
		/// Returns true if the name matches any filter. A filter without '*' must equal the name
		/// exactly. With wildcards, the literal pieces must appear in order; without a leading '*'
		/// the first piece must start the name, and without a trailing '*' the last piece must end
		/// it.
		/// </summary>
		private bool VarNameFiltered(string name, List<string> lstFilteredNames)
		{
			if (lstFilteredNames.Count <= 0)
				return false;

			foreach (string filteredName in lstFilteredNames)
			{
				int[] indices = SledUtil.IndicesOf(filteredName, '*');
				if (indices.Length > 0)
				{
					bool bStar1st = (indices[0] == 0);
					bool bStarEnd = (indices[indices.Length - 1] == filteredName.Length - 1);

					// A name shorter than the filter's literal characters cannot match; ab*cd
					// needs at least 4 characters.
					if (filteredName.Length - indices.Length > name.Length)
						continue;

					string[] patterns = filteredName.Split(m_chPatternSep, StringSplitOptions.RemoveEmptyEntries);
					// A filter made only of '*' has no pieces and is skipped.
					if (patterns.Length <= 0)
						continue;

					int startIndex = -1;
					bool bFailMatch = false;
					for (int i = 0; i < patterns.Length && !bFailMatch; i++)
					{
						// Each search starts one past the previous piece's start index. For filter
						// a*b and name axxb, a is found at 0, which meets the start rule, then b
						// at 3, which equals 4 minus 1 and meets the end rule, so the name is
						// filtered.
						startIndex = name.IndexOf(patterns[i], startIndex + 1);
						if (startIndex == -1)
							bFailMatch = true;
						else if (i == 0 && !bStar1st && startIndex != 0)
							bFailMatch = true;
						else if (i == patterns.Length - 1 && !bStarEnd && startIndex != name.Length - patterns[patterns.Length - 1].Length)
							bFailMatch = true;
					}

					if (bFailMatch)
						continue;

					return true;
				}
				else
				{
					if (name == filteredName)
						return true;
				}
			}

			return false;
		}
	}
}
