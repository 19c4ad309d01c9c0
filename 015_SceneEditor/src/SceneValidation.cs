using Home.Plugin;
using Home.Plugin.Controls;
using Pridaren.Editors.Services;
using Pridaren.Utilities;
using System.Windows.Forms;

namespace SceneEditor
{
    /// <summary>
    /// Basic class to allow the scene validation plugin framework to be called and have it's results handled
    /// with a default form. Useful for getting feedback prior to operations such as:
    /// File save, asset load.
    /// </summary>
    public static class SceneValidation
    {
        /// <summary>
        /// Runs the plugin framework and forward the results onto a reporting dialog.
        /// This is a blocking call until the form is closed (by the users choice or by the scene not having any 
        /// issues).
        /// </summary>
        public static bool Run(PluginFramework framework, bool showFormOnError, bool disableProceedAnyway)
        {
            // Stored so ShowResults can be called again later on the same results without
            // re-running the plugins.
            m_lastFramework = framework;
            m_lastResults = framework.ProcessPlugins();
            return ShowResults(true, showFormOnError, disableProceedAnyway);
        }

        /// <summary>
        /// Reprocesses the last results to much the given data to determine what gets shown.
        /// </summary>
        public static bool ShowResults(bool useOutputService,
            bool showFormOnError,
            bool disableProceedAnyway)
        {
            if (m_lastFramework != null && m_lastResults != null)
            {
                if (useOutputService)
                {
                    OutputResults(m_lastResults);
                }

                if (showFormOnError)
                {
                    // The shared form is recreated after being disposed, since a closed form can't
                    // be shown again.
                    if (m_validationResultsForm.IsDisposed)
                    {
                        m_validationResultsForm = new PluginResultForm();
                    }

                    m_validationResultsForm.DisableProceedAnyway = disableProceedAnyway;
                    DialogResult result = DialogResult.OK;
                    // Only the first plugin's result decides whether the form is shown and what is
                    // returned; the form is shown only when it has errors or fatals.
                    if (m_lastResults.Results.Count > 0 && (m_lastResults.Results[0].Errors.Count > 0 || m_lastResults.Results[0].Fatals.Count > 0))
                    {
                        if (m_lastFramework.EnableLogging)
                        {
                            m_validationResultsForm.BindData(m_lastResults, m_lastFramework.LogFile);
                        }
                        else
                        {
                            m_validationResultsForm.BindData(m_lastResults);
                        }
                        result = m_validationResultsForm.ShowDialog();
                    }

                    // Any dialog result other than OK, including a cancelled form, means the
                    // caller should stop.
                    if (result != DialogResult.OK)
                    {
                        return false;
                    }
                    return true;
                }
                else
                {
                    if (m_lastResults.Results.Count > 0 && (m_lastResults.Results[0].Errors.Count > 0 || m_lastResults.Results[0].Fatals.Count > 0))
                    {
                        return false;
                    }
                    return true;
                }
            }

            // With nothing processed yet the result counts as passed.
            return true;
        }

        static void OutputResults(PluginResultsSet results)
        {
            // only if we have results to talk about
            if (results.Results.Count > 0 && results.Results[0].All.Count > 0)
            {
                OutDevice.OutLine(MessageType.kInformation, "------------------------------------------------------------------  Validation Results  -----------------------------------------------------------------\n");

                // show results in the output window in a hopefully sensible ordering.
                foreach (PluginResult result in results.Results)
                {

                    foreach (Home.Plugin.PluginMessage fatal in result.Fatals)
                    {
                        OutDevice.OutLine(MessageType.kError, "Validation - Fatal: " + fatal.Message);
                    }
                    foreach (Home.Plugin.PluginMessage error in result.Errors)
                    {
                        OutDevice.OutLine(MessageType.kError, "Validation: " + error.Message);
                    }
                    foreach (Home.Plugin.PluginMessage warning in result.Warnings)
                    {
                        OutDevice.OutLine(MessageType.kWarning, "Validation: " + warning.Message);
                    }
                    foreach (Home.Plugin.PluginMessage message in result.Messages)
                    {
                        OutDevice.OutLine(MessageType.kInformation, "Validation: " + message.Message);
                    }
                }
                OutDevice.OutLine(MessageType.kInformation, "-----------------------------------------------------------------------------------------------------------------------------------------------------------\n");
            }
        }

        /// <summary>
        /// Default validation results form.
        /// </summary>
        static PluginResultForm m_validationResultsForm = new PluginResultForm();

        /// <summary>
        /// Because of the way in which the framework is currently written we store the results and framework
        /// info from when we last processed, this is incase that scene editors want to handle their own
        /// meesage handling.
        /// </summary>
        static PluginResultsSet m_lastResults;
        static PluginFramework m_lastFramework;
    }
}
