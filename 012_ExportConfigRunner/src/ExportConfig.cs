using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace ExportConfigRunner
{
    /// <summary>
    /// Singleton access, helper methods for processing export config files & extracting export parameters.
    /// </summary>
    class ExportConfig
    {
        #region singleton implementation
        // ExportConfig is a singleton
        /// <summary>
        /// Access to singleton instance of ExportConfig
        /// </summary>
        internal static ExportConfig Get { get { return _exportConfig; } }
        private static ExportConfig _exportConfig = new ExportConfig();
        #endregion

        #region Initialisation
        /// <summary>
        /// Initialise the XmlDocument representation of a exportconfig.out.xml file
        /// </summary>
        /// <param name="profilePresetfile">The exportconfig.out.xml file</param>
        internal void InitDoc(string profilePresetfile)
        {
            // Only InvalidOperationException is caught, which XmlSerializer raises for malformed
            // or mismatched XML; on that path _obj stays null and _document may stay unloaded, so
            // later calls fail.
            try
            {
                // The file is read twice: once into the typed Obj tree for pipeline lookups, and
                // once into _document for the XPath queries.
                XmlSerializer deserializer = new XmlSerializer(typeof(Obj));
                System.IO.TextReader reader = new System.IO.StreamReader(profilePresetfile);
                _obj = (Obj)deserializer.Deserialize(reader);
                reader.Close();

                // A null resolver stops Load from fetching external DTDs or entities named in the
                // file.
                _document.XmlResolver = null;
                _document.Load(profilePresetfile);
            }
            catch (System.InvalidOperationException)
            {

            }
        }
        #endregion

        #region public methods
        internal string GetProfileId()
        {
            XmlElement docElem = _document.DocumentElement;
            // Throws NullReferenceException if the profileName param is missing, because the "as"
            // cast yields null.
            return (docElem.SelectSingleNode("/Obj/Param[@key='profileName']/@value") as XmlAttribute).Value;
        }

        /// <summary>
        /// Get the command line aliases string for pipeline
        /// </summary>
        /// <param name="pipelinename">The name of the pipeline to get the alias string for</param>
        /// <returns>The string of commandline aliases</returns>
        internal string GetCommandLineAliases(string pipelinename)
        {
            Obj pipelinePresets = GetPipelinePresets(pipelinename);
            if (pipelinePresets == null)
            {
                return "";
            }
            Obj aliasesObj = pipelinePresets.GetTypedChild("aliases");
            return GetAliasesString(aliasesObj);
        }

        /// <summary>
        /// Get the command line options string for pipeline
        /// </summary>
        /// <param name="pipelinename">The name of the pipeline to get the options string for</param>
        /// <returns>The string of commandline options</returns>
        internal string GetCommandLineOptions(string pipelinename)
        {
            Obj pipelinePresets = GetPipelinePresets(pipelinename);
            if (pipelinePresets == null)
            {
                return "";
            }

            Obj aliasesObj = pipelinePresets.GetTypedChild("aliases");
            Obj togglesObj = pipelinePresets.GetTypedChild("toggles");

            // The single space keeps the last alias and the -indices flag apart; with no aliases
            // the result starts with a space.
            string optionCommands = GetAliasesString(aliasesObj) + " " + GetIndicesString(togglesObj);

            return optionCommands;
        }

        /// <summary>
        /// Get the Obj from the _obj tree that relates to the pipelinename
        /// </summary>
        /// <param name="pipelinename">The name of the pipeline to get the presets for</param>
        /// <returns>The Obj relating to the presets for the pipelinename</returns>
        private Obj GetPipelinePresets(string pipelinename)
        {
            Obj pipelinePresets = null;
            // Returns the first match only; children with no pipelineName param throw from
            // GetParam and are skipped by the catch.
            foreach (Obj obj in _obj.Objects)
            {
                try
                {
                    if (obj.GetParam("pipelineName").Value.Equals(pipelinename))
                    {
                        pipelinePresets = obj;
                        break;
                    }
                }
                catch (System.NullReferenceException)
                {

                }
            }
            return pipelinePresets;
        }

        /// <summary>
        /// Get the aliases string for command line
        /// </summary>
        /// <param name="aliasesObj">The Obj representing aliases</param>
        /// <returns>The string of command line aliases</returns>
        private string GetAliasesString(Obj aliasesObj)
        {
            string aliasCommands = "";

            // Each entry ends with a trailing space, e.g. key A, value b gives: -alias "A=b"
            // followed by a space.
            foreach (Param param in aliasesObj.Params)
            {
                aliasCommands += "-alias \"";
                aliasCommands += param.Key;
                aliasCommands += "=";
                aliasCommands += param.Value;
                aliasCommands += "\" ";
            }

            return aliasCommands;
        }

        /// <summary>
        /// Get the indeces string for command line (1 0 0 1 -> 0 3)
        /// </summary>
        /// <param name="togglesObj">The Obj representing toggles</param>
        /// <returns>The string of command line indeces</returns>
        private string GetIndicesString(Obj togglesObj)
        {
            // The toggle string is the param whose key is empty; every character other than '1'
            // counts as off.
            char[] charArray = togglesObj.GetParam("").Value.ToCharArray();
            string indicesCommmand = "-indices \"";

            int len = charArray.Length;
            for (int i = 0; i < len; ++i)
            {
                if (charArray[i].Equals('1'))
                {
                    // Positions are zero-based, e.g. "1001" gives -indices "0 3 " with a trailing
                    // space inside the quotes; all zeros gives -indices "".
                    indicesCommmand += i.ToString() + " ";
                }
            }

            indicesCommmand += "\"";

            return indicesCommmand;
        }

        /// <summary>
        /// Get a list of names for pipelines that are to be run in the profile
        /// Makes use of an Obj return
        /// </summary>
        /// <returns>The list of pipeline names</returns>
        internal List<String> GetPipelinesToRun()
        {
            List<String> pipelines = new List<String>();

            foreach (Param param in _obj.GetTypedChild("pipelineIds").Params)
            {
                // Only the exact value "1" selects a pipeline; output keeps the file's order.
                if (param.Value == "1")
                {
                    pipelines.Add(param.Key);
                }
            }

            return pipelines;
        }

        internal string GetProfileAliasesString()
        {
            string aliasesXpath = "/Obj/Objects/Object[@type='profileAliases']/Param";
            XmlNodeList aliasesParams = _document.DocumentElement.SelectNodes(aliasesXpath);
            Dictionary<string, string> aliases = new Dictionary<string, string>();
            foreach (XmlElement aliasParam in aliasesParams)
            {
                // Dictionary.Add throws ArgumentException on a duplicate alias key.
                aliases.Add(aliasParam.GetAttribute("key"), aliasParam.GetAttribute("value"));
            }

            string aliasesString = "";
            foreach (KeyValuePair<string, string> keypair in aliases)
            {
                // Each alias is prefixed by a space, so the result starts with one unless it is
                // empty.
                aliasesString += " -alias \"" + keypair.Key + "=" + keypair.Value + "\"";
            }

            return aliasesString;
        }

        internal string GetProfileName()
        {
            // SelectSingleNode returns null when profileName is absent, so this throws
            // NullReferenceException.
            return _document.DocumentElement.SelectSingleNode("/Obj/Param[@key='profileName']/@value").Value;
        }

        #endregion

        #region private data
        private Obj _obj;
        private XmlDocument _document = new XmlDocument();
        #endregion
    }
}
