/*
 * Wraps one emote data file: its path, name, object local resource entry and parsed EmoteData,
 * plus a PluginResult that collects messages. One constructor starts fresh in-memory data for a
 * file to be written; the other reads an existing object resource. Under the GLOBAL profile, each
 * creation or successful load also ensures region "all" with the contexts standIdle, sitIdle and
 * sitOnFloor. Validate and a failed LoadEmoteData prefix their messages with the resource name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using Home.Anim.Repertoire;
using Home.Anim.Emotes;
using Home.Core;
using Home.Object;
using Home.Plugin;

namespace Home.RepertoireEditor
{
	public class EmoteResource
	{
		public string File;
		public string Name;
		public ObjectLocalResource ObjResource;
		public string Label;

		EmoteData m_emoteData;
		public PluginResult Result;
	
		RepertoireResource m_targetRepertoire;
		public RepertoireResource TargetRepertoire
		{
			get { return m_targetRepertoire; }
			set { m_targetRepertoire = value; }
		}


		public EmoteResource(string name, string file, RepertoireResource rep)
		{
			this.Name = name;
			this.File = file;
			this.m_emoteData = new EmoteData();
			this.m_targetRepertoire = rep;

			// Registered under the "emotes" type, the same type WriteObjectEmotes scans when
			// removing stale resources.
			this.ObjResource = new ObjectLocalResource(name, "emotes", file, true, null);
			this.Result = new PluginResult();

			// A read-only file only adds a warning; construction carries on.
			if (!this.CanWrite())
			{
				this.Result.Warning("The following file is read-only. Please change permissions or select a different file:\n" + this.File);
			}

			if (Config.Instance.Profile == Config.ProfileType.GLOBAL)
			{
				this.CreateGlobalEmoteData();
			}
		}

		/// <summary>
		/// Each missing piece is added and existing ones are kept, so calling this again after a
		/// reload adds nothing. With repeated names the last match is used.
		/// </summary>
		void CreateGlobalEmoteData()
		{
			EmoteRegion globalRegion = null;
			foreach (EmoteRegion er in this.m_emoteData.EmoteRegions)
			{
				if (er.Name == "all")
				{
					globalRegion = er;
				}
			}
			if (globalRegion == null)
			{
				globalRegion = new EmoteRegion();
				globalRegion.Name = "all";
				this.m_emoteData.AddEmoteRegion(globalRegion);
			}

			EmoteContext globalIdle = null;
			foreach (EmoteContext ec in globalRegion.EmoteContexts)
			{
				if (ec.Name == "standIdle")
				{
					globalIdle = ec;
				}
			}
			if (globalIdle == null)
			{
				globalIdle = new EmoteContext();
				globalIdle.Name = "standIdle";
				globalRegion.AddEmoteContext(globalIdle);
			}

			EmoteContext globalSit = null;
			foreach (EmoteContext ec in globalRegion.EmoteContexts)
			{
				if (ec.Name == "sitIdle")
				{
					globalSit = ec;
				}
			}
			if (globalSit == null)
			{
				globalSit = new EmoteContext();
				globalSit.Name = "sitIdle";
				globalRegion.AddEmoteContext(globalSit);
			}

			EmoteContext globalSitOnFloor = null;
			foreach (EmoteContext ec in globalRegion.EmoteContexts)
			{
				if (ec.Name == "sitOnFloor")
				{
					globalSitOnFloor = ec;
				}
			}
			if (globalSitOnFloor == null)
			{
				globalSitOnFloor = new EmoteContext();
				globalSitOnFloor.Name = "sitOnFloor";
				globalRegion.AddEmoteContext(globalSitOnFloor);
			}
		}

		public EmoteResource(ObjectLocalResource objres)
		{
			ObjResource = objres;
			Name = objres.Name;
			File = objres.FullFilePath;

			Result = new PluginResult();
			m_emoteData = EmoteSerializer.ReadFromFile(File, Result);
			if(m_emoteData == null)
			{
				// With no data read, the read-only check and global setup are skipped and the
				// resource holds no EmoteData; EmoteManager drops it by the error count in Result.
				return;
			}

			if (!this.CanWrite())
			{
				Result.Warning("The following file is read-only. Please change permissions or select a different file:\n" + File);
			}

			if (Config.Instance.Profile == Config.ProfileType.GLOBAL)
			{
				this.CreateGlobalEmoteData();
			}

		}
	
		/// <summary>
		/// The copy goes into the same group under a name unused there, from GetDuplicateEmoteName.
		/// </summary>
		public Emote DuplicateEmote(EmoteGroup parent, Emote e)
		{
			Emote dupe = new Emote(e);
			dupe.Name = this.GetDuplicateEmoteName(parent, e.Name);
			parent.AddEmote(dupe);
			return dupe;
		}

		public void Validate()
		{
			// A fresh result each time keeps messages from earlier validations from piling up;
			// each message becomes "Name | message".
			this.Result = new PluginResult();

			this.m_emoteData.Validate(this.Result);
			foreach (PluginMessage message in this.Result.All)
			{
				message.Message = this.Name + " | " + message.Message;
			}
		}

		public bool LoadEmoteData()
		{
			Result.All.Clear(); //This data is a single instance, so reload it from scratch every time
			
			EmoteData ed = null;
			try
			{
				// A thrown exception is treated like a null result. On failure the previous
				// EmoteData is kept and only the messages are prefixed.
				ed = EmoteSerializer.ReadFromFile(this.File, Result);
			}
			catch
			{ }
			if (ed == null)
			{
				foreach (PluginMessage message in Result.All)
				{
					message.Message = this.Name + " | " + message.Message;
				}
				return false;
			}

			this.m_emoteData = ed;

			if (Config.Instance.Profile == Config.ProfileType.GLOBAL)
			{
				this.CreateGlobalEmoteData();
			}
			
			return true;
		}

		public bool CanWrite()
		{
			FileInfo fi = new FileInfo(this.File);

			return !fi.IsReadOnly;
		}

		public bool SaveEmoteData()
		{
			// No path means nothing is written and false is returned.
			if (string.IsNullOrEmpty(this.File))
			{
				return false;
			}
			return EmoteSerializer.WriteToFile(this.m_emoteData, this.File);
		}


		public List<EmoteRegion> GetRegions()
		{
			// Returns the live list, so changes by callers alter this resource's data directly.
			return m_emoteData.EmoteRegions;
		}

		/// <summary>
		/// The plain "Copy of" name is tried first, then suffixes from 2. With "Copy of Wave" and
		/// "Copy of Wave_2" taken, duplicating Wave gives "Copy of Wave_3".
		/// </summary>
		private string GetDuplicateEmoteName(EmoteGroup g, string name)
		{
			List<string> otherNames = new List<string>();
			foreach (Emote em in g.Emotes)
			{
				otherNames.Add(em.Name);
			}

			string prefix = "Copy of " + name;
			string retVal = prefix;
			int start = 2;
			while (otherNames.Contains(retVal))
			{
				retVal = prefix + "_" + start;
				start++;
			}

			return retVal;
		}
	}
}
