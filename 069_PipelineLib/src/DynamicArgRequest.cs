using System;
using System.Collections.Generic;

namespace PipelineLib
{
    /// <summary>
    /// An argument a step asks the user for before it runs: its alias key, default value, the
    /// caption and description shown, and the choices offered (name to value).
    /// </summary>
    [Serializable]
    public class DynamicArgRequest
    {
        public string Key;
        public string Default;
        public string Caption;
        public string Description;
        public Dictionary<string, string> Choices = new Dictionary<string, string>();
    }
}
