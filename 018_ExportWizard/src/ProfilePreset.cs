/*
 * Wraps one Obj tree per profile preset. The tree holds params for the profile name and preset
 * name, a pipelineIds child whose params map pipeline ids to "1" or "0" for whether they run, a
 * profileAliases child, and one pipelinePreset child per stored pipeline. The tree can be built
 * fresh, loaded from an XML file in either the Obj format or the QuickExportSettings format,
 * cloned through a string round trip, and saved as text. The filtering, default-filling and
 * sorting methods reconcile pipelineIds and the pipelinePreset children with a Profile and with
 * what it allows under Options.Get.Profile.
 */
using ExportUtils;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.ComponentModel;
using ExportConfigRunner;
using SetLib;

namespace ExportWizard
{
///////////////////////////////////////////////////////////////////////////////////////////////////////
// ProfilePreset                                                                                     //
//                                                                                                   //
// - Represents complete profile, one of this exist for each Profile. These hold all the custom     //
//   aliases and which pipelines to run.                                                             //
//                                                                                                   //
///////////////////////////////////////////////////////////////////////////////////////////////////////
public class ProfilePreset
{
	private Obj _obj;

	///////////////////////////////////////////////////////////////////////////////////////////
	// metods
	///////////////////////////////////////////////////////////////////////////////////////////
	
	public ProfilePreset()
	{
		// A fresh tree has the two name params, an empty pipelineIds child and an empty
		// profileAliases child; it has no pipelinePreset children until SetPipelinePreset adds
		// them.
		_obj = new Obj();

		// set our "special" params
		_obj.Type = ObjType;
		_obj.AddParams(ObjIdParam, ObjPresetIdParam);
		
		// add the pipelineIds
		Obj pipelines = new Obj();
		pipelines.Type = "pipelineIds";
		_obj.AddObject(pipelines);
		
		// add profile aliases
		Obj profileAliasesObj = new Obj();
		profileAliasesObj.Type = PipelinePreset.ObjProfileAliasesType;
		_obj.AddObject(profileAliasesObj);
	}
	
	/// <summary>
	/// Despite the name, this empties an existing profileAliases child with ClearParams, so calling
	/// it before a run of AddProfileAlias replaces the old aliases. A new child is added only when
	/// the lookup ends in NullReferenceException.
	/// </summary>
	public void AddProfileAliasesObjIfNotExist()
	{
		try
		{
			Obj profileAliases = _obj.GetTypedChild(PipelinePreset.ObjProfileAliasesType);
			profileAliases.ClearParams();
		}
		catch (NullReferenceException)
		{
			Obj profileAliasesObj = new Obj();
			profileAliasesObj.Type = PipelinePreset.ObjProfileAliasesType;
			_obj.AddObject(profileAliasesObj);
		}
	}
	
	public void AddProfileAlias(string key, string value)
	{
		_obj.GetTypedChild(PipelinePreset.ObjProfileAliasesType).AddParam(key, value);
	}
	
	/// <summary>
	/// Used by Clone to wrap a tree without building the default skeleton.
	/// </summary>
	private ProfilePreset(Obj obj)
	{
		_obj = obj;
	}
	
	public ProfilePreset Clone()
	{
		// Serializing to a string and parsing it back gives a separate tree, so edits to the clone
		// do not reach this preset.
		string str = TUtils<Obj>.ObjToString(_obj);
		Obj clonedObj = TUtils<Obj>.StringToObj(str);
		return new ProfilePreset(clonedObj);
	}
	
	public bool IsValid() 
	{ 
		return _obj != null; 
	}
	
	public void LoadProfilePresetFromFile(string filename)
	{
		FileInfo mappingFileInfo = new FileInfo(filename);
		
		if(mappingFileInfo.Exists)
		{	
			XmlReaderSettings xmlSettings = new XmlReaderSettings();
			// With fragment conformance and whitespace and comments skipped, the first Read lands
			// on the first remaining node, and that node's name picks the file format.
			xmlSettings.ConformanceLevel = ConformanceLevel.Fragment;
			xmlSettings.IgnoreWhitespace = true;
			xmlSettings.IgnoreComments = true;

			XmlReader xmlReader = XmlReader.Create(filename, xmlSettings);
			xmlReader.Read();
			string type = xmlReader.Name;
			xmlReader.Close();
			
			QuickExportSettings old = null;
			
			// A QuickExportSettings file is converted through ConvertToObj. A missing file, or a
			// QuickExportSettings load that returns null, leaves _obj as it was.
			if(type == "QuickExportSettings")
			{
				old = TUtils<QuickExportSettings>.LoadObjectFromFile(filename);
				
					if(old != null)
					{
						_obj = old.ConvertToObj();
						return;
					}
			}
			else
			{
				_obj = TUtils<Obj>.LoadObjectFromFile(filename);
			}
		}
	}

