/*
 * Builds an editable property set from a pipeline's dynamic argument requests and keeps one string
 * value per argument key in a dictionary that every CustomProperty it creates writes into. The
 * constructor seeds each key with its default and records each dropdown's choices as a map from
 * choice key to choice value. After that, values can be read raw or translated through that map,
 * returned as a dictionary or as a run of "-alias key=value" options, overwritten from outside, or
 * re-matched against another pipeline's dropdown choices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SetLib;

namespace ExportWizard
{
    public class DynaProp : CustomClass
    {
        /// <summary>
        /// Shared with every CustomProperty added here; it holds the raw value for each key, which
        /// for a dropdown is the choice key.
        /// </summary>
        Dictionary<string, string> _keyValues = new Dictionary<string, string>();

        /// <summary>
        /// For each argument key, maps choice key to choice value; an argument without dropdown
        /// choices gets an empty map.
        /// </summary>
        Dictionary<string, Dictionary<string, string>> _enums = new Dictionary<string, Dictionary<string, string>>();

        public DynaProp(Pipeline pipeline)
        {
            int aliases = 0;

            foreach (Process process in pipeline.ProcessSet)
            {

                foreach (DynamicArgRequest arg in process.DynamicArgRequestList)
                {
                    // When several processes request the same key, the first default is kept and
                    // later requests share that entry.
                    if (!_keyValues.ContainsKey(arg.Key))
                    {
                        _keyValues.Add(arg.Key, arg.Default);
                    }

                    List<string> _guiArgs = new List<string>();
                    string guiType = "";
                    if (arg.Gui != null)
                    {
                        // The type is lowered first, so the comparison ignores case.
                        guiType = arg.Gui.Type.ToLower();

                        if (guiType.Equals("dropdown"))
                        {
                            // The list is flattened as key, value, key, value so
                            // GetKeyValueDictionary can pair it back up; for example, choices
                            // (fast, Fast mode) and (slow, Slow mode) give [fast, Fast mode, slow,
                            // Slow mode].
                            foreach (Choice choice in arg.Choices)
                            {
                                _guiArgs.Add(choice.Key);
                                _guiArgs.Add(choice.Value);
                            }
                        }
                    }
                    // Only the first request for a key sets its choice map.
                    if (!_enums.ContainsKey(arg.Key))
                    {
                        _enums.Add(arg.Key, GetKeyValueDictionary(_guiArgs));
                    }


                    // Under the "external" profile, an argument becomes a property only if both it
                    // and its process's argument list are visible; any other profile shows them
                    // all. Hidden arguments still keep their value in _keyValues, so they still
                    // appear in the aliases output.
                    if (!Options.Get.Profile.Equals("external") || arg.Visible)
                    {
                        if (!Options.Get.Profile.Equals("external") || process.ArgRequestListVisible)
                        {
                            CustomProperty prop;

                            // The caption becomes the displayed name and the process's list
                            // caption becomes the category. The description joins the default and
                            // the argument's own description, for example "Default:
                            // 5\nDescription: ...".
                            prop = new CustomProperty(arg.Caption, _keyValues, arg.Key, process.ArgRequestListCaption,
                                "Default: " + arg.Default + "\nDescription: " + arg.Description, guiType, _guiArgs, arg.ArgVal);
                            Add(prop);

                            aliases++;
                        }
                    }

                }
            }
        }

        internal IEnumerator GetKeyEnumerator()
        {
            return _keyValues.Keys.GetEnumerator();
        }

        internal Dictionary<string, string> GetAliases()
        {
            return _keyValues;
        }

        public Dictionary<string, string> GetOutputAliases()
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();

            IEnumerator enumerator = GetKeyEnumerator();
            while (enumerator.MoveNext())
            {
                string key = enumerator.Current as string;

                // Values pass through the choice map, so a dropdown comes out as its choice value
                // rather than its key.
                dict.Add(key, GetDataValueForKey(key, false));
            }

            return dict;
        }

        /// <summary>
        /// Each key adds "-alias key=value " using the translated value, which leaves a trailing
        /// space. For example, key mode holding fast with choice (fast, Fast mode) gives "-alias
        /// mode=Fast mode ". With no keys the result is empty.
        /// </summary>
        public string GetAliasesString()
        {
            string aliases = "";

            IEnumerator enumerator = GetKeyEnumerator();
            while (enumerator.MoveNext())
            {
                string key = enumerator.Current as string;

                aliases += "-alias ";
                aliases += key;
                aliases += "=";
                aliases += GetDataValueForKey(key, false);
                aliases += " ";
            }

            return aliases;
        }

        private Dictionary<string, string> KeyValues
        {
            get { return _keyValues; }
            set { _keyValues = value; }
        }

        private Dictionary<string, string> GetKeyValueDictionary(List<string> list)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            // Reads items in pairs; a list of odd length would index past its end, and a repeated
            // choice key makes Add throw.
            for (int i = 0; i < list.Count; i += 2)
            {
                dict.Add(list[i], list[i + 1]);
            }

            return dict;
        }

        /// <summary>
        /// Returns null when the key has no map, and GetDataValueForKey depends on this.
        /// </summary>
        private Dictionary<string, string> GetEnumsForKey(string key)
        {
            try
            {
                return _enums[key];
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// With getEnum true the raw stored value is returned; with false it is looked up in the
        /// key's choice map. Every lookup failure is swallowed: an unknown key gives "", and a null
        /// map or a value missing from the map leaves the raw value. For example, stored "fast"
        /// with map {fast: Fast mode} returns "Fast mode", while stored "custom" returns "custom".
        /// </summary>
        public string GetDataValueForKey(string key, bool getEnum)
        {
            string val = "";

            try
            {
                val = _keyValues[key];
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
            }

            if (getEnum)
            {
                return val;
            }

            Dictionary<string, string> dict = GetEnumsForKey(key);
            try
            {
                val = dict[val];
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
            }
            return val;
        }

        /// <summary>
        /// Adds keys that were absent and overwrites the rest. Keys added this way have no
        /// CustomProperty and no choice map, so they read back raw. Because the dictionary is
        /// shared, existing properties see the new values.
        /// </summary>
        public void OverrideKeyValues(Dictionary<string, string> over)
        {
            IEnumerator enumerator = over.Keys.GetEnumerator();
            while (enumerator.MoveNext())
            {
                string key = enumerator.Current as string;

                OverrideKeyValue(_keyValues, key, over[key]);
            }
        }

        public void OverrideKeyValue(Dictionary<string, string> dictionary, string key, string value)
        {
            if (dictionary.ContainsKey(key))
            {
                dictionary[key] = value;
            }
            else
            {
                dictionary.Add(key, value);
            }
        }

        /// <summary>
        /// Turns each value into its display form, finds the choice with that display text in the
        /// named pipeline and stores that choice's key. This carries values over between pipelines
        /// whose choices share display text but use different keys. A key with no match keeps its
        /// current value.
        /// </summary>
        internal void MatchDropDown(string pipelineId)
        {
            List<string> keys = new List<string>();
            List<string> values = new List<string>();

            Pipeline p = PipelineSetClass.GetNamedPipeline(pipelineId, PipelineSetClass.Get);

            IEnumerator enumerator = GetKeyEnumerator();
            while (enumerator.MoveNext())
            {
                string key = enumerator.Current as string;

                string value = GetDataValueForKey(key, false);

                string newValue = GetDropdownValue(p, key, value);

                if (newValue != null)
                {
                    keys.Add(key);
                    values.Add(newValue);
                }
            }

            // Writes are collected first and applied only after the key enumeration ends, so the
            // dictionary is not changed while its enumerator is in use.
            for (int i = 0; i < keys.Count; i++)
            {
                _keyValues[keys[i]] = values[i];
            }
        }

        /// <summary>
        /// Searches every request with this key across all processes and returns the key of the
        /// first choice whose value matches; null means no match.
        /// </summary>
        private string GetDropdownValue(Pipeline p, string key, string value)
        {
            foreach (Process process in p.ProcessSet)
            {
                foreach (DynamicArgRequest dynamicArgRequest in process.DynamicArgRequestList)
                {
                    if (dynamicArgRequest.Key == key)
                    {
                        foreach (Choice choice in dynamicArgRequest.Choices)
                        {
                            if (value == choice.Value)
                            {
                                return choice.Key;
                            }
                        }
                    }
                }
            }
            return null;
        }
    }
}
