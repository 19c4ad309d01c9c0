using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace ExportConfigRunner
{

    /// <summary>
    /// Singleton access, helper methods for processing export config files & extracting export parameters.
    /// </summary>
    class ExportWizardConfig
    {
        #region singleton implementation
        // ExportWizardConfig is a singleton
        /// <summary>
        /// Access to singleton instance of ExportWizardConfig
        /// </summary>
        internal static ExportWizardConfig Get { get { return _exportWizardConfig; } }
        private static ExportWizardConfig _exportWizardConfig = new ExportWizardConfig();
        #endregion

        #region Initialisation
        /// <summary>
        /// Initialise the XmlDocument representation of an ExportWizardConfig.xml file
        /// </summary>
        /// <param name="exportWizardConfigfile">The ExportWizardConfig.xml file</param>
        internal void InitDoc(string exportWizardConfigfile)
        {
            _document.XmlResolver = null;
            // A null resolver stops Load from resolving external DTDs or entities.
            _document.Load(exportWizardConfigfile);
        }
        #endregion

        #region public methods
        /// <summary>
        /// Extract the validation ids required for a pipeline
        /// </summary>
        /// <param name="profileId">Profile to query</param>
        /// <param name="pipelineId">Pipeline to query</param>
        /// <returns>The list of required validation names</returns>
        internal List<String> GetValidationIdsRequiredForPipelineId(string profileId, string pipelineId)
        {
            string validationsXpath = "";
            validationsXpath += "/Obj";
            // profileId is pasted into the XPath literal; a value holding a single quote breaks
            // the expression.
            validationsXpath += "/Objects/Object[@name='" + profileId + "']";
            validationsXpath += "/Objects/Object[@type='Validations']";
            validationsXpath += "/Objects/*"; // /@name what the validation is called
                                              // /@requires which pipeline is is a required by - if one pipeline then will be scaler, if more then pipe delimeted

            XmlNodeList validations = _document.DocumentElement.SelectNodes(validationsXpath);
            List<String> validationNames = new List<String>();

            foreach (XmlElement validation in validations)
            {
                XmlNode requirements = validation.SelectSingleNode("./@requires");
                // A validation element with no name attribute makes this throw
                // NullReferenceException.
                string name = validation.SelectSingleNode("./@name").Value;

                // A validation with no requires attribute applies to every pipeline.
                if (requirements == null)
                {
                    validationNames.Add(name);
                    continue;
                }

                string reqs = requirements.Value;
                // requires is a single pipeline id or several joined by '|', e.g. "P0|P3".
                string[] pipelineIdRequirements = reqs.Split('|');
                if ( TUtils<String>.IsInList(pipelineIdRequirements, pipelineId) )
                {
                    validationNames.Add(name);
                }
            }

            return validationNames;
        }

        internal List<String> GetValidationIdsRequiredForPipelineIds(string profileId, List<String> pipelineIds)
        {
            List<String> validationIdList = new List<String>();

            foreach (string pipelineId in pipelineIds)
            {
                TUtils<String>.Append(validationIdList, GetValidationIdsRequiredForPipelineId(profileId, pipelineId));
            }

            // One validation can be required by several pipelines, so the merged list is
            // de-duplicated.
            validationIdList = TUtils<String>.GetRemovedDuplicates(validationIdList);
            return validationIdList;
        }
        #endregion

        internal string GetValidationIdsAliasValue(string profileId, List<String> pipelineIds)
        {
            string validationIdsValue = "";
            foreach (string requiredValidationid in GetValidationIdsRequiredForPipelineIds(profileId, pipelineIds))
            {
                validationIdsValue += "," + requiredValidationid;
            }

            // With no validations the empty string is returned; otherwise the leading comma is
            // dropped, e.g. ",a,b" becomes "a,b".
            if (validationIdsValue.Length == 0)
            {
                return validationIdsValue;
            }
            else
            {
                return validationIdsValue.Substring(1);
            }
        }

        #region private data
        private XmlDocument _document = new XmlDocument();
        #endregion
    }
}
