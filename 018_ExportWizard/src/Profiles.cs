using System;
using System.Collections.Generic;
using ExportConfigRunner;

namespace ExportWizard
{
    /// <summary>
    /// The export wizard config file: an Obj whose children of type "profile" are the profiles.
    /// A profile's child of type "Pipelines" lists its pipelines in order; a pipeline's params
    /// "default" (1 or 0: run unless the preset says), "visible" (1 or 0) and "allowed" (user
    /// profiles, '|'-separated, e.g. "internal|external") say how the wizard offers it. A profile
    /// may carry "allowed" too.
    /// </summary>
    public class Profiles
    {
        private readonly Obj _config;

        public Profiles(string exportWizardConfigFile)
        {
            _config = TUtils<Obj>.LoadObjectFromFile(exportWizardConfigFile);
        }

        /// <summary>Null for an unknown id.</summary>
        public Profile GetProfile(string id)
        {
            Obj obj = _config.Objects.Find(o => o.Type == "profile" && o.Name == id);
            return obj == null ? null : new Profile(obj);
        }

        /// <summary>The profiles the user's profile may use, in file order.</summary>
        public List<string> GetProfileIds(string userProfile)
        {
            List<string> ids = new List<string>();
            foreach (Obj obj in _config.Objects)
            {
                if (obj.Type == "profile" && Profile.IsAllowed(obj, userProfile))
                    ids.Add(obj.Name);
            }
            return ids;
        }
    }

    public class Profile
    {
        private readonly Obj _obj;

        public Profile(Obj obj) { _obj = obj; }

        public string Id { get { return _obj.Name; } }

        private List<Obj> Pipelines
        {
            get
            {
                Obj pipelines = _obj.Objects.Find(o => o.Type == "Pipelines");
                return pipelines == null ? new List<Obj>() : pipelines.Objects;
            }
        }

        public List<string> GetPipelineIds(string userProfile)
        {
            List<string> ids = new List<string>();
            foreach (Obj pipeline in Pipelines)
            {
                if (PipelineIsAllowed(pipeline, userProfile))
                    ids.Add(pipeline.Name);
            }
            return ids;
        }

        /// <summary>Null when the profile has no such pipeline.</summary>
        public Obj GetPipelineObj(string pipelineId)
        {
            return Pipelines.Find(p => p.Name == pipelineId);
        }

        /// <summary>The pipeline's place in the profile; -1 when it is not in it.</summary>
        public int GetPipelineIndex(string pipelineId)
        {
            return Pipelines.FindIndex(p => p.Name == pipelineId);
        }

        public string GetPipelineDefault(string pipelineId)
        {
            return ParamOr(GetPipelineObj(pipelineId), "default", "0");
        }

        public bool PipelineIsVisible(Obj pipeline, string profileId)
        {
            return ParamOr(pipeline, "visible", "1") == "1";
        }

        public bool PipelineIsAllowed(Obj pipeline, string userProfile)
        {
            return IsAllowed(pipeline, userProfile);
        }

        internal static bool IsAllowed(Obj obj, string userProfile)
        {
            string allowed = ParamOr(obj, "allowed", null);
            return allowed == null || Array.IndexOf(allowed.ToLower().Split('|'), userProfile.ToLower()) >= 0;
        }

        private static string ParamOr(Obj obj, string key, string absent)
        {
            Param param = obj == null ? null : obj.Params.Find(p => p.Key == key);
            return param == null ? absent : param.Value;
        }
    }
}
