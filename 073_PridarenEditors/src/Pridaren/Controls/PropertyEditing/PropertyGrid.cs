using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Pridaren.Editors.PropertyEditing;

namespace Pridaren.Controls.PropertyEditing
{
    /// <summary>How a PropertyGrid shows its properties</summary>
    [Flags]
    public enum PropertyGridMode
    {
        /// <summary>By category, without the description pane</summary>
        None = 0,
        /// <summary>Sorted by name instead of by category</summary>
        PropertySorting = 1,
        /// <summary>With the description pane</summary>
        DisplayDescriptions = 2,
    }

    /// <summary>
    /// A property grid bound to a PropertyEditingContext: it shows the properties that the edited
    /// objects share and sets a value on all of them as one step of the context.</summary>
    public class PropertyGrid : UserControl
    {
        public PropertyGrid()
            : this(PropertyGridMode.DisplayDescriptions)
        {
        }

        public PropertyGrid(PropertyGridMode mode)
        {
            m_grid = new PropertyGridView();
            m_grid.Dock = DockStyle.Fill;
            m_grid.ToolbarVisible = false;
            m_grid.HelpVisible = (mode & PropertyGridMode.DisplayDescriptions) != 0;
            m_grid.PropertySort = (mode & PropertyGridMode.PropertySorting) != 0 ? PropertySort.Alphabetical : PropertySort.CategorizedAlphabetical;
            m_grid.MouseUp += (s, e) => OnMouseUp(e);
            Controls.Add(m_grid);
        }

        /// <summary>Raised when something is dragged over the grid's rows (sender: the PropertyGridView)</summary>
        public event DragEventHandler PropertyGridDragOver
        {
            add { m_grid.DragOver += value; }
            remove { m_grid.DragOver -= value; }
        }

        /// <summary>Raised when something is dropped on the grid's rows (sender: the PropertyGridView)</summary>
        public event DragEventHandler PropertyGridDragDrop
        {
            add { m_grid.DragDrop += value; }
            remove { m_grid.DragDrop -= value; }
        }

        public override bool AllowDrop
        {
            get { return base.AllowDrop; }
            set { base.AllowDrop = value; m_grid.AllowDrop = value; }
        }

        /// <summary>Gets or sets the grid's saved settings (its sort order)</summary>
        public string Settings
        {
            get { return m_grid.PropertySort.ToString(); }
            set
            {
                PropertySort sort;
                if (Enum.TryParse(value, out sort))
                    m_grid.PropertySort = sort;
            }
        }

        /// <summary>Gets the edited context, or null</summary>
        public PropertyEditingContext EditingContext
        {
            get { return m_context; }
        }

        /// <summary>Shows the properties of the context (null: none)</summary>
        public void Bind(PropertyEditingContext context)
        {
            m_context = context;
            if (context == null)
            {
                m_grid.SelectedObjects = new object[0];
                return;
            }
            var items = new List<object>();
            foreach (object item in context.Selection)
                items.Add(new Item(context, item));
            m_grid.SelectedObjects = items.ToArray();
        }

        /// <summary>Gets or sets the descriptor of the selected grid row (null: none)</summary>
        public PropertyDescriptor SelectedPropertyDescriptor
        {
            get
            {
                GridItem item = m_grid.SelectedGridItem;
                ContextPropertyDescriptor descriptor = item != null ? item.PropertyDescriptor as ContextPropertyDescriptor : null;
                return descriptor != null ? descriptor.Inner : (item != null ? item.PropertyDescriptor : null);
            }
            set
            {
                GridItem root = m_grid.SelectedGridItem;
                while (root != null && root.Parent != null)
                    root = root.Parent;
                GridItem item = root != null ? FindItem(root, value) : null;
                if (item != null)
                    m_grid.SelectedGridItem = item;
            }
        }

