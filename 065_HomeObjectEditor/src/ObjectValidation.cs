/*
 * Runs the validation plugins of a PluginFramework and writes every message to the output service.
 * It returns whether the caller may go on. Only the first result's errors and fatals decide
 * failure. A single results form is shared across calls and is created again once it has been
 * disposed.
 */
using System;
using Home.Plugin;
using Pridaren.Editors.Host;
using Pridaren.Utilities;
using System.Windows.Forms;
using Home.Plugin.Controls;
using Home.Core;

namespace Home.ObjectEditor
{
    public static class ObjectValidation
    {
        /// <summary>
        /// Returns false when processing throws, when the first result has errors or fatals and no
        /// form is shown, or when the shown form closes with anything but OK. It returns true
        /// otherwise. When showFormOnError is set and there are no errors or fatals, no dialog
        /// appears and the result is true.
        /// </summary>
        public static bool Run(PluginFramework framework, OutputService output, bool showFormOnError, bool disableProceedAnyway)
        {
            PluginResultsSet results = null;
            try
            {
                results = framework.ProcessPlugins();
            }
            catch (Exception ex)
            {
                // An exception during processing is shown to the user and written to the output.
                // The method then returns false before any results are read.
                MessageBox.Show(ex.Message, ApplicationLocalisation.Instance.GetPhrase("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                output.Out(MessageType.Error, ex.Message);
                return false;
            }

            OutputResults(output, results);

            if (showFormOnError)
            {
                if (m_validationResultsForm.IsDisposed) m_validationResultsForm = new PluginResultForm();
                m_validationResultsForm.DisableProceedAnyway = disableProceedAnyway;
                DialogResult dialogResult = DialogResult.OK;
                if (results.Results.Count > 0 && (results.Results[0].Errors.Count > 0 || results.Results[0].Fatals.Count > 0))
                {
                    // When the framework logs, the log file is passed to the form as well.
                    if (framework.EnableLogging) m_validationResultsForm.BindData(results, framework.LogFile);
                    else m_validationResultsForm.BindData(results);
                    dialogResult = m_validationResultsForm.ShowDialog();
                }

                if (dialogResult != DialogResult.OK) return false;
                return true;
            }
            else
            {
                if (results.Results.Count > 0 && (results.Results[0].Errors.Count > 0 || results.Results[0].Fatals.Count > 0)) return false;
                return true;
            }
        }

        /// <summary>
        /// Writes only when the first result has at least one message. It then lists every result
        /// between two separator lines, with fatals first, then errors, warnings and plain
        /// messages.
        /// </summary>
        private static void OutputResults(OutputService output, PluginResultsSet results)
        {
            if (output != null && results.Results.Count > 0 && results.Results[0].All.Count > 0)
            {
                output.Out(MessageType.Message, "------------------------------------------------------------------  Validation Results  -----------------------------------------------------------------\n");
                foreach (PluginResult r in results.Results)
                {
                    foreach (PluginMessage m in r.Fatals) output.Out(MessageType.Error, "Validation - Fatal: " + m.Message + "\n");
                    foreach (PluginMessage m in r.Errors) output.Out(MessageType.Error, "Validation: " + m.Message + "\n");
                    foreach (PluginMessage m in r.Warnings) output.Out(MessageType.Warning, "Validation: " + m.Message + "\n");
                    foreach (PluginMessage m in r.Messages) output.Out(MessageType.Message, "Validation: " + m.Message + "\n");
                }
                output.Out(MessageType.Message, "-----------------------------------------------------------------------------------------------------------------------------------------------------------\n");
            }
        }

        private static PluginResultForm m_validationResultsForm = new PluginResultForm();
    }
}
