using System.Windows.Forms;
using SetLib;

namespace ExportWizard
{
    /// <summary>The wizard's main panel: profile, preset and pipelines chosen for the export.</summary>
    public interface IProfilePresetEditor
    {
        void InitGui(Profiles profiles, PresetsCache presetsCache);
        ProfilePreset ProfilePreset { get; }
        Button GetCancelButton();
        Button GetExportButton();
    }

    /// <summary>The options of one pipeline, edited in a dialog.</summary>
    public interface IPipelinePresetEditor
    {
        void InitGui(Pipeline pipeline, Profile profile);
        Form GetForm();
        /// <summary>Shows the form on the given preset (null: none yet); the edited preset, or null when cancelled.</summary>
        PipelinePreset GetPipelinePreset(Form form, string pipelineId, PipelinePreset preset);
    }
}
