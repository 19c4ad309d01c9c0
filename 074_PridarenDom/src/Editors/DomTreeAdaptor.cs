/*
 * Adapts a DomObject hierarchy to a tree model by turning DOM change notifications into
 * ItemInserted, ItemRemoved, ItemChanged and Reloaded events. Bind sets the root, and the public
 * On... handlers take DOM event arguments and re-raise them in tree form. Children come from an
 * object's ITreeListable interface when it has one, else from DomLogicalHierarchy, and insertion
 * indices are computed against that same list, so reported positions match what GetChildren shows.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Pridaren.Collections;
using Pridaren.Editors.Models;


namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Dom tree adapter
    /// </summary>
    public partial class DomTreeAdaptor : ITreeAdaptor<DomObject>
    {
        public DomTreeAdaptor()
        {
        }

        public void Bind(DomObject root)
        {
            // The check is by reference, so binding the same root again raises no Reloaded event,
            // while binding null after a root does.
            if (m_root != root)
            {
                m_root = root;
                OnReloaded();
            }
        }

        public void OnAttributeChanged(object sender, AttributeEventArgs e)
        {
            // No position is known for an attribute change, so -1 is passed as the index and the
            // changed object fills both object arguments.
            OnItemChanged(new Pridaren.Editors.Models.ItemChangedEventArgs<DomObject>(-1, e.DomObject, e.DomObject));
        }

        public void OnValueChanged(object sender, ValueEventArgs e)
        {
            // Value changes are reported exactly like attribute changes.
            OnItemChanged(new Pridaren.Editors.Models.ItemChangedEventArgs<DomObject>(-1, e.DomObject, e.DomObject));
        }

        public void OnChildInserted(object sender, ChildEventArgs e)
        {
            // A new child that GetChildren does not list, for example one left out by an
            // ITreeListable, yields -1, and then no ItemInserted event is raised.
            int index = GetChildIndex(e.NewChild, e.Parent);
            if (index >= 0)
                OnItemInserted(new ItemInsertedEventArgs<DomObject>(index, e.NewChild, e.Parent));
        }

        public void OnChildRemoved(object sender, ChildEventArgs e)
        {
            // The removed child's index may no longer be valid, so no index is passed
            OnItemRemoved(new ItemRemovedEventArgs<DomObject>(-1, e.OldChild, e.Parent));
        }

        public DomObject Root
        {
            get { return m_root; }
        }

        public event EventHandler<ItemInsertedEventArgs<DomObject>> ItemInserted;
        public event EventHandler<ItemRemovedEventArgs<DomObject>> ItemRemoved;
        public event EventHandler<Pridaren.Editors.Models.ItemChangedEventArgs<DomObject>> ItemChanged;
        public event EventHandler Reloaded;

        /// <summary>
        /// Gets item's non-empty child collection or an empty collection if item has none</summary>
        /// <returns>Item's child collection</returns>
        public virtual IEnumerable<DomObject> GetChildren(DomObject parent)
        {
            // When the object supplies an ITreeListable, its list replaces the logical hierarchy
            // entirely.
            ITreeListable listable = parent.CreateInterface<ITreeListable>();
            if (listable != null)
                return listable.GetListableChildren();
            return DomLogicalHierarchy.GetChildren(parent);
        }

        /// <summary>
        /// Gets the item's info</summary>
        /// <param name="item">Item</param>
        /// <param name="info">Item's info, filled by method</param>
        public virtual void GetInfo(DomObject item, ItemInfo info)
        {
            // Labels are editable only if the object's collection is writable; each IListable then
            // fills the info in turn and may overwrite this flag.
            info.AllowLabelEdit = !item.Collection.IsReadOnly;
            foreach (IListable listable in item.CreateInterfaces<IListable>())
                listable.GetInfo(info);
        }

        public virtual void DoDragDrop(ICollection<Path<DomObject>> items, Control control)
        {
            // The path collection itself is the drag data, and all four effects are offered so the
            // drop target picks one.
            control.DoDragDrop(items, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link | DragDropEffects.Scroll);
        }

        protected virtual void OnItemInserted(ItemInsertedEventArgs<DomObject> e)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            var handler = ItemInserted;
            if (handler != null)
                handler(this, e);
        }

        protected virtual void OnItemRemoved(ItemRemovedEventArgs<DomObject> e)
        {
            var handler = ItemRemoved;
            if (handler != null)
                handler(this, e);
        }

        protected virtual void OnItemChanged(Pridaren.Editors.Models.ItemChangedEventArgs<DomObject> e)
        {
            var handler = ItemChanged;
            if (handler != null)
                handler(this, e);
        }

        protected virtual void OnReloaded()
        {
            var handler = Reloaded;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private int GetChildIndex(DomObject domObject, DomObject parent)
        {
            int i = 0;
            // The scan is linear in the number of children and runs once per inserted child.
            IEnumerable<DomObject> children = GetChildren(parent);
            foreach (DomObject child in children)
            {
                if (child == domObject)
                    return i;

                i++;
            }
            return -1;
        }

        private static DomObject[] s_emptyChildList = new DomObject[0];
        /// <summary>
        /// Set only through Bind, so it stays null until the first Bind call.
        /// </summary>
        private DomObject m_root;
    }
}
