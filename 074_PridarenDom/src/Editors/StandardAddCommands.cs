using System.Collections.Generic;
using System.Windows.Forms;
using Pridaren.Collections;
using Pridaren.Editors.Services;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// The "Add" commands of the context menu: one per child element that the type of the last
    /// selected DomObject declares; each adds a new child of that element to it.</summary>
    public class StandardAddCommands : EditorCommandPlugin
    {
        /// <summary>The tag of an "Add" command: the child element it adds</summary>
        public class AddChildTag
        {
            public AddChildTag(DomMetaElement element) { Element = element; }
            public readonly DomMetaElement Element;
            public override bool Equals(object obj) { return obj is AddChildTag && ((AddChildTag)obj).Element == Element; }
            public override int GetHashCode() { return Element.GetHashCode(); }
            public override string ToString() { return Element.Name; }
        }

        public override IEnumerable<object> GetPopupCommandTags(object target, object clicked)
        {
            DomObject parent = SelectedObject();
            if (parent == null)
                return EmptyCommandList;
            List<object> tags = new List<object>();
            foreach (DomMetaElement element in parent.Type.Children)
            {
                AddChildTag tag = new AddChildTag(element);
                if (m_registered.Add(element))
                {
                    CommandService.RegisterCommand(tag, StandardMenu.Edit, StandardCommandGroup.Edit, "Add/" + element.Name,
                        "Add a " + element.Name, Keys.None, null, CommandVisibility.ContextMenu, this);
                }
                tags.Add(tag);
            }
            return tags;
        }

        protected override bool DoCommand(object commandTag, DomEditor editor, bool doing)
        {
            AddChildTag tag = commandTag as AddChildTag;
            DomObject parent = SelectedObject();
            if (tag == null || parent == null || parent.Type.GetChild(tag.Element.Name) != tag.Element)
                return false;
            if (doing)
                parent.AddChild(tag.Element, parent.CreateChild(tag.Element));
            return true;
        }

        protected override string GetCommandName(object commandTag, DomEditor editor)
        {
            return "Add " + commandTag;
        }

        private DomObject SelectedObject()
        {
            DomEditor editor = ActiveEditor;
            if (editor == null || editor.Context == null || editor.Context.Selection.Count == 0)
                return null;
            Path<DomObject> path = editor.Context.Selection.LastSelected;
            return path == null ? null : path.Last;
        }

        private readonly HashSet<DomMetaElement> m_registered = new HashSet<DomMetaElement>();
    }
}
