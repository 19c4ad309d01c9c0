/*
 * Declares two enumerations: two focus script kinds and three blend tree kinds.
 */
namespace Home.Editors.RepertoireEditor.Runtime
{
    public enum FocusAppScriptType
    {
        MiniFocus,
        FullFocus
    }

    public enum BlendTreeType
    {
        skeletal,
        blendShape,
        undefined
    }
}
