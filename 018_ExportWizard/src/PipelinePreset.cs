/*
 * Wraps one Obj tree that stores the last used settings of one pipeline: an id param plus child
 * objects typed aliases, toggles and profileAliases, each holding key/value params. GetNewObj
 * builds that skeleton and seeds the field with it, while the Obj setter can swap in a tree taken
 * from a ProfilePreset. Most accessors fetch a child by its type name with GetTypedChild and then
 * read or add params on it. FixOld_0_5_GuiValues rewrites stored alias values in place, and the
 * static GetId and SetId work on a bare Obj without a wrapper.
 */
using ExportUtils;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ExportConfigRunner;

namespace ExportWizard
{
///////////////////////////////////////////////////////////////////////////////////////////////////////
///////  invariants
///////////////////////////////////////////////////////////////////////////////////////////////////////
/////// - Only 1 Pipeline Preset for each Profile Preset.
///////////////////////////////////////////////////////////////////////////////////////////////////////

///////////////////////////////////////////////////////////////////////////////////////////////////////
// PipelinePreset                                                                                     //
//                                                                                                    //
// - Represents pipeline, one of this exist for each Pipeline. These hold all the custom              //
//   aliases and toggles so that last used values can be fetched                                      //
//                                                                                                    //
///////////////////////////////////////////////////////////////////////////////////////////////////////
public class PipelinePreset
{
	///////////////////////////////////////////////////////////////////////////////////////////
	// attributes
	///////////////////////////////////////////////////////////////////////////////////////////
	private Obj _obj = GetNewObj();
	
	/// <summary>
	/// Reads and writes the param named by ObjIdParam. ProfilePreset matches presets on this value,
	/// and its FixPipelines and filter methods read the same param by the literal "pipelineName",
	/// so the two names must stay equal.
	/// </summary>
	public string Id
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

	/// <summary>
	/// Replacing the tree drops the skeleton from GetNewObj; the accessors below then assume the
	/// new tree has the same typed children.
	/// </summary>
	public Obj Obj
	{
		get
		{
			return _obj;
		}
		set
		{
			_obj = value;
		}
	}

	///////////////////////////////////////////////////////////////////////////////////////////	
	public void FixOld_0_5_GuiValues()
	{
		// Flat list of pairs: an even index holds a value to find and the next index holds its
		// replacement.
		string[] list = 
		{
			"RNM (Radiosity Normal Map)", "\"-bakernm 1\" -alias $LOM_PREPROCESS=0",
			"LOM (Light Occlusion Map)", "\"-bake 1\" -alias $LOM_PREPROCESS=1",
			"Regular Bake", "\"-bake 1\" -alias $LOM_PREPROCESS=0",
			"\"-bakernm 1\" -alias $LOM_PREPROCESS=0", "-bakernm 1\" -alias \"$LOM_PREPROCESS=0",
			"\"-bake 1\" -alias $LOM_PREPROCESS=1", "-bake 1\" -alias \"$LOM_PREPROCESS=1",
			"\"-bake 1\" -alias $LOM_PREPROCESS=0", "-bake 1\" -alias \"$LOM_PREPROCESS=0",
			"Local",   "Nova.exe",
			"Network", "Hypernova.exe",
			"No",      "false",
			"Yes",     "true"
		};
		// Any NullReferenceException in the block, for example when the tree has no aliases child,
		// is swallowed and the method returns.
		try
		{
			Obj aliasesObj = _obj.GetTypedChild(PipelinePreset.ObjAliasesType);
			foreach (Param param in aliasesObj.Params)
			{
				// Every pair is tried even after a match, so replacements chain: "Regular Bake"
				// first becomes the value the sixth pair looks for, and then ends as that pair's
				// replacement.
				for (int i = 0; i < list.Length; i += 2)
				{
					string oldValue = list[i];
					string newValue = list[i+1];
					
					if(param.Value == oldValue)
					{
						param.Value = newValue;
					}
				}
			}
		}
		catch(NullReferenceException)
		{
			// do nothing 
		}
	}
	
	/// <summary>
	/// Adds to the profileAliases child, which a tree assigned through Obj may lack;
	/// AddProfileAliasesObjIfNotExist creates it.
	/// </summary>
	public void AddProfileAlias(string key, string value)
	{
		_obj.GetTypedChild(PipelinePreset.ObjProfileAliasesType).AddParam(key, value);
	}
	
	public void AddAlias(string key, string value)
	{
		_obj.GetTypedChild(PipelinePreset.ObjAliasesType).AddParam(key, value);
	}
	
