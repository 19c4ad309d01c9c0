using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Pridaren.Editors.Models;
using Sce.Atf.Controls;

namespace Pridaren.DataBinding
{
    /// <summary>
    /// A search box over a tree: while a pattern is typed (and filtering is enabled) the tree
    /// adaptor asks it for children, and it keeps the items that a filter accepts or that have
    /// such an item below them. The tree adaptor's own GetChildren gives the unfiltered children,
    /// since IsFiltering is false while the filter walks the tree.</summary>
    public class FilteredTreeView
    {
        public FilteredTreeView(ITreeAdaptor<object> treeAdaptor, TreeControlAdaptor<object> treeControlAdaptor)
        {
            m_treeAdaptor = treeAdaptor;
            m_treeControlAdaptor = treeControlAdaptor;
            m_textBox = new TextBox { Dock = DockStyle.Top };
            m_textBox.TextChanged += (s, e) => Refilter();
        }

        /// <summary>Gets the search box, to be placed over the tree</summary>
        public Control Control
        {
            get { return m_textBox; }
        }

        /// <summary>Gets or sets whether the pattern filters the tree</summary>
        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        /// <summary>Gets whether the tree is being filtered now (enabled, a pattern typed, not walking the tree)</summary>
        public bool IsFiltering
        {
            get { return m_enabled && !m_walking && !string.IsNullOrEmpty(m_textBox.Text); }
        }

        /// <summary>Sets that the tree changed, so the kept items are worked out again</summary>
        public bool CacheDirty
        {
            get { return m_cacheDirty; }
            set
            {
                m_cacheDirty = value;
                if (value)
                    m_kept.Clear();
            }
        }

        /// <summary>Adds a filter: it is given an item and the pattern and says whether the item matches</summary>
        public void AddFilter(string name, object image, Func<object, string, bool> filter)
        {
            m_filters.Add(filter);
        }

        /// <summary>Gets the children of the parent that match or have a match below them</summary>
        public IEnumerable<object> GetFilteredChildren(object parent)
        {
            var children = new List<object>();
            foreach (object child in Unfiltered(parent))
            {
                if (Keep(child))
                    children.Add(child);
            }
            return children;
        }

        /// <summary>Gets whether the item has no filtered children</summary>
        public bool IsLeaf(object item)
        {
            foreach (object child in GetFilteredChildren(item))
                return false;
            return true;
        }

        /// <summary>Forgets the kept items</summary>
        public void Reset()
        {
            CacheDirty = true;
        }

        private bool Keep(object item)
        {
            bool keep;
            if (m_kept.TryGetValue(item, out keep))
                return keep;
            m_kept[item] = false;       // guards against cycles in the tree
            keep = Matches(item);
            foreach (object child in Unfiltered(item))
                keep |= Keep(child);
            m_kept[item] = keep;
            return keep;
        }

        private bool Matches(object item)
        {
            foreach (Func<object, string, bool> filter in m_filters)
            {
                if (filter(item, m_textBox.Text))
                    return true;
            }
            return false;
        }

        private List<object> Unfiltered(object parent)
        {
            bool walking = m_walking;
            m_walking = true;
            try
            {
                return new List<object>(m_treeAdaptor.GetChildren(parent));
            }
            finally
            {
                m_walking = walking;
            }
        }

        private void Refilter()
        {
            CacheDirty = true;
            if (m_treeAdaptor.Root != null)
                m_treeControlAdaptor.Refresh(m_treeAdaptor.Root);
        }

        private readonly ITreeAdaptor<object> m_treeAdaptor;
        private readonly TreeControlAdaptor<object> m_treeControlAdaptor;
        private readonly TextBox m_textBox;
        private readonly List<Func<object, string, bool>> m_filters = new List<Func<object, string, bool>>();
        private readonly Dictionary<object, bool> m_kept = new Dictionary<object, bool>();
        private bool m_enabled = true;
        private bool m_walking;
        private bool m_cacheDirty;
    }
}