	public void SaveProfilePresetToFile(string filename)
	{
		// The flag is always true, so a 1 by 1 SelfClosingForm is shown modally. It closes itself
		// once shown, so ShowDialog returns before the save goes on.
		bool extra_window = true;
		if(extra_window)
		{
			//bogus just to get processbar going
			SelfClosingForm hack = new SelfClosingForm();
			hack.Size = new System.Drawing.Size(1,1);
			hack.ShowDialog();
		}
		
		string str = TUtils<Obj>.ObjToString(_obj);
		
		StreamWriter writter;
		// StreamWriter overwrites the file. An IOException on opening is retried once after 100
		// ms, and a second failure propagates to the caller.
		try
		{
			writter = new System.IO.StreamWriter(filename);
		}
		catch (IOException)
		{
			// hack little bit for slow file servers (maybe :)
			System.Threading.Thread.Sleep(100);
			writter = new System.IO.StreamWriter(filename);
		}
		
		writter.Write(str);
		writter.Flush();
		// close the file
		writter.Close();
	}
	
	/// <summary>
	/// With overwrite, any preset with the same Id is removed before the new tree is added, keeping
	/// one preset per pipeline. Without overwrite, an existing preset wins and the new one is not
	/// added.
	/// </summary>
	public void SetPipelinePreset(PipelinePreset newPipelinePreset, bool overwrite)
	{
		Obj oldPipePreset = GetPipelinePreset(_obj, newPipelinePreset.Id);
		if(overwrite)
		{
			if(oldPipePreset != null)
			{
				_obj.Objects.Remove(oldPipePreset);
			}
			_obj.Objects.Add(newPipelinePreset.Obj);
		}
		else
		{
			if(oldPipePreset == null)
			{
				_obj.Objects.Add(newPipelinePreset.Obj);
			}
		}
	}

	/// <summary>
	/// Wraps the matching child in a PipelinePreset, or returns null when none matches; the
	/// wrapper's default tree is discarded.
	/// </summary>
	public PipelinePreset GetPipelinePreset(string pipelineId)
	{
		PipelinePreset pp = new PipelinePreset();
		pp.Obj = GetPipelinePreset(_obj, pipelineId);
		if(pp.Obj == null)
			return null;
		else
			return pp;
	}
	
	public static Obj GetPipelinePreset(Obj profilePreset, string pipelineId)
	{
		// Linear search that returns the first pipelinePreset child whose pipelineName equals
		// pipelineId by ordinal comparison, or null when there is none.
		foreach(Obj obj in profilePreset.Objects)
		{
			// also in ProfilePreset we might have other settings not just pipelinepreset 
			// (also the Description of the deep is that any pipelinepreset is not valid anymore)
			if(obj.Type == "pipelinePreset" && PipelinePreset.GetId(obj).Equals(pipelineId))
				return obj;
		}
		return null;
	}

	public void SetPipelineToRun(string _pipelineId, bool check)
	{
		Param param = null;
		// When the lookup throws, the entry is added with the requested state and read back, so
		// the assignment below sets that same state again.
		try
		{
			param = _obj.GetTypedChild("pipelineIds").GetParam(_pipelineId);
		}
		catch(Exception)
		{
			_obj.GetTypedChild("pipelineIds").AddParam(_pipelineId, check == true ? "1" : "0");
			param = _obj.GetTypedChild("pipelineIds").GetParam(_pipelineId);
		}
		
		if(param==null)
			_obj.GetTypedChild("pipelineIds").AddParam(_pipelineId, "1");
		
		else
			param.Value = check==true ? "1" : "0";

	}

	public List<Param> GetPipelinesToRun()
	{
		// A missing pipelineIds child yields an empty list instead of an exception, so
		// HasPipelineId and FilterOutUnknownPipelines simply see no entries.
		try
		{
			return _obj.GetTypedChild("pipelineIds").Params;
		}
		catch(NullReferenceException ex)
		{
			string s = ex.Message; //add breakpoint here if you like.
			return new List<Param>();
		}
	}
	
	public bool HasPipelineId(string pipelineId)
	{
		// if list has the pipelines, we have this pipeline
		foreach(Param param in GetPipelinesToRun())
		{
			// Matches on key only, so an entry whose value is "0" still counts.
			if(param.Key == pipelineId)
			{
				return true;
			}
		}
		return false;
	}
	
	public bool ShouldPipelineRun(string pipelineId, bool defaultValue)
	{
		try
		{
			// Only the value "1" means run; a missing child or param, surfacing as
			// NullReferenceException, yields defaultValue.
			return _obj.GetTypedChild("pipelineIds").GetParam(pipelineId).Value == "1";
		}                
		catch(NullReferenceException)
		{
			return defaultValue;
		}	
	}

	///////////////////////////////////////////////////////////////////////////////////////////
	// attributes
	///////////////////////////////////////////////////////////////////////////////////////////
	
	public static string ObjType
	{
		get
		{
			return "profilePreset";
		}
	}
	public static string ObjIdParam
	{
		get
		{
			return "profileName";
		}	
	}
	
