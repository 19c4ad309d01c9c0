using System.Collections.Generic;
using ExportConfigRunner;
using SetLib;

namespace ExportWizard
{
    /// <summary>
    /// Completes a preset before it is exported: the pipelines its profile lists get their
    /// default run flag, and every pipeline set to run gets a pipeline preset holding each of its
    /// dynamic arguments, at its default where the preset has no value.
    /// </summary>
    public static class Completer
    {
        public static void CompleteProfilePreset(ProfilePreset profilePreset, Profiles profiles)
        {
            profilePreset.CompleteDefaults(profiles.GetProfile(profilePreset.ProfileName));
            foreach (Param run in profilePreset.GetPipelinesToRun())
            {
                Pipeline pipeline = PipelineSetClass.GetNamedPipeline(run.Key, PipelineSetClass.Get);
                if (run.Value != "1" || pipeline == null)
                    continue;
                PipelinePreset preset = profilePreset.GetPipelinePreset(run.Key);
                if (preset == null)
                {
                    preset = new PipelinePreset();
                    preset.Id = run.Key;
                    profilePreset.SetPipelinePreset(preset, false);
                }
                Dictionary<string, string> aliases = preset.GetAliases();
                foreach (Process process in pipeline.ProcessSet)
                {
                    foreach (DynamicArgRequest arg in process.DynamicArgRequestList)
                    {
                        if (!aliases.ContainsKey(arg.Key))
                        {
                            preset.AddAlias(arg.Key, arg.Default);
                            aliases[arg.Key] = arg.Default;
                        }
                    }
                }
            }
        }
    }
}
