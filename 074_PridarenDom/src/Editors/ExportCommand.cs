/*
 * Adds an Export item to the File menu that writes the active editor's master collection through
 * an exporter plugin chosen by file extension. Each availability check rebuilds the map from
 * extension to exporter, and the save-dialog filter, from every IDomExporter plugin that can
 * export the current collection. Running the command shows a save dialog with that filter and
 * dispatches on the chosen file's extension, so it depends on a check having filled the map first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Pridaren.Editors.Commands;
using Pridaren.Editors.Plugins;
using Pridaren.Collections;
using Pridaren.Editors.Models;
using Pridaren.Editors.Services;

namespace Pridaren.Dom.Editors
{
    //Export command used to export dom editor.
    public class ExportCommand : EditorCommandPlugin
    {
        // commands
        enum ExportCommands
        {     Export
        }

        //----------- Export Command ----------//
        private Form m_mainForm = null;

        /// <summary>
        /// Constructor; initializes base class</summary>
        public ExportCommand()
        {
        }

        protected override bool Init(PluginDictionary plugins)
        {
            bool result = base.Init(plugins);

            //init
            m_mainForm = null;
            // Places the command in the File menu's FileOther group, labelled with the localized
            // export text plus "...".
            CommandServices.RegisterCommand(CommandService,
                    ExportCommands.Export, StandardMenu.File, StandardCommandGroup.FileOther,
                    Localization.Export + "...", Localization.Export, this);           
            return result;
        }

        protected override string GetCommandName(object commandTag, DomEditor editor)
        {
            return Localization.Export;
        }

        private Dictionary<string, IDomExporter> m_extensions = new Dictionary<string, IDomExporter>();
        private string m_filter = "";

        /// <summary>
        /// Checks whether the export command can be done, or does it.
        /// When checking, collects the exporters that can export the editor's document.</summary>
        protected override bool DoCommand(object commandTag, DomEditor editor, bool doing)
        {
            // Availability check; the map and filter are rebuilt here, not in Init, so they follow
            // the current editor's collection.
            if (!doing)
            {
                PluginDictionary pd = Singleton<PluginDictionary>.Instance;

                //init everytime
                m_filter = "";
                // Cleared each time so exporters that can no longer export this collection do not
                // stay listed.
                m_extensions.Clear();
                foreach (IDomExporter expt in pd.GetPlugins<IDomExporter>())
                {
                    if (expt.CanExport(editor.Context.MasterCollection))
                        Register(expt.FileExtension, expt.Description, expt);
                }
                // Enabled only when at least one exporter qualifies and the tag is the Export
                // command.
                if (m_extensions.Count > 0 && ExportCommands.Export.Equals(commandTag))
                    return true;
                else
                    return false;
            }

            else 
            {
                if (commandTag is ExportCommands &&
                    (ExportCommands)commandTag == ExportCommands.Export)
                {
                    SaveFileDialog dialog = new SaveFileDialog();
                    dialog.Filter = m_filter;
                    dialog.AddExtension = true;
                    dialog.FilterIndex = 0;
                    dialog.OverwritePrompt = true;
                    dialog.ValidateNames = true;

                    // A cancelled dialog returns false without exporting.
                    if (dialog.ShowDialog(m_mainForm) != DialogResult.OK)
                        return false;
                    
                    // Normalized the same way Register normalizes keys, e.g. "Scene.TXT" gives
                    // ".TXT", then "txt".
                    string ext = Path.GetExtension(dialog.FileName);
                    ext = ext.Replace(".", "");
                    ext = ext.Trim().ToLower();
                    IDomExporter expt;
                    // An extension with no registered exporter only shows a message; the method
                    // still returns true.
                    if (m_extensions.TryGetValue(ext, out expt))
                    {
                        expt.Export(dialog.FileName, editor.Context.MasterCollection);
                    }
                    else
                        MessageBox.Show(m_mainForm, ext + ": " + Localization.UnsupportedExtension);
                }
                return true;
            }
        }

        /// <summary>
        /// Registers a new dom exporter against its file extension</summary>
        /// <param name="fileExt">The dom file extension for this exporter</param>
        /// <param name="description">The description for this exporter</param>
        /// <param name="expt">The exporter for registration</param>
        private void Register(string fileExt, string description, IDomExporter expt)
        {
            if (fileExt == null || expt == null)
                throw new ArgumentNullException();

            // Strips every dot, trims and lowercases, so ".TXT" and "txt" both become the key
            // "txt".
            fileExt = fileExt.Replace(".", "");
            fileExt = fileExt.Trim().ToLower();
            // An extension that is empty after stripping, such as ".", is rejected.
            if (fileExt.Length == 0)
                throw new ArgumentException();
            // The first exporter registered for an extension is kept; later ones are ignored.
            if (m_extensions.ContainsKey(fileExt))
                return;

            description = (description == null) ? "" : description.Trim();

            //update formatted filter and the list
            if (string.IsNullOrEmpty(m_filter))
                m_filter = string.Format("{0} (*.{1})|*.{1}", description, fileExt);
            else
                m_filter += string.Format("|{0} (*.{1})|*.{1}", description, fileExt);
            // For description "Text" and extension "txt" the first filter entry is "Text
            // (*.txt)|*.txt"; each later entry is appended after a "|".
            m_extensions[fileExt] = expt;
        }
    }
}
