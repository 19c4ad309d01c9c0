/*
 * Contract the tree control implements: bind to an adaptor, a selection of item paths and a mode,
 * then hit-test, expand, collapse, refresh and show items and edit labels. It also reports the
 * expanded shape as a tree and raises events for label edits, selection and check changes.
 */
namespace Pridaren.Editors.Models {
    using System;
    using Pridaren.Editors.Controls;
    using System.Drawing;
    using Pridaren.Collections;
    using Pridaren.Editors.Selection;

    [CLSCompliant(false)]
    public interface ITreeControl<T> : IControl {
        void Bind(ITreeAdaptor<T> adaptor, Multiselection<Path<T>> selection, TreeControlMode mode);
        ITree<T> GetExpansion();
        T GetItemAt(Point clientPoint);
        T GetParentItemAt(Point clientPoint);
        Path<T> GetPathAt(Point clientPoint);
        void SelectFirstLeaf();
        void Show(Path<T> path, Boolean select);
        void Expand(T item);
        void Collapse(T item);
        void Refresh(T item);
        void UpdateItems();
        void BeginLabelEdit(T item);

        Int32 VerticalScrollSpeed { get; set; }
        Int32 Indent { get; set; }

        event EventHandler<LabelEditedEventArgs<T>> LabelEdited;
        event EventHandler<ItemSelectedEventArgs<T>> TreeNodeSelected;
        event EventHandler<ItemCheckedEventArgs<T>> TreeNodeChecked;
    }
}
