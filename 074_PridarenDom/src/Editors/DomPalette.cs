using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using Pridaren.Collections;
using Pridaren.Editors.Models;
using Sce.Atf.Controls;
using Pridaren.Editors.PropertyEditing;

using Pridaren.Controls;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;

using DomObjectFinder;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Tree control which displays available types which may be added to a DOM document.
    /// User may drag instances of these types onto a DomEditor control.</summary>
    public class DomPalette : CommandContext, ITreeAdaptor<object>, IDisposable
    {
        /// <inheritdoc/>
        protected override bool Init(PluginDictionary plugins)
        {
            var controlHostService = plugins.GetPlugin<IControlHostService>();

            m_treeControl = new TreeControl(TreeControl.Style.CategorizedPalette);
            m_treeControl.Name = Localization.Palette;
            m_treeControl.AllowDrop = true;
            m_treeControl.ShowRoot = false;
            m_treeControl.SelectionMode = SelectionMode.One;
            m_treeControl.ImageList = ResourceUtil.GetImageList16();
            m_treeControl.KeyDown += treeControl_KeyDown;

            m_treeControlAdaptor = new TreeControlAdaptor<object>(m_treeControl);
            m_treeControlAdaptor.AutoExpand = false;
            // Binding with this palette as the tree adaptor makes the tree read categories and
            // types from GetChildren and GetInfo.
            m_treeControlAdaptor.Bind(this, null);

            m_toolStrip = new ToolStrip();
            // The filter bar starts hidden; ShowFilterBox shows it.
            m_toolStrip.Visible = false;
            m_toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            m_toolStrip.RenderMode = ToolStripRenderMode.System;

            ToolStripDropDownButton searchButton = new ToolStripDropDownButton();
            searchButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            searchButton.Image = ResourceUtil.GetImage16(Resources.SearchImage);
            searchButton.ImageTransparentColor = Color.Magenta;
            searchButton.Name = "DomPaletteSearchButton";
            searchButton.Size = new System.Drawing.Size(29, 22);
            searchButton.Text = "Search";

            ToolStripButton clearSearchButton = new ToolStripButton();
            clearSearchButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            clearSearchButton.Image = ResourceUtil.GetImage16(StandardIcon.Delete);
            clearSearchButton.ImageTransparentColor = Color.Magenta;
            clearSearchButton.Name = "DomPaletteClearSearchButton";
            clearSearchButton.Size = new System.Drawing.Size(29, 22);
            clearSearchButton.Text = "Clear Search";
            clearSearchButton.Click += clearSearchButton_Click;

            m_patternTextBox = new ToolStripSpringTextBox();
            m_patternTextBox.KeyUp += textBox_KeyUp;
            m_patternTextBox.MaximumWidth = 1080;

            m_toolStrip.Items.AddRange(new ToolStripItem[] { 
                searchButton,
                m_patternTextBox,
                clearSearchButton});

            m_control = new UserControl();
            m_control.Dock = DockStyle.Fill;
            // Layout is suspended while children are added so the custom layout handler runs once
            // with both controls in place.
            m_control.SuspendLayout();
            m_control.Name = Localization.Palette;
            m_control.Text = Localization.Palette;
            m_control.Controls.Add(m_toolStrip);
            m_control.Controls.Add(m_treeControl);
            m_control.Layout += controls_Layout;
            m_control.ResumeLayout();

            controlHostService.RegisterControl(m_control, StandardControlGroup.Center, this);

            var settingsService = plugins.GetPlugin<ISettingsService>();
            settingsService.RegisterSettings(new Guid("{C821424B-18E4-4b3f-A752-DF5D07F0AA2B}"),
                new PropertyDescriptorCollection(new PropertyDescriptor[]
                {
                    new BoundPropertyDescriptor(this, "ExpandedCategories", "ExpandedCategories", "", "")
                }));

            return base.Init(plugins);
        }

        private void treeControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (m_treeControl.Root == null)
            {
                return;
            }

            // KeyValue is the virtual key code, so for letters it is the upper-case character; the
            // match below ignores case, so lower-case labels still match.
            char c = Convert.ToChar(e.KeyValue);
            if (!char.IsLetterOrDigit(c))
            {
                return;
            }
            string pattern = char.ToString(c);

            // Index stays 0 when nothing is selected, so the forward scan starts at the second
            // visible item and the wrap-around scan never reaches the first.
            int index = 0;
            var nodes = new List<TreeControl.Node>();
            // Only items under expanded categories are candidates, because items in collapsed
            // categories are not visible to jump to.
            foreach (TreeControl.Node category in m_treeControl.Root.Children)
            {
                if (category.Expanded)
                {
                    foreach (TreeControl.Node child in category.Children)
                    {
                        nodes.Add(child);
                    }
                }
            }

            // The current selection is cleared before searching; if no label matches, the list is
            // left with nothing selected.
            foreach (var node in nodes)
            {
                if (node.Selected)
                {
                    node.Selected = false;
                    index = nodes.IndexOf(node);
                    break;
                }
            }

            // Search forward from the item after the selection, then wrap to the start, so
            // pressing the same letter again cycles through matching items.
            bool found = false;
            for (int i = index + 1; i < nodes.Count; ++i)
            {
                var node = nodes[i];
                if (node.Label.StartsWith(pattern, StringComparison.CurrentCultureIgnoreCase))
                {
                    node.Selected = true;
                    found = true;
                    m_treeControl.ScrollIntoView(node);
                    break;
                }
            }

            if (!found)
            {
                for (int i = 0; i < index; ++i)
                {
                    var node = nodes[i];
                    if (node.Label.StartsWith(pattern, StringComparison.CurrentCultureIgnoreCase))
                    {
                        node.Selected = true;
                        m_treeControl.ScrollIntoView(node);
                        return;
                    }
                }
            }
        }

        private void textBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (m_treeControl.Root == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(m_patternTextBox.Text))
            {
                // Clearing the box ends a search only if one was running; rebinding drops the
                // filter and the remembered expansion is put back.
                if (m_searching)
                {
                    m_treeControlAdaptor.Bind(this, null);
                    RestoreExpansion();
                }
                m_searching = false;
                return;
            }

            // Expansion is captured only on the first keystroke of a search; capturing later would
            // record the search's own expansion instead of the user's.
            if (!m_searching)
            {

                RemeberExpansion();
            }

            m_searching = true;
            string pattern = m_patternTextBox.Text.ToUpperInvariant();
            // Rebinding rebuilds the tree through GetChildren, which now filters by the pattern,
            // so every category starts collapsed before the matching ones are expanded below.
            m_treeControlAdaptor.Bind(this, null);

            var adaptor = (ITreeAdaptor<object>)this;
            foreach (var category in adaptor.GetChildren(this))
            {
                foreach (var item in adaptor.GetChildren(category))
                {
                    var info = new ItemInfo();
                    adaptor.GetInfo(item, info);
                    if (info.Label.ToUpperInvariant().Contains(pattern))
                    {
                        m_treeControlAdaptor.Expand(category);
                        break;
                    }
                }
            }

            // Categories expanded before the search started are reopened on top of the ones
            // holding matches, so they stay open even when nothing in them matches.
            RestoreExpansion();
        }

        private void clearSearchButton_Click(object sender, System.EventArgs e)
        {
            m_patternTextBox.Text = string.Empty;
            m_treeControlAdaptor.Bind(this, null);
            RestoreExpansion();
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            m_treeControl.Dispose();
        }

        /// <summary>
        /// Gets the control</summary>
        public TreeControl TreeControl
        {
            get { return m_treeControl; }
        }

        /// <summary>
        /// Gets or sets whether the filter box is shown.</summary>
        public bool ShowFilterBox
        {
            get { return m_showFilterBox; }
            set
            {
                // The value is kept even before Init creates the tool strip, but it is not applied
                // to the strip later.
                if (m_toolStrip != null)
                {
                    m_toolStrip.Visible = value;
                }
                m_showFilterBox = value;
            }
        }

        /// <summary>
        /// Registers the DomComplexTypes</summary>
        /// <param name="types">List of DomComplexTypes</param>
        /// <exception cref="InvalidOperationException">If call DomInterfaceRegistry.RegisterInterface
        /// for every DomComplexType passed in</exception>
        public void RegisterTypes(IEnumerable<DomComplexType> types)
        {
            // Only the first registration that produces categories expands the tree to its first
            // leaf, so later registrations leave the user's expansion alone.
            bool expand = m_categories.Count == 0;
            foreach (DomComplexType type in types)
            {
                // A null entry is rejected before any further checks, so types ahead of it in the
                // sequence are already added when this throws.
                if (type == null)
                {
                    throw new InvalidOperationException("Call DomInterfaceRegistry.RegisterInterface<T>() for every DomComplexType passed in");
                }

                if (!type.IsAbstract)
                {
                    string category = GetCategoryName(type);
                    // Types with a null, empty or whitespace category are not shown in the
                    // palette.
                    if (!StringUtil.IsNullOrEmptyOrWhitespace(category))
                    {
                        AddType(type, category);
                    }
                }
            }

            if (expand && m_categories.Count != 0)
            {
                m_treeControl.ExpandToFirstLeaf();
            }
        }

        /// <summary>
        /// Unregisters the DomComplexTypes</summary>
        /// <param name="types">List of DomComplexTypes</param>
        public void UnregisterTypes(IEnumerable<DomComplexType> types)
        {
            foreach (var type in types)
            {
                if (!type.IsAbstract)
                {
                    string category = GetCategoryName(type);
                    // Only a null category is skipped here; an empty category simply finds no list
                    // in RemoveType and nothing happens.
                    if (category != null)
                    {
                        RemoveType(type, category);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the current expanded categories</summary>
        public string ExpandedCategories
        {
            get
            {
                var document = new XmlDocument();
                document.AppendChild(document.CreateXmlDeclaration("1.0", System.Text.Encoding.UTF8.WebName, "yes"));
                var main = document.CreateElement("Categories");
                document.AppendChild(main);

                // Each top-level node of the expansion tree is a category name; it has children
                // only when that category is expanded.
                ITree<object> expansion = m_treeControlAdaptor.GetExpansion();
                foreach (ITree<object> category in expansion)
                {
                    var item = document.CreateElement("Category");
                    main.AppendChild(item);
                    item.SetAttribute("Name", (string)category.Value);
                    bool expanded = category.Count > 0;
                    item.SetAttribute("Expanded", expanded.ToString());
                }
                // The result has the form <Categories><Category Name="..."
                // Expanded="True"/>...</Categories>, stored through the settings service
                // registered in Init.
                return document.InnerXml;
            }
            set
            {
                // An empty or missing setting leaves the current expansion unchanged.
                if (string.IsNullOrEmpty(value))
                {
                    return;  
                }

                var document = new XmlDocument();
                // No resolver is set, so external entities and DTDs in the stored text are not
                // fetched.
                document.XmlResolver = null;
                document.LoadXml(value);
                var main = document.DocumentElement;
                if (main == null || main.Name != "Categories")
                {
                    throw new Exception("Invalid DomPalette settings");
                }

                XmlNodeList categories = main.SelectNodes("Category");
                foreach (XmlElement item in categories)
                {
                    string category = item.GetAttribute("Name");
                    string expanded = item.GetAttribute("Expanded");
                    bool value2;
                    // Entries whose Expanded attribute is missing or not "True"/"False" are
                    // ignored instead of throwing.
                    if (expanded != null && bool.TryParse(expanded, out value2))
                    {
                        if (value2)
                        {
                            m_treeControlAdaptor.Expand(category);
                        }
                        else
                        {
                            m_treeControlAdaptor.Collapse(category);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the category name for the DomComplexType.</summary>
        /// <param name="type">DomComplexType</param>
        /// <returns>Category name or null if not part of the palette</returns>
        protected virtual string GetCategoryName(DomComplexType type)
        {
            return Annotations.GetCategory(type);
        }

        /// <summary>
        /// Gets the type name from the DomComplexType</summary>
        /// <param name="type">DomComplexType</param>
        /// <returns>Type name</returns>
        protected virtual string GetTypeLabel(DomComplexType type)
        {
            return Annotations.GetDescription(type);
        }

        /// <summary>
        /// Gets the image name</summary>
        /// <param name="type">DomComplexType</param>
        /// <returns>Image name</returns>
        protected virtual string GetTypeImageName(DomComplexType type)
        {
            return Annotations.GetImageName(type);
        }

        /// <summary>
        /// Extensible method to allos inheriting class to provide additional display info.</summary>
        /// <param name="item">Instance of an element that will be placed in the FilterTree</param>
        /// <param name="info">Display info to extend</param>
        protected virtual void GetAdditionalDisplayInfo(object item, ItemInfo info)
        {
            info.AllowLabelEdit = false;
        }

        #region ITreeAdaptor<object>

         /// <inheritdoc/>
        object ITreeAdaptor<object>.Root
        {
            get { return this; }
        }

        /// <inheritdoc/>
        event EventHandler<ItemInsertedEventArgs<object>> ITreeAdaptor<object>.ItemInserted
        {
            add { ItemInserted += value; }
            remove { ItemInserted -= value; }
        }

        /// <inheritdoc/>
        event EventHandler<ItemRemovedEventArgs<object>> ITreeAdaptor<object>.ItemRemoved
        {
            add { ItemRemoved += value; }
            remove { ItemRemoved -= value; }
        }

        /// <inheritdoc/>
        /// <remarks>
        /// Not used in this palette. </remarks>
        event EventHandler<ItemChangedEventArgs<object>> ITreeAdaptor<object>.ItemChanged
        {
            add { ItemChanged += value; }
            remove { ItemChanged -= value; }
        }

       /// <inheritdoc/>
       event EventHandler ITreeAdaptor<object>.Reloaded
       {
           add { Reloaded += value; }
           remove { Reloaded -= value; }
       }

        /// <inheritdoc/>
        IEnumerable<object> ITreeAdaptor<object>.GetChildren(object parent)
        {
            if (parent == this)
            {
                // Keys come from a SortedList, so categories always appear in ordinal sort order.
                string[] categories = new string[m_categories.Count];
                for (int i = 0; i < categories.Length; ++i)
                {
                    categories[i] = m_categories.Keys[i];
                }
                return categories;
            }

            string category = parent as string;
            if (category != null)
            {
                List<DomComplexType> children = m_categories[category];
                if (string.IsNullOrEmpty(m_patternTextBox.Text))
                {
                    return children.ToArray();
                }

                var matches = new List<DomComplexType>();
                string pattern = m_patternTextBox.Text.ToUpperInvariant();
                var adaptor = (ITreeAdaptor<object>)this;
                foreach (var child in children)
                {
                    var info = new ItemInfo();
                    adaptor.GetInfo(child, info);
                    if (info.Label.ToUpperInvariant().Contains(pattern))
                    {
                        matches.Add(child);
                    }
                }
                return matches.ToArray();
            }

            return s_emptyArray;
        }

        /// <inheritdoc/>
        void ITreeAdaptor<object>.GetInfo(object item, ItemInfo info)
        {
            string category = item as string;
            if (category != null)
            {
                info.Label = category;
                // Category headers cannot be selected, so selection and dragging only ever hold
                // types.
                info.AllowSelect = false;
            }
            else
            {
                DomComplexType type = item as DomComplexType;
                if (type != null)
                {
                    // set the label of the MenuItem that will display this type
                    string label = GetTypeLabel(type);
                    info.Label = label;

                    // set an image for it too                    
                    string imageName = GetTypeImageName(type);
                    // IndexOfKey returns -1 when the image name is not in the list, which leaves
                    // the item without an image.
                    info.ImageIndex = info.ImageList.Images.IndexOfKey(imageName);

                    info.IsLeaf = true;
                }
            }
            GetAdditionalDisplayInfo(item, info);
        }

        /// <inheritdoc/>
        void ITreeAdaptor<object>.DoDragDrop(ICollection<Path<object>> items, Control control)
        {
            // Create an array of the items being dragged. Those this will always have the
            // same type of data, this uses object to conform to the adaptor interface.
            var list = new List<DomComplexType>();
            foreach (var item in items)
            {
                DomComplexType type = item.Last as DomComplexType;
                if (type != null)
                {
                    list.Add(type);
                }
            }

            // A drag starts only when at least one dragged path ends in a type; the data is an
            // array of DomComplexType.
            if (list.Count > 0)
            {
                var dragDropData = new DomComplexType[list.Count];
                list.CopyTo(dragDropData, 0);
                control.DoDragDrop(dragDropData,
                    DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link | DragDropEffects.Scroll);
            }
        }

        /// <summary>
        /// Raises the ItemInserted event</summary>
        /// <param name="e">Item event args containing event information</param>
        protected virtual void OnItemInserted(ItemInsertedEventArgs<object> e)
        {
            var handler = ItemInserted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raises the ItemRemoved event</summary>
        /// <param name="e">Item event args containing event information</param>
        protected virtual void OnItemRemoved(ItemRemovedEventArgs<object> e)
        {
            var handler = ItemRemoved;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raises the ItemChanged event</summary>
        /// <param name="e">Item event args containing event information</param>
        protected virtual void OnItemChanged(ItemChangedEventArgs<object> e)
        {
            var handler = ItemChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raises the Reloaded event</summary>
        /// <param name="e">Event args containing event information</param>
        protected virtual void OnReloaded(EventArgs e)
        {
            var handler = Reloaded;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private event EventHandler<ItemInsertedEventArgs<object>> ItemInserted;
        private event EventHandler<ItemRemovedEventArgs<object>> ItemRemoved;
        private event EventHandler<ItemChangedEventArgs<object>> ItemChanged;
        private event EventHandler Reloaded;

        #endregion

        private void AddType(DomComplexType type, string categoryName)
        {
            int index;
            List<DomComplexType> list;
            if (!m_categories.TryGetValue(categoryName, out list))
            {
                list = new List<DomComplexType>();
                m_categories.Add(categoryName, list);
                // The index is read after Add because SortedList places the key in sort order, and
                // the insert event must report where the category really went.
                index = m_categories.IndexOfKey(categoryName);
                OnItemInserted(new ItemInsertedEventArgs<object>(index, categoryName, this));
            }
            // New types are appended, so their index is the list count before adding; types within
            // a category keep registration order.
            index = list.Count;
            list.Add(type);
            OnItemInserted(new ItemInsertedEventArgs<object>(index, type, categoryName));
        }

        private void RemoveType(DomComplexType type, string categoryName)
        {
            List<DomComplexType> list;
            if (m_categories.TryGetValue(categoryName, out list))
            {
                int index = list.IndexOf(type);
                if (index >= 0)
                {
                    list.RemoveAt(index);
                    OnItemRemoved(new ItemRemovedEventArgs<object>(index, type, categoryName));

                    // An emptied category is removed so no empty header stays in the tree; its
                    // index is read before removal so the event reports where it was.
                    if (list.Count == 0)
                    {
                        index = m_categories.IndexOfKey(categoryName);
                        m_categories.Remove(categoryName);
                        OnItemRemoved(new ItemRemovedEventArgs<object>(index, categoryName, this));
                    }
                }
            }
        }

        private void controls_Layout(object sender, LayoutEventArgs e)
        {
            // The tree fills the space below the filter bar, or the whole control when the bar is
            // hidden.
            int offset = m_toolStrip.Visible ? m_toolStrip.Height : 0;
            m_treeControl.Bounds = new Rectangle(0, offset, m_control.Width, m_control.Height - offset);
        }

        private void RemeberExpansion()
        {
            // Only currently expanded categories are kept; the list is rebuilt on each capture.
            m_expandedCollections.Clear();
            for (int i = 0; i < m_categories.Count; ++i)
            {
                string category = m_categories.Keys[i];
                if (m_treeControlAdaptor.IsExpanded(category))
                {
                    m_expandedCollections.Add(category);
                }
            }
        }

        private void RestoreExpansion()
        {
            foreach (string category in m_expandedCollections)
            {
                m_treeControlAdaptor.Expand(category);
            }
        }

        private static readonly object[] s_emptyArray = new object[0];
        private List<string> m_expandedCollections = new List<string>();
        private TreeControl m_treeControl;
        private TreeControlAdaptor<object> m_treeControlAdaptor;
        private SortedList<string, List<DomComplexType>> m_categories =
            new SortedList<string, List<DomComplexType>>();

        private ToolStrip m_toolStrip;
        private ToolStripSpringTextBox m_patternTextBox;
        private UserControl m_control;
        private bool m_showFilterBox;
        private bool m_searching;
    }
}
