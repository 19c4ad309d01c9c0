using System.Collections.Generic;
using Pridaren.Collections;
using Pridaren.Editors.Services;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// The Add commands of an editor's context menu: one for each child element that the last
    /// selected object's type allows (and has room for), adding a new constructed object of the
    /// element's type as one undoable step</summary>
    public class StandardAddCommands : EditorCommandPlugin
    {
        public override IEnumerable<object> GetPopupCommandTags(object target, object clicked)
        {
            var tags = new List<object>();
            DomObject parent = GetParent(target as DomEditor);
            if (parent == null)
                return tags;
            foreach (DomMetaElement element in parent.Type.Children)
            {
                // assets come from the asset commands, which ask for their file
                if (element.Type.IsAbstract || new DomObject(element.Type).CanCreateInterface<IAsset>())
                    continue;
                // the tags are registered as they are first offered
                if (m_registered.Add(element))
                    CommandService.RegisterCommand(element, null, null, "Add " + element.Name, "Adds a new " + element.Name,
                        System.Windows.Forms.Keys.None, null, CommandVisibility.ContextMenu, this);
                tags.Add(element);
            }
            return tags;
        }

        protected override bool DoCommand(object commandTag, DomEditor editor, bool doing)
        {
            DomMetaElement element = commandTag as DomMetaElement;
            DomObject parent = GetParent(editor);
            if (element == null || parent == null || parent.Type.GetChild(element.Name) != element)
                return false;
            if (element.MaxOccurs > 0 && parent.GetChildren(element).Count >= element.MaxOccurs)
                return false;
            if (doing)
            {
                DomObject child = new DomObject(element.Type);
                child.Construct();
                parent.AddChild(element, child);
            }
            return true;
        }

        protected override string GetCommandName(object commandTag, DomEditor editor)
        {
            DomMetaElement element = commandTag as DomMetaElement;
            return element != null ? "Add " + element.Name : string.Empty;
        }

        private static DomObject GetParent(DomEditor editor)
        {
            if (editor == null || editor.Context == null)
                return null;
            Path<DomObject> selected = editor.Context.Selection.LastSelected;
            return selected != null ? selected.Last : null;
        }

        private readonly HashSet<DomMetaElement> m_registered = new HashSet<DomMetaElement>();
    }
}
