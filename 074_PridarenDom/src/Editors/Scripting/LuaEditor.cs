using Pridaren.Editors.Models;
using Sce.Atf.Controls.SyntaxEditorControl;

namespace Pridaren.Dom.Editors.Scripting
{
    /// <summary>
    /// Document client for Lua scripts; it has no icons and allows several documents open at once.
    /// </summary>
    public class LuaEditor : ScriptEditor
    {
        public override DocumentClientInfo EditorInfo
        {
            get
            {
                // A new info object is built on every read, so callers cannot change shared
                // settings.
                return new DocumentClientInfo()
                {
                    NewIconName = null,
                    OpenIconName = null,
                    MultiDocument = true,
                    FileType = Localization.LuaScript,
                    Extensions = new string[] { "lua" },
                };
            }
        }

        protected override void ConfigureEditorControl(ISyntaxEditorControl editorControl)
        {
            editorControl.SetLanguage(Languages.Lua);
        }
    }
}
