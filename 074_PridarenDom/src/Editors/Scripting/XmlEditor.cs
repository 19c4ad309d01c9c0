using Pridaren.Collections;
using Pridaren.Editors.Models;
using Sce.Atf.Controls.SyntaxEditorControl;

namespace Pridaren.Dom.Editors.Scripting
{
    /// <summary>
    /// XML file editor using a SyntaxEditorControl that operates in XML language mode.</summary>
    public class XmlEditor : ScriptEditor
    {
        public override DocumentClientInfo EditorInfo
        {
            get
            {
                // A new descriptor is built on every read; only files with the xml extension are
                // handled, and several may be open at once.
                return new DocumentClientInfo
                {
                    NewIconName = null,
                    OpenIconName = null,
                    MultiDocument = true,
                    FileType = Localization.XmlFile,
                    Extensions = new string[]
                    {
                        "xml"
                    }
                };
            }
        }

        /// <summary>
        /// XML language mode gives element and attribute highlighting.
        /// </summary>
        protected override void ConfigureEditorControl(ISyntaxEditorControl editorControl)
        {
            editorControl.SetLanguage(Languages.XML);
        }
    }
}
