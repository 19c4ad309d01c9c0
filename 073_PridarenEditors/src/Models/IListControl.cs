/*
 * Contract for a list view of items: it binds to an adaptor, a shared selection of items and a
 * mode, and keeps a settings string. It also maps a client point to an item and reports label
 * edits and selection changes.
 */
namespace Pridaren.Editors.Models {
    using System;
    using Pridaren.Editors.Controls;
    using System.Drawing;
    using Pridaren.Editors.Selection;

    [CLSCompliant(false)]
    public interface IListControl<T> : IControl {
        string Settings { get; set; }

        void Bind(IListAdaptor<T> adaptor, Multiselection<T> selection, ListControlMode mode);
        T GetItemAt(Point clientPoint);

        event EventHandler<LabelEditedEventArgs<T>> LabelEdited;
        event EventHandler<ItemSelectedEventArgs<T>> ItemSelected;
    }
}
