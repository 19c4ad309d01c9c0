/*
 * Holds the editor's global configuration, loaded once from an XML file into a lazily created
 * shared instance. Import loads value types first, then enums, then registers and events (both
 * resolved against those two tables), then target rigs and emotes. The getters hand out the live
 * dictionaries. GetEvents is the exception: it builds a filtered copy on each call that hides
 * internal-only events unless the running profile is INTERNAL.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Reflection;

namespace Home.Editors.RepertoireEditor.Runtime
{
	public class RepertoireConfig
	{
		private static RepertoireConfig s_instance;

		// Enums and registers that are defined within the config
		private Dictionary<string, Type> m_enums;
		private Dictionary<string, IRegister> m_registers;
		private Dictionary<string, RepertoireEvent> m_events;
		private Dictionary<string, Type> m_valueTypes;
		private RepertoireTargetRigs m_targetRigs;
		/// <summary>
		/// Stays null until Import runs.
		/// </summary>
		private RepertoireEmotes m_emotes;

		public RepertoireConfig()
		{
			m_enums = new Dictionary<string, Type>();
			m_registers = new Dictionary<string, IRegister>();
			m_events = new Dictionary<string, RepertoireEvent>();
			m_valueTypes = new Dictionary<string, Type>();
			// Target rigs are created here and filled in place by Import, while Import replaces
			// the other tables outright.
			m_targetRigs = new RepertoireTargetRigs();
		}

		public Dictionary<string, Type> GetValueTypes()
		{
			return m_valueTypes;
		}

		public Dictionary<string, RepertoireEvent> GetEvents()
		{
			// Outside the INTERNAL profile, events flagged InternalOnly are left out of the
			// returned copy.
			bool isInternal = Core.Config.Instance.Profile == Core.Config.ProfileType.INTERNAL;
			Dictionary<string, RepertoireEvent> internalEvent = new Dictionary<string, RepertoireEvent>();

			foreach(KeyValuePair<string, RepertoireEvent> kvp in m_events)
			{
				if(!kvp.Value.InternalOnly || isInternal)
				{
					internalEvent[kvp.Key] = kvp.Value;
				}
			}

			return internalEvent;
		}

		public Dictionary<string, Type> GetEnums()
		{
			return m_enums;
		}

		public RepertoireEmotes GetEmotes()
		{
			return m_emotes;
		}

		public Dictionary<string, IRegister> GetConfigDefinedRegisters()
		{
			return m_registers;
		}

		public RepertoireTargetRigs TargetRigs
		{
			get { return m_targetRigs; }
		}

		public static RepertoireConfig GetInstance()
		{
			if (s_instance == null)
			{
				// The first path is relative to the process working directory. If no file is
				// there, the same relative path is tried from the folder holding this assembly.
				string configPath ="..\\config\\RepertoireEditorV2Config.xml";

				if(!File.Exists(configPath))
				{
					// CodeBase is a file URI, so it goes through Uri to get a local path before its
					// folder is taken (the folder of "file:///x/y.dll" is "file:/x", no URI on Linux).
					string assemblyPath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
					Uri uri2 = new Uri(assemblyPath);
					string assemblyFilePath = uri2.LocalPath;

					// Try the config folder relative to the assembly location
					configPath = Path.Combine(assemblyFilePath, "..\\config\\RepertoireEditorV2Config.xml");
				}

				// s_instance is assigned before Import runs, so if Import throws, later calls
				// return this instance without loading again.
				s_instance = new RepertoireConfig();
				s_instance.Import(configPath);
			}

			return s_instance;
		}

		public void Import(string filepath)
		{
			if (!File.Exists(filepath))
			{
				throw new Exception("The file does not exist: " + filepath);
			}

			XmlDocument document = new XmlDocument();

			try
			{
				document.Load(filepath);
			}
			catch
			{
				throw new Exception("Failed to load xml " + filepath);
			}

			XmlNode root = document.SelectSingleNode("repertoire_config");

			if (root == null)
			{
				throw new Exception("Failed to find repertoire_config root node " + filepath);
			}

			// Order matters: registers and events look names up in m_valueTypes and m_enums, so
			// those two tables must be loaded first.
			m_valueTypes = RepertoireValueTypes.Import();
			m_enums = RepertoireEnums.Import(root);
			m_registers = ConfigDefinedRegisterHelper.Import(root, m_valueTypes, m_enums);
			m_events = RepertoireEvents.Import(root, m_valueTypes, m_enums);
			m_targetRigs.Import(root);
			m_emotes = RepertoireEmotes.Import(root);
		}
	}
}
