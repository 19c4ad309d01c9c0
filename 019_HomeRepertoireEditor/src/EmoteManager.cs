/*
 * Singleton holding the emote resources of the currently selected object. SelectObject stores the
 * object, resolves its display name, computes its resource path relative to HDKBuildDir and
 * rebuilds the emote list from the object's "repertoire" component, linking each loaded emote
 * resource to its repertoire in both directions. Callers then add or remove entries, and
 * WriteObjectEmotes saves each file, registers it as a local resource of the object and drops
 * "emotes" resources whose names match no entry. HDKBuildDir needs a value before SelectObject
 * uses it. Context presets are read once from a config XML file when the instance is built.
 */
using Home.Core;
using Home.Plugin;
using Home.Object;
using Home.Anim.Repertoire;

using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace Home.RepertoireEditor
{
	class EmoteManager
	{
		/// <summary>
		/// Created lazily on the first Instance read; if the constructor throws, the field stays
		/// null and the next read tries again.
		/// </summary>
		private static EmoteManager m_instance;

		string m_resourceFile;
		string m_buildDir;
		IObjectDef m_object;
		string m_objectName;
		List<EmoteResource> m_emotes;
		List<string> m_contextPresets;

		protected EmoteManager()
		{
			m_resourceFile = null;
			m_emotes = new List<EmoteResource>();

			// Parsing throws on an unreadable or malformed config, so that exception comes out of
			// the first Instance read.
			this.ParseContextPresets();
		}

		public static EmoteManager Instance
		{
			get
			{
				if (m_instance == null)
				{
					m_instance = new EmoteManager();
				}
				return m_instance;
			}
		}

		public string HDKBuildDir
		{
			get { return m_buildDir; }
			set { m_buildDir = value; }
		}

		public List<EmoteResource> Emotes
		{
			get
			{
				if (this.m_emotes == null)
				{
					this.m_emotes = new List<EmoteResource>();
				}
				return this.m_emotes;
			}
		}

		public List<string> ContextPresets
		{
			// Returns a copy, so callers cannot change the stored presets.
			get { return new List<string>(this.m_contextPresets); }
		}

		
		private void ParseContextPresets()
		{
			m_contextPresets = new List<string>();

			XmlDocument xdOutput = new XmlDocument();
			xdOutput.XmlResolver = null;
			DirectoryInfo buildDir = Directory.GetParent(Assembly.GetExecutingAssembly().Location);
			// The config sits in a "config" folder beside the assembly's folder: an assembly in
			// X\bin gives X\config\RepertoireEditorConfig.xml.
			string presetFile = Path.Combine(buildDir.Parent.FullName, "config\\RepertoireEditorConfig.xml");
			try
			{
				xdOutput.Load(presetFile);
			}
			catch
			{
				// Any load failure, including a missing file, is reported with this one message.
				throw new Exception("The file is not a valid xml document: " + presetFile);
			}
			XmlNode root = xdOutput.SelectSingleNode("repertoire_editor_config");
			if (root == null)
			{
				throw new Exception("Could not read config data for this tool : " + presetFile);
			}
			XmlNode ec = root.SelectSingleNode("emote_contexts");
			bool hasError = false;
			if (ec == null)
			{
				// A config without an emote_contexts element is accepted and leaves the preset
				// list empty.
				return;
			}

			XmlNodeList names = ec.SelectNodes("name");

			foreach (XmlNode xn in names)
			{
				if (xn == null || string.IsNullOrEmpty(xn.InnerText))
				{
					hasError = true;
					continue;
				}
				m_contextPresets.Add(xn.InnerText);
			}
			
			// Empty name entries are skipped so the loop finishes, but any one of them makes the
			// parse throw afterwards.
			if (hasError)
			{
				throw new Exception("Errors were detected in the config file for this tool.");
			}
		}

		public bool EmoteDataNameExists(string name)
		{
			foreach (EmoteResource eRes in this.Emotes)
			{
				if (eRes.Name == name)
					return true;
			}
			return false;
		}

		public bool EmoteDataPathIsAlreadyInUse(string path)
		{
			foreach (EmoteResource eRes in this.Emotes)
			{
				// Paths are compared through RepertoireManager rather than by plain string
				// equality.
				if (RepertoireManager.Instance.PathsAreIdentical(eRes.File, path))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Clears the list first so selecting another object replaces the entries instead of adding
		/// to them. Load problems go into the result, not out as exceptions thrown by this method.
		/// </summary>
		private void GetObjectEmotes(PluginResult result)
		{
			m_emotes.Clear();

			ObjectComponent comp = m_object.GetComponent("repertoire");
			if (comp != null)
			{
				ObjectList targetRigs = (ObjectList)comp.GetData("target_rigs");
				if (targetRigs != null)
				{
					foreach (ObjectBag rigBag in targetRigs)
					{
						if (rigBag.ContainsKey("emote_resource"))
						{
							string resName = (string)rigBag["emote_resource"];
							if (!string.IsNullOrEmpty(resName))
							{
								ObjectLocalResource res = (ObjectLocalResource)m_object.GetResource(resName);
								if (res == null)
								{
									result.Error("Failed to load Emote file \"" + resName + "\": no such resource exists");
								}
								else
								{
									EmoteResource newRes;
									try
									{
										newRes = new EmoteResource(res);
										result.AddResult(newRes.Result);
										// The reader reports an unreadable file as an error and
										// gives no data, so that rig is skipped like one that threw.
										if (newRes.Result.Errors.Count > 0)
										{
											continue;
										}
										m_emotes.Add(newRes);
									}
									catch (Exception e)
									{
										result.Error("Failed to load Emote file \"" + resName + "\": " + e.Message);
										continue;
									}

									// A rig whose emote data failed to load is skipped by the
									// continues above, so it is never linked to a repertoire.
									if (rigBag.ContainsKey("repertoire_resource"))
									{
										string repName = (string)rigBag["repertoire_resource"];
										if (!string.IsNullOrEmpty(repName))
										{
											// The link runs both ways: the emote resource names
											// its repertoire, and the repertoire points back to
											// the emote data.
											RepertoireResource repRes = RepertoireManager.Instance.GetNamedRepertoireResource(repName);
											if (repRes != null)
											{
												newRes.TargetRepertoire = repRes;
												repRes.EmoteData = newRes;
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		public EmoteResource GetNamedEmoteResource(string name)
		{
			foreach (EmoteResource e in this.Emotes)
			{
				if (e.Name == name)
					return e;
			}
			return null;
		}

		public bool AddEmoteData(EmoteResource emo)
		{
			if (emo == null)
			{
				return false;
			}

			// Duplicates are not checked here; EmoteDataNameExists and EmoteDataPathIsAlreadyInUse
			// are the available checks.
			this.m_emotes.Add(emo);

			return true;
		}

		/// <summary>
		/// With load false, a new file is written from fresh data, which under the GLOBAL profile
		/// already holds region "all" with three contexts. With load true, an existing file is
		/// read. Only on success is the entry listed and set on rep, so rep must be non-null then.
		/// </summary>
		public bool AddEmoteData(string name, string file, RepertoireResource rep, bool load)
		{
			EmoteResource emo = new EmoteResource(name, file, rep);

			if (!load)
			{
				bool success = emo.SaveEmoteData();
				if (success)
				{
					this.m_emotes.Add(emo);
					rep.EmoteData = emo;
				}
				return success;
			}

			if (emo.LoadEmoteData())
			{
				this.m_emotes.Add(emo);
				rep.EmoteData = emo;
				return true;
			}
			
			return false;
		}

		public bool RemoveEmoteResource(EmoteResource emo)
		{
			if (!this.m_emotes.Contains(emo))
			{
				return false;
			}

			// After unlisting, every repertoire still pointing at this resource is cleared so none
			// keeps a stale link.
			this.m_emotes.Remove(emo);
			//forcibly remove it from any RepertoireResources
			foreach (RepertoireResource res in RepertoireManager.Instance.Repertoires)
			{
				if (res.EmoteData == emo)
				{
					res.EmoteData = null;
				}
			}
			return true;
		}

		public bool SelectObject(IObjectDef obj, PluginResult result)
		{
			m_object = obj;
			if (m_object == null)
			{
				return false;
			}
			// The name falls back from the current culture to the ODC default-language data, then
			// to the header component's "name" value.
			m_objectName = m_object.GetName(Config.Instance.CurrentCulture.Name);
			if (string.IsNullOrEmpty(m_objectName))
			{
				OdcData odcData = m_object.Odc.GetLanguageData(m_object.Odc.DefaultLanguage);
				if (odcData != null)
				{
					m_objectName = odcData.Name;
				}
				else
				{
					m_objectName = (string)m_object.GetComponent("header").GetData("name");
				}
			}
			m_resourceFile = PathUtils.GetRelativeDifference(m_buildDir, m_object.ResourceFileUri.AbsolutePath);
			// Returns true once an object is set, even when loading its emotes put errors into
			// result.
			GetObjectEmotes(result);
			return true;
		}

		public void WriteObjectEmotes()
		{
			if (m_object == null)
			{
				return;
			}

			foreach (EmoteResource eRes in this.m_emotes)
			{
				// Name and File are copied into the object resource before saving, so renamed or
				// moved entries are written with current values.
				eRes.ObjResource.File = eRes.File;
				eRes.ObjResource.Name = eRes.Name;
				eRes.SaveEmoteData();
				if (!m_object.LocalResources.Contains(eRes.ObjResource))
				{
					m_object.AddLocalResource(eRes.ObjResource);
				}
			}

			//remove resources for emote data that doesn't exist anymore
			foreach (ObjectLocalResource res in m_object.GetResources("emotes"))
			{
				// Matching is by name only, so a resource whose name matches no listed emote
				// resource is removed from the object.
				if (!EmoteManager.Instance.EmoteDataNameExists(res.Name))
				{
					m_object.RemoveResource(res);
				}
			}
		}
	}
}
