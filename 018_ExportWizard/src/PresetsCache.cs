using System;
using System.Collections.Generic;
using System.IO;
using ExportUtils;
using Localisation;
using SetLib;

namespace ExportWizard
{
    /// <summary>
    /// Every profile preset in the preset folder (*.xml), plus the one the DCC hands in, keyed by
    /// profile and preset name; Current is the preset of CurrentProfileName and CurrentPresetName.
    /// The preset handed in wins over a folder preset of the same names and picks the first
    /// selection; without it the default profile and preset are selected.
    /// </summary>
    public class PresetsCache
    {
        private readonly List<ProfilePreset> _presets = new List<ProfilePreset>();
        private readonly string _defaultPreset;

        public string CurrentProfileName { get; set; }
        public string CurrentPresetName { get; set; }

        public PresetsCache(string presetDir, string profilePresetFileIn, string defaultProfile, string defaultPreset, Profiles profiles)
        {
            _defaultPreset = defaultPreset;
            CurrentProfileName = defaultProfile;
            CurrentPresetName = defaultPreset;
            if (Directory.Exists(presetDir))
            {
                foreach (string file in Directory.GetFiles(presetDir, "*.xml"))
                    Add(Load(file));
            }
            if (File.Exists(profilePresetFileIn))
            {
                ProfilePreset preset = Load(profilePresetFileIn);
                Add(preset);
                CurrentProfileName = preset.ProfileName;
                CurrentPresetName = preset.PresetName;
            }
        }

        private static ProfilePreset Load(string file)
        {
            ProfilePreset preset = new ProfilePreset();
            preset.LoadProfilePresetFromFile(file);
            return preset;
        }

        private void Add(ProfilePreset preset)
        {
            _presets.RemoveAll(p => p.ProfileName == preset.ProfileName && p.PresetName == preset.PresetName);
            _presets.Add(preset);
        }

        /// <summary>Null when the current profile has no preset of the current name.</summary>
        public ProfilePreset Current
        {
            get { return _presets.Find(p => p.ProfileName == CurrentProfileName && p.PresetName == CurrentPresetName); }
        }

        /// <summary>The presets of a profile as (name, localised caption), in load order.</summary>
        public List<KeyValuePair<string, string>> GetPresetsGuiData(string profileName)
        {
            List<KeyValuePair<string, string>> data = new List<KeyValuePair<string, string>>();
            foreach (ProfilePreset preset in _presets)
            {
                if (preset.ProfileName == profileName)
                    data.Add(Utils.GetPair(preset.PresetName, Localiser.GetString(Options.Get.LocalisedRegion, "Presets", preset.PresetName, "Caption")));
            }
            return data;
        }

        /// <summary>Copies the current preset under a new name, replacing any of that name, and selects it.</summary>
        public void CloneCurrent(string presetName)
        {
            ProfilePreset clone = Current.Clone();
            clone.PresetName = presetName;
            Add(clone);
            CurrentPresetName = presetName;
        }

        /// <summary>A profile without any preset gets the default preset, with its pipelines' defaults.</summary>
        public void EnsurePresetsExistForEachProfile(PresetsCache cache, Profiles profiles, PipelineSetClass pipelines)
        {
            foreach (string profileId in profiles.GetProfileIds(Options.Get.Profile))
            {
                if (cache._presets.Exists(p => p.ProfileName == profileId))
                    continue;
                ProfilePreset preset = new ProfilePreset();
                preset.ProfileName = profileId;
                preset.PresetName = cache._defaultPreset;
                preset.CompleteDefaults(profiles.GetProfile(profileId));
                cache.Add(preset);
            }
        }

        /// <summary>
        /// Fills in, in every preset, the pipelines its profile lists and it lacks, with their
        /// defaults. (The object data of the source file, which the object options of ExportUtils
        /// hold, is left as it is.)
        /// </summary>
        public void ReplaceAddModifyObjectDataWithDefaults(PresetsCache cache, Profiles profiles, PipelineSetClass pipelines, ExportEnvironment ee)
        {
            foreach (ProfilePreset preset in cache._presets)
            {
                Profile profile = profiles.GetProfile(preset.ProfileName);
                if (profile != null)
                    preset.CompleteDefaults(profile);
            }
        }
    }
}
