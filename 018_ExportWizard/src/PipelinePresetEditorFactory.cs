/*
 * Chooses and drives the editor that turns a pipeline preset's aliases into an edited preset.
 * GetEditor picks one of two IPipelinePresetEditor classes by whether OptionsConfig reports
 * options for the pipeline's name. The caller must call InitGui first, since it builds the state
 * that GetForm and GetPipelinePreset use. Both editors load the preset's aliases into their model
 * and then pass Edited the form and a getter for the edited aliases.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ExportUtils;
using ExportWizard.OptionsForms;
using SetLib;

namespace ExportWizard
{
    /// <summary>
    /// Gives the editor of a pipeline's options: its own options form where OptionsConfig has one
    /// (non-avatar animation compression), else its dynamic arguments in a property grid.
    /// </summary>
    public static class PipelinePresetEditorFactory
    {
        public static IPipelinePresetEditor GetEditor(Pipeline pipeline, ExportEnvironment ee, string profileId)
        {
            if (OptionsConfig.HasOptions(pipeline.Name))
                return new OptionsFormEditor();
            return new DynamicArgsEditor();
        }

        private class OptionsFormEditor : IPipelinePresetEditor
        {
            private IGroupOptionsForm _options;

            public void InitGui(Pipeline pipeline, Profile profile)
            {
                _options = OptionsConfig.GetOptionsDialog(pipeline.Name, DccComms.DccComms.Get(Options.Get.DccCommsId));
            }

            public Form GetForm() { return _options.GetForm(); }

            public PipelinePreset GetPipelinePreset(Form form, string pipelineId, PipelinePreset preset)
            {
                // A null preset still gives the options form an empty dictionary rather than null.
                _options.SetAliases(preset == null ? new Dictionary<string, string>() : preset.GetAliases());
                // The method group is passed, not its result, so GetAliases runs only after the
                // dialog closes and returns the edited values.
                return Edited(form, pipelineId, _options.GetAliases);
            }
        }

        private class DynamicArgsEditor : IPipelinePresetEditor
        {
            private DynaProp _args;
            private Form _form;

            public void InitGui(Pipeline pipeline, Profile profile)
            {
                _args = new DynaProp(pipeline);
                _form = new Form { Text = pipeline.Name, Size = new Size(420, 400) };
                // The grid is first in the collection, so it is docked last and fills what the
                // bottom-docked buttons leave; Cancel, added last, sits lowest with OK above it.
                PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = _args, ToolbarVisible = false };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
                _form.Controls.AddRange(new Control[] { grid, ok, cancel });
                // Enter and Escape press OK and Cancel; each button's DialogResult closes the
                // modal form and becomes what ShowDialog returns in Edited.
                _form.AcceptButton = ok;
                _form.CancelButton = cancel;
            }

            public Form GetForm() { return _form; }

            /// <summary>The arguments start from the preset's aliases; OK gives a preset with the edited values.</summary>
            public PipelinePreset GetPipelinePreset(Form form, string pipelineId, PipelinePreset preset)
            {
                // Without a preset the arguments keep the values DynaProp built from the pipeline.
                if (preset != null)
                    _args.OverrideKeyValues(preset.GetAliases());
                return Edited(form, pipelineId, _args.GetAliases);
            }
        }

        /// <summary>Shows the form; on OK a preset of the pipeline holding the edited aliases, else null.</summary>
        private static PipelinePreset Edited(Form form, string pipelineId, System.Func<Dictionary<string, string>> aliases)
        {
            // Any result but OK, including closing the window, builds no preset.
            if (form.ShowDialog() != DialogResult.OK)
                return null;
            PipelinePreset edited = new PipelinePreset();
            // The new preset carries only the given id and the aliases; nothing else comes from
            // the preset passed in.
            edited.Id = pipelineId;
            edited.SetAliases(aliases());
            return edited;
        }
    }
}
