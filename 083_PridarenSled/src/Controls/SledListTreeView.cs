using System;
using System.Drawing;
using System.Windows.Forms;
using Pridaren.Dom;
using Pridaren.Sled.Shared;

namespace Pridaren.Sled.Controls
{
    /// <summary>A list of DOM objects in columns, children indented under their parent.</summary>
    public interface ISledListTreeView
    {
        Control Control { get; }

        /// <summary>The object of the row at a point of the control, or null.</summary>
        DomObject GetItemAt(Point location);
    }

    /// <summary>
    /// Shows the visible rows (SledListTreeNodeType.NodeVisible) under a root, each in the
    /// columns its ColumnValues give.
    /// </summary>
    public class SledListTreeView : ListView, ISledListTreeView
    {
        public SledListTreeView(string name, string[] columnNames)
        {
            Name = name;
            Text = name;
            View = View.Details;
            FullRowSelect = true;
            HideSelection = false;
            foreach (string column in columnNames)
                Columns.Add(column, 120);
            MouseUp += (s, e) =>
            {
                DomObject item = GetItemAt(e.Location);
                if (e.Button == MouseButtons.Right && item != null && ItemContextMenu != null)
                    ItemContextMenu(this, item, PointToScreen(e.Location));
            };
            ColumnClick += (s, e) =>
            {
                if (AllowSorting)
                    Sorting = Sorting == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            };
        }

        /// <summary>Raised when a row is clicked with the right button: the view, the row's object, the screen point.</summary>
        public static event Action<SledListTreeView, DomObject, Point> ItemContextMenu;

        public Control Control { get { return this; } }

        public bool AllowSorting { get; set; }

        public DomObject GetItemAt(Point location)
        {
            ListViewItem item = GetItemAt(location.X, location.Y);
            return item == null ? null : (DomObject)item.Tag;
        }

        /// <summary>Shows the children of a root, or nothing for null.</summary>
        public void Show(DomObject root)
        {
            BeginUpdate();
            Items.Clear();
            if (root != null)
                foreach (DomObject child in root.Children)
                    AddRows(child, 0);
            EndUpdate();
        }

        private void AddRows(DomObject domObject, int depth)
        {
            if (!domObject.CanCreateInterface<SledListTreeNodeType>())
                return;
            SledListTreeNodeType node = domObject.CreateInterface<SledListTreeNodeType>();
            if (!node.NodeVisible)
                return;
            string[] values = node.ColumnValues;
            values[0] = new string(' ', 4 * depth) + values[0];
            Items.Add(new ListViewItem(values) { Tag = domObject });
            foreach (DomObject child in domObject.Children)
                AddRows(child, depth + 1);
        }
    }
}