	public static string ObjPresetIdParam
	{
		get
		{
			return "presetName";
		}	
	}
	
	public string PresetName
	{
		get
		{
			return _obj.GetParam(ObjPresetIdParam).Value;
		}
		set
		{
			_obj.GetParam(ObjPresetIdParam).Value = value;
		}
	}
	
	public string User
	{
		get
		{
			return _obj.GetParam("User").Value;
		}
		set
		{
			_obj.GetParam("User").Value = value;
		}
	}
    
	public string ProfileName
	{
		get
		{
			return _obj.GetParam(ObjIdParam).Value;
		}
		set
		{
			_obj.GetParam(ObjIdParam).Value = value;
		}
	}
	
	internal void FixPipelines()
	{
		// Runs FixOld_0_5_GuiValues on every pipelinePreset child. Each child is looked up again
		// by its pipelineName, and that lookup returns the first match.
		foreach(Obj obj in _obj.Objects)
		{
			if(obj.Type == "pipelinePreset")
			{
				string id = obj.GetParam("pipelineName").Value;
				
				PipelinePreset pPPreset = GetPipelinePreset(id);
				pPPreset.FixOld_0_5_GuiValues();
			}	
		}
	}
	
	public bool PipelineExists(PipelineSetClass pipelines, string pipelineId)
	{
		foreach(Pipeline pipe in pipelines.PipelineSet)
		{
			if(pipelineId == pipe.Name)
			{
				return true;
			}
		}
		
		return false;
	}
	
	public void FilterOutUnknownPipelines(PipelineSetClass pipelines)
	{
		List<Param> list = GetPipelinesToRun();

		foreach(Param param in list)
		{
			string id = param.Key;
			if(!PipelineExists(pipelines, id))
			{
				// Unknown ids are kept but switched off, unlike in
				// FilterOutPipelinesThatDontBelongToProfile, which removes entries.
				param.Value = "0";
			}
		}
	}
	
	public bool PipelineBelongsInProfile(Profile profile, string pipelineId)
	{
		// A pipeline belongs only if the profile has an Obj for it and allows it under the current
		// Options.Get.Profile.
		Obj pipeline = profile.GetPipelineObj(pipelineId);
		
		if(pipeline == null)
			return false;

		// query if pipeline is really allowed in this profile
		if(!profile.PipelineIsAllowed(pipeline, Options.Get.Profile))
			return false;
			
		return true;
	}
	
	public void FilterOutPipelinesThatDontBelongToProfile(Profile profile)
	{
		bool foundOne;
		
		// Changing a list during foreach breaks its enumeration, so each pass removes at most one
		// entry, breaks out and starts over until a pass removes none. With two unknown ids among
		// three entries, this takes three passes.
		do
		{
			foundOne = false;
			List<Param> list = _obj.GetTypedChild("pipelineIds").Params;
		
			// remove the pipelines that are not in the profile
			foreach(Param param in list)
			{
				string id = param.Key;
				
 				if(!PipelineBelongsInProfile(profile, id))
 				{
 					list.Remove(param);
 					foundOne = true;
					break;
 				}
			}
		} while (foundOne);
	
		
		// Same restart pattern over the child objects, dropping pipelinePreset children whose
		// pipeline does not belong; other child types are skipped.
		do
		{
			foundOne = false;
			// remove the pipelinepresets that are not in the profile
			foreach(Obj obj in _obj.Objects)
			{
				// also in ProfilePreset we might have other settings not just pipelinepreset 
				// (also the Description of the deep is that any pipelinepreset is not valid anymore)
				if(obj.Type != "pipelinePreset")
					continue;
				
				string id = obj.GetParam("pipelineName").Value;
				
				if(!PipelineBelongsInProfile(profile, id))
				{
					_obj.Objects.Remove(obj);
					foundOne = true;
					break;
				}
			}
		} while (foundOne);
	}

	internal void CompleteDefaults(Profile profile)
	{
		// A preset named Custom is left unchanged. Any other preset gets a pipelineIds entry, set
		// to the profile's default, for each listed pipeline it lacks.
		if(PresetName == "Custom")
			return;
		
		List<string> pipelineIds = profile.GetPipelineIds(Options.Get.Profile);
		
		foreach(string pipelineId in pipelineIds)
		{
			try
			{
				// A lookup ending in NullReferenceException is taken to mean the entry is missing.
				_obj.GetTypedChild("pipelineIds").GetParam(pipelineId);
			}
			catch(NullReferenceException)
			{
				string defaultValue = profile.GetPipelineDefault(pipelineId);
				
				_obj.GetTypedChild("pipelineIds").AddParam(pipelineId, defaultValue);
			}
		}
	}
	
	internal void Sort(Profile profile)
	{
		List<Param> pipelineIdsObjParams = _obj.GetTypedChild("pipelineIds").Params;
		
		// Sorts the pipelineIds params with ProfileComparer so they follow the profile's pipeline
		// order.
		pipelineIdsObjParams.Sort(new ProfileComparer(profile));
	}
}
}
