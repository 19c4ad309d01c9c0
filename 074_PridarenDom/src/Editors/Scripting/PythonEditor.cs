using Pridaren.Editors.Models;
using Sce.Atf.Controls.SyntaxEditorControl;

namespace Pridaren.Dom.Editors.Scripting
{
    /// <summary>
    /// Document client for Python scripts with the same setup as LuaEditor except for language and
    /// extension.
    /// </summary>
    public class PythonEditor : ScriptEditor
    {
        public override DocumentClientInfo EditorInfo
        {
            get
            {
                // Rebuilt on every read, like LuaEditor, so each caller gets its own copy.
                return new DocumentClientInfo()
                {
                    NewIconName = null,
                    OpenIconName = null,
                    MultiDocument = true,
                    FileType = Localization.PythonScript,
                    Extensions = new string[] { "py" },
                };
            }
        }

        protected override void ConfigureEditorControl(ISyntaxEditorControl editorControl)
        {
            editorControl.SetLanguage(Languages.Python);
        }
    }
}
