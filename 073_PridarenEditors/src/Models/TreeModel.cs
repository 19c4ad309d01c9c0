/*
 * Turns a Tree<T> into an observable model by overriding InsertItem, RemoveItem and SetItem, both
 * on the model itself and on the nested ModelTree, and routing them into the private Inserted,
 * Removed and Changed helpers. Each helper fires only after the base change is done. Subtrees
 * built any other way than CreateTree raise nothing. PropertySet and Reloaded fire only when a
 * caller invokes OnPropertySet or OnReloaded.
 */
using System;
using Pridaren.Collections;
using Pridaren.Editors.PropertyEditing;

namespace Pridaren.Editors.Models
{
    /// <summary>
    /// A tree whose changes are announced: inserting, removing or replacing a subtree anywhere in
    /// it (subtrees made by CreateTree) raises ItemInserted, ItemRemoved or ItemChanged with the
    /// parent subtree and index. It is also the property manager of its items.
    /// </summary>
    public class TreeModel<T> : Tree<T>, ITreeModel<T>, IPropertyManager
    {
        public TreeModel(T rootValue) : base(rootValue) { }

        public event EventHandler<ItemInsertedEventArgs<ITree<T>>> ItemInserted;
        public event EventHandler<ItemRemovedEventArgs<ITree<T>>> ItemRemoved;
        public event EventHandler<ItemChangedEventArgs<ITree<T>>> ItemChanged;
        public event EventHandler Reloaded;
        public event EventHandler<PropertySetEventArgs> PropertySet;

        /// <summary>A subtree whose own changes this model announces.</summary>
        public ITree<T> CreateTree(T value)
        {
            // The subtree keeps a reference to this model and reports its changes through it, even
            // before it is inserted anywhere.
            return new ModelTree(this, value);
        }

        public void OnPropertySet(PropertySetEventArgs e)
        {
            var handler = PropertySet;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>Tells listeners that the whole tree must be read again.</summary>
        public void OnReloaded()
        {
            var handler = Reloaded;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        protected override void InsertItem(int index, ITree<T> item)
        {
            // The base change runs first, so listeners already see the new child in place.
            base.InsertItem(index, item);
            Inserted(this, index, item);
        }

        protected override void RemoveItem(int index)
        {
            // The child is read before base.RemoveItem, since afterwards index names its successor
            // or lies past the end.
            ITree<T> item = this[index];
            base.RemoveItem(index);
            Removed(this, index, item);
        }

        protected override void SetItem(int index, ITree<T> item)
        {
            // The old child is read first so the event can carry both it and its replacement.
            ITree<T> old = this[index];
            base.SetItem(index, item);
            Changed(this, index, old, item);
        }

        private void Inserted(ITree<T> parent, int index, ITree<T> item)
        {
            // The sender is always the model, even for a change in a nested subtree; listeners
            // learn where it happened from Parent and Index.
            var handler = ItemInserted;
            if (handler != null)
                handler(this, new ItemInsertedEventArgs<ITree<T>>(index, item, parent));
        }

        private void Removed(ITree<T> parent, int index, ITree<T> item)
        {
            var handler = ItemRemoved;
            if (handler != null)
                handler(this, new ItemRemovedEventArgs<ITree<T>>(index, item, parent));
        }

        private void Changed(ITree<T> parent, int index, ITree<T> oldItem, ITree<T> newItem)
        {
            var handler = ItemChanged;
            if (handler != null)
                handler(this, new ItemChangedEventArgs<ITree<T>>(index, oldItem, newItem, parent));
        }

        /// <summary>
        /// Passes itself as parent. For example, inserting a child at index 2 of subtree S raises
        /// ItemInserted with index 2, that child and S as parent.
        /// </summary>
        private class ModelTree : Tree<T>
        {
            public ModelTree(TreeModel<T> model, T value) : base(value)
            {
                m_model = model;
            }

            protected override void InsertItem(int index, ITree<T> item)
            {
                base.InsertItem(index, item);
                m_model.Inserted(this, index, item);
            }

            protected override void RemoveItem(int index)
            {
                ITree<T> item = this[index];
                base.RemoveItem(index);
                m_model.Removed(this, index, item);
            }

            protected override void SetItem(int index, ITree<T> item)
            {
                ITree<T> old = this[index];
                base.SetItem(index, item);
                m_model.Changed(this, index, old, item);
            }

            /// <summary>
            /// The owning model, whose private helpers raise the events for this subtree.
            /// </summary>
            private readonly TreeModel<T> m_model;
        }
    }
}
