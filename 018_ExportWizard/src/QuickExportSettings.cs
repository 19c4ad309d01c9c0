/*
 * Holds settings in the XML layout that ProfilePreset.LoadProfilePresetFromFile recognises by a
 * QuickExportSettings root, and converts them into the Obj tree that ProfilePreset uses.
 * ConvertToObj looks up each saved pipeline in PipelineSetClass.Get and records its checked state
 * under pipelineIds. It then builds a pipelinePreset child with the pipeline's aliases and a
 * toggle string sized to its process count. The produced trees have no profileAliases children.
 */
using ExportUtils;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ExportConfigRunner;
using SetLib;

namespace ExportWizard
{
///////////////////////////////////////////////////////////////////////////////////////////
// QuickExportSettings is profile version
///////////////////////////////////////////////////////////////////////////////////////////
public class QuickExportSettings
{
	private string m_profilename = Global.NotInited;
	private string m_profileoverridename = Global.NotInited;
	private cPipelines m_pls = new cPipelines();

	[XmlElement("ProfileName")]
	public string ProfileName
	{
		get
		{
			return m_profilename;
		}
		set
		{
			m_profilename = value;
		}
	}

	[XmlElement("ProfileOverrideName")]
	public string ProfileOverrideName
	{
		get
		{
			return m_profileoverridename;
		}
		set
		{
			m_profileoverridename = value;
		}
	}

	[XmlElement("Pipelines")]
	public cPipelines Pipelines
	{
		get
		{
			return m_pls;
		}
		set
		{
			m_pls = value;
		}
	}

	public Obj ConvertToObj()
	{
		Obj outObj = new Obj();
		outObj.Name = "NotInited";
		outObj.Type = "profilePreset";

		outObj.AddParam("profileName",  m_profilename);
		outObj.AddParam("presetName",   m_profileoverridename);
		
		Obj pipelinesToRun = new Obj();
		pipelinesToRun.Name = "NotInited";
		pipelinesToRun.Type = "pipelineIds";

		outObj.AddObject(pipelinesToRun);

		List<cSavedPipeline> res = m_pls.SavedPipeline;
		foreach(cSavedPipeline pipeline in res)
		{
			Pipeline p = PipelineSetClass.GetNamedPipeline(pipeline.Name, PipelineSetClass.Get);
			// A saved pipeline unknown to PipelineSetClass.Get is skipped and gets neither a
			// pipelineIds entry nor a preset.
			if(p == null){
				continue;
			}

			int processCount = p.ProcessSet.Count;

			//should this pipeline be run during build all etc
			if(pipeline.Checked == "true")
				pipelinesToRun.AddParam(pipeline.Name, "1");
			else
				pipelinesToRun.AddParam(pipeline.Name, "0");
			
			
			Obj pipelinePreset = new Obj();
			pipelinePreset.Name = "NotInited";
			pipelinePreset.Type = "pipelinePreset";
			pipelinePreset.AddParam("pipelineName", pipeline.Name);
			// Validate keeps its pipelineIds entry but gets no pipelinePreset child; the object
			// built above is dropped.
			if(pipeline.Name == "Validate")
			{
				continue;
			}
			
			cPipelineSettings settings = pipeline.PipelineSettings;

			//aliases
			cAliases aliases = settings.Aliases;
			List<cAlias> aliaslist = aliases.Alias;
			
			Obj aliasesObj = new Obj();
			aliasesObj.Name = "NotInited";
			aliasesObj.Type = "aliases";
            foreach(cAlias alias in aliaslist)
            {
				aliasesObj.AddParam(alias.Key, alias.Value);
            }
            
			pipelinePreset.AddObject(aliasesObj);
			

			//toggles
			cPipelineToggles pt = settings.PipelineToggles;
			List<string> ptlst = pt.b;
			// Each saved toggle becomes one character, "1" for "true" and "0" otherwise, and "1"s
			// then pad the string up to the process count. Toggles true and false with four
			// processes give "1011"; a longer list is not cut.
			if(ptlst.Count > 0)
			{
				string res2 = "";
				foreach(string toggle in ptlst)
				{
					if(toggle ==  "true")
						res2 += "1";
					else
						res2 += "0";
				}
			
				Obj toggles = new Obj();
				toggles.Name = "NotInited";
				toggles.Type = "toggles";
				while( (processCount - res2.Length) > 0)
				{
					res2 += "1"; //default to on
				}
				// The toggle string is the toggles child's single param, stored under an empty
				// key.
				toggles.AddParam("", res2);

				pipelinePreset.AddObject(toggles);
			}
			else // assume all toggles are on
			{
				// With no saved toggles, the string gets one "1" per process.
				string res2 = "";
				for(int i=0; i< processCount; i++)
				{
					res2 += "1";
				}
					
				Obj toggles = new Obj();
				toggles.Name = "NotInited";
				toggles.Type = "toggles";
				toggles.AddParam("", res2);
				
				pipelinePreset.AddObject(toggles);
			}
			
            outObj.AddObject(pipelinePreset);            
		}
		
		return outObj;
	}
	

	// end of class QuickEportSettings
}
}
