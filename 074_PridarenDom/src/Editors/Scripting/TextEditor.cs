using Pridaren.Collections;
using Pridaren.Editors.Models;
using Sce.Atf.Controls.SyntaxEditorControl;

namespace Pridaren.Dom.Editors.Scripting
{
    /// <summary>
    /// Text file (*.txt) editor using a SyntaxEditorControl without language specified.</summary>
    public class TextEditor : ScriptEditor
    {
        public override DocumentClientInfo EditorInfo
        {
            get
            {
                // A new descriptor is built on every read; only files with the txt extension are
                // handled, and several may be open at once.
                return new DocumentClientInfo
                {
                    NewIconName = null,
                    OpenIconName = null,
                    MultiDocument = true,
                    FileType = Localization.TextFile,
                    Extensions = new string[]
                    {
                        "txt"
                    }
                };
            }
        }

        /// <summary>
        /// Plain text mode, so no syntax highlighting rules apply.
        /// </summary>
        protected override void ConfigureEditorControl(ISyntaxEditorControl editorControl)
        {
            editorControl.SetLanguage(Languages.TXT);
        }
    }
}
