/*
 * Maps the older quick-export settings XML for XmlSerializer: saved pipelines, each with a name, a
 * Checked value kept as text, and settings that hold key/value aliases and a list of toggle
 * strings.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SetLib
{
    /// <summary>The pipelines of the older quick-export settings file, read to convert it.</summary>
    public class cPipelines
    {
        /// <summary>
        /// With XmlElement, each SavedPipeline element sits directly under the root with no
        /// wrapping list element; Alias and b are read the same way.
        /// </summary>
        [XmlElement("SavedPipeline")]
        public List<cSavedPipeline> SavedPipeline = new List<cSavedPipeline>();
    }

    public class cSavedPipeline
    {
        public string Name;
        public string Checked;
        public cPipelineSettings PipelineSettings = new cPipelineSettings();
    }

    public class cPipelineSettings
    {
        public cAliases Aliases = new cAliases();
        public cPipelineToggles PipelineToggles = new cPipelineToggles();
    }

    public class cAliases
    {
        [XmlElement("Alias")]
        public List<cAlias> Alias = new List<cAlias>();
    }

    public class cAlias
    {
        public string Key;
        public string Value;
    }

    public class cPipelineToggles
    {
        [XmlElement("b")]
        public List<string> b = new List<string>();
    }
}
