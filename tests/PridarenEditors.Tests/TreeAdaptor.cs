/*
 * A test tree adaptor that builds a tree of names from a dictionary of child lists plus a set of
 * checked names. Labels are the names in upper case. Only Insert raises an event, ItemInserted, so
 * other changes to the two collections must be followed by a refresh of the tree.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Pridaren.Collections;
using Pridaren.Editors.Models;

namespace PridarenEditors.Tests
{
    /// <summary>A tree of names: each name's children are in Children; names in Checked are checked.</summary>
    public class TreeAdaptor : ITreeAdaptor<string>
    {
        /// <summary>
        /// Maps a name to its ordered children, with the root under "root".
        /// </summary>
        public readonly Dictionary<string, List<string>> Children = new Dictionary<string, List<string>>();
        public readonly HashSet<string> Checked = new HashSet<string>();

        public string Root { get { return "root"; } }
        public ImageList Images { get { return null; } }

        /// <summary>
        /// A name with no entry gets a new empty list.
        /// </summary>
        public IEnumerable<string> GetChildren(string parent)
        {
            List<string> children;
            return Children.TryGetValue(parent, out children) ? children : new List<string>();
        }

        public void GetInfo(string item, ItemInfo info)
        {
            info.Label = item.ToUpper();
            // A name is a leaf only if it has no entry, so an entry holding an empty list still
            // counts as a branch.
            info.IsLeaf = !Children.ContainsKey(item);
            info.AllowLabelEdit = true;
            info.HasCheck = true;
            info.Checked = Checked.Contains(item);
        }

        public void DoDragDrop(ICollection<Path<string>> items, Control control) { }

        public void Insert(string parent, int index, string item)
        {
            // Throws KeyNotFoundException if the parent has no entry.
            Children[parent].Insert(index, item);
            ItemInserted(this, new ItemInsertedEventArgs<string>(index, item, parent));
        }

        /// <summary>
        /// Each event starts with an empty delegate, so raising it needs no null check.
        /// </summary>
        public event EventHandler<ItemInsertedEventArgs<string>> ItemInserted = delegate { };
        public event EventHandler<ItemRemovedEventArgs<string>> ItemRemoved = delegate { };
        public event EventHandler<ItemChangedEventArgs<string>> ItemChanged = delegate { };
        public event EventHandler Reloaded = delegate { };
    }
}