        private static GridItem FindItem(GridItem parent, PropertyDescriptor descriptor)
        {
            foreach (GridItem item in parent.GridItems)
            {
                ContextPropertyDescriptor wrapper = item.PropertyDescriptor as ContextPropertyDescriptor;
                if (item.PropertyDescriptor != null && (wrapper != null ? wrapper.Inner : item.PropertyDescriptor).Equals(descriptor))
                    return item;
                GridItem found = FindItem(item, descriptor);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>Gets whether the selected property can be reset on any edited object</summary>
        public bool CanResetCurrent
        {
            get
            {
                PropertyDescriptor descriptor = SelectedPropertyDescriptor;
                return descriptor != null && m_context != null && CanReset(descriptor);
            }
        }

        /// <summary>Resets the selected property of the edited objects</summary>
        public void ResetCurrent()
        {
            PropertyDescriptor descriptor = SelectedPropertyDescriptor;
            if (descriptor != null && m_context != null)
                Reset(descriptor);
            RefreshProperties();
        }

        /// <summary>Resets all properties of the edited objects</summary>
        public void ResetAll()
        {
            if (m_context == null)
                return;
            foreach (PropertyDescriptor descriptor in m_context.GetProperties())
                Reset(descriptor);
            RefreshProperties();
        }

        /// <summary>Shows the current values again</summary>
        public void RefreshProperties()
        {
            // Mono's grid puts each item's owner (GetPropertyOwner) in place of the item among the objects it
            // shows, and its Refresh shows those objects' own members: the items are bound anew instead
            PropertyDescriptor selected = SelectedPropertyDescriptor;
            Bind(m_context);
            SelectedPropertyDescriptor = selected;
        }

        private bool CanReset(PropertyDescriptor descriptor)
        {
            foreach (object item in m_context.Selection)
            {
                if (!descriptor.IsReadOnly && descriptor.CanResetValue(item))
                    return true;
            }
            return false;
        }

        private void Reset(PropertyDescriptor descriptor)
        {
            foreach (object item in m_context.Selection)
            {
                if (!descriptor.IsReadOnly && descriptor.CanResetValue(item))
                    descriptor.ResetValue(item);
            }
        }

        // one edited object as the grid sees it: the context's properties, the object as owner
        private class Item : CustomTypeDescriptor
        {
            public Item(PropertyEditingContext context, object owner)
            {
                m_context = context;
                m_owner = owner;
            }

            public override PropertyDescriptorCollection GetProperties()
            {
                var descriptors = new List<PropertyDescriptor>();
                foreach (PropertyDescriptor descriptor in m_context.GetProperties())
                    descriptors.Add(new ContextPropertyDescriptor(m_context, descriptor));
                return new PropertyDescriptorCollection(descriptors.ToArray());
            }

            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                return GetProperties();
            }

            public override object GetPropertyOwner(PropertyDescriptor pd)
            {
                return m_owner;
            }

            public override string GetClassName()
            {
                return m_owner.ToString();
            }

            private readonly PropertyEditingContext m_context;
            private readonly object m_owner;
        }

        // a descriptor whose changes run as one step of the context
        internal class ContextPropertyDescriptor : PropertyDescriptor
        {
            public ContextPropertyDescriptor(PropertyEditingContext context, PropertyDescriptor inner)
                : base(inner)
            {
                m_context = context;
                Inner = inner;
                AsText = ShownAsText(inner);
            }

            public readonly PropertyDescriptor Inner;

            // Mono's grid takes no text for a row of an array type (.NET's takes it through the row's converter):
            // such a row with a converter from text and no editor of its own is shown to it as that text
            private readonly bool AsText;

            private static bool ShownAsText(PropertyDescriptor inner)
            {
                if (!inner.PropertyType.IsArray || !inner.Converter.CanConvertFrom(typeof(string)))
                    return false;
                object editor = inner.GetEditor(typeof(System.Drawing.Design.UITypeEditor));
                object plain = TypeDescriptor.GetEditor(inner.PropertyType, typeof(System.Drawing.Design.UITypeEditor));
                return editor == null || (plain != null && editor.GetType() == plain.GetType());
            }

            public override Type ComponentType { get { return Inner.ComponentType; } }
            public override Type PropertyType { get { return AsText ? typeof(string) : Inner.PropertyType; } }
            public override bool IsReadOnly { get { return Inner.IsReadOnly; } }
            public override TypeConverter Converter { get { return Inner.Converter; } }
            public override object GetEditor(Type editorBaseType) { return AsText ? null : Inner.GetEditor(editorBaseType); }
            public override object GetValue(object component) { return AsText ? Inner.Converter.ConvertToString(Inner.GetValue(component)) : Inner.GetValue(component); }
            public override bool CanResetValue(object component) { return Inner.CanResetValue(component); }
            public override bool ShouldSerializeValue(object component) { return Inner.ShouldSerializeValue(component); }

            public override void ResetValue(object component)
            {
                m_context.DoLogicalCommand(() => Inner.ResetValue(component), DisplayName);
            }

            public override void SetValue(object component, object value)
            {
                try
                {
                    if (AsText && value is string)
                        value = Inner.Converter.ConvertFromString((string)value);
                    m_context.DoLogicalCommand(() => Inner.SetValue(component, value), DisplayName);
                }
                catch (Exception e) when (PropertyUtils.OnPropertyError(this, e))
                {
                }
            }

            private readonly PropertyEditingContext m_context;
        }

        private readonly PropertyGridView m_grid;
        private PropertyEditingContext m_context;
    }
}