	public void AddToggles(string key, string value)
	{
		_obj.GetTypedChild(PipelinePreset.ObjTogglesType).AddParam(key, value);
	}
	
	/// <summary>
	/// Copies the aliases child's params into a new dictionary; a key repeated among those params
	/// would make Dictionary.Add throw ArgumentException.
	/// </summary>
	public Dictionary<string, string> GetAliases()
	{
		Dictionary<string, string> aliases = new Dictionary<string, string>();
		List<Param> list = _obj.GetTypedChild(PipelinePreset.ObjAliasesType).Params;
		foreach(Param param in list)
		{
			aliases.Add(param.Key, param.Value);
		}
		return aliases;
	}

	public Dictionary<string, string> GetProfileAliases()
	{
		Dictionary<string, string> aliases = new Dictionary<string, string>();
		List<Param> list = _obj.GetTypedChild(PipelinePreset.ObjProfileAliasesType).Params;
		foreach(Param param in list)
		{
			aliases.Add(param.Key, param.Value);
		}
		return aliases;
	}
	
	public void SetAliases(Dictionary<string, string> aliases)
	{
		foreach(KeyValuePair<string, string> pair in aliases)	
		{
			string key = Utils.GetKey(pair);
			string value = Utils.GetValue(pair);
			aliases.TryGetValue(key, out value);
			
			AddAlias(key, value);
		}
	}
	
	/// <summary>
	/// Returns the toggles param with the given key; QuickExportSettings.ConvertToObj stores its
	/// toggle string under an empty key.
	/// </summary>
	public string GetToggles(string key)
	{
		return _obj.GetTypedChild(PipelinePreset.ObjTogglesType).GetParam(key).Value;
	}

	public string GetAliasValue(string key)
	{
		return _obj.GetTypedChild(PipelinePreset.ObjAliasesType).GetParam(key).Value;
	}

	/// <summary>
	/// Static forms of Id for a bare Obj, used where no wrapper exists, such as ProfilePreset's
	/// search of its children.
	/// </summary>
	public static string GetId(Obj pipelinePreset)
	{
		return pipelinePreset.GetParam(ObjIdParam).Value;
	}

	public static void SetId(Obj pipelinePresetObj, string id)
	{
		pipelinePresetObj.GetParam(ObjIdParam).Value = id;
	}

	///////////////////////////////////////////////////////////////////////////////////////////
	// static properties
	///////////////////////////////////////////////////////////////////////////////////////////
	
	public static string ObjType
	{
		get
		{
			return "pipelinePreset";
		}
	}
	
	public static string ObjIdParam
	{
		get
		{
			return "pipelineName";
		}	
	}
	
	public static string ObjAliasesType
	{
		get
		{
			return "aliases";
		}
	}
	
	public static string ObjTogglesType
	{
		get
		{
			return "toggles";
		}	
	}
	
	public static string ObjProfileAliasesType
	{
		get
		{
			return "profileAliases";
		}	
	}
	
	///////////////////////////////////////////////////////////////////////////////////////////
	// static members
	///////////////////////////////////////////////////////////////////////////////////////////
	
	public static Obj GetNewObj()
	{
		// Builds the skeleton that every new PipelinePreset starts with: an empty id param and
		// empty aliases, toggles and profileAliases children, added in that order.
		Obj newObj = new Obj();
		
		// set name & type of this object
		newObj.Type = ObjType;
		
		// set our "special" params
		newObj.AddParam(PipelinePreset.ObjIdParam, "");

		// add our pipeline preset children
		Obj aliases = new Obj();
		aliases.Type = PipelinePreset.ObjAliasesType;
		
		Obj toggles = new Obj();
		toggles.Type = PipelinePreset.ObjTogglesType;

		Obj profileAliases = new Obj();
		profileAliases.Type = PipelinePreset.ObjProfileAliasesType;
		
		newObj.AddObject(aliases);
		newObj.AddObject(toggles);
		newObj.AddObject(profileAliases);
		
		return newObj;
	}
		
	/// <summary>
	/// Unlike the ProfilePreset method of the same name, this leaves an existing profileAliases
	/// child untouched. A new empty child is added only when the lookup ends in
	/// NullReferenceException.
	/// </summary>
	internal void AddProfileAliasesObjIfNotExist()
	{
		try
		{
			Obj profileAliases = _obj.GetTypedChild(ObjProfileAliasesType);
		}
		catch (NullReferenceException)
		{
			Obj profileAliasesObj = new Obj();
			profileAliasesObj.Type = ObjProfileAliasesType;
			_obj.AddObject(profileAliasesObj);
		}
	}

	internal void SetAlias(string p, string p_2)
	{

	}
}
}
