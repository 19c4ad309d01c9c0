using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Pridaren.Controls.PropertyEditing
{
    /// <summary>
    /// The grid inside a PropertyGrid: it takes drops on its rows (drag events over the rows come
    /// from it) and finds the property shown at a point.</summary>
    public class PropertyGridView : System.Windows.Forms.PropertyGrid
    {
        /// <summary>Gets the descriptor of the property row at the point (client coordinates), or null</summary>
        public PropertyDescriptor GetDescriptorAt(Point point)
        {
            Control rows = GetChildAtPoint(point);
            GridItem root = SelectedGridItem;
            if (rows == null || root == null)
                return null;
            while (root.Parent != null)
                root = root.Parent;
            var visible = new List<GridItem>();
            AddVisible(root, visible);
            // rows are one font height and their padding tall, from the top of the row area
            int index = (point.Y - rows.Top) / (Font.Height + RowPadding);
            if (index < 0 || index >= visible.Count)
                return null;
            PropertyDescriptor descriptor = visible[index].PropertyDescriptor;
            var wrapper = descriptor as PropertyGrid.ContextPropertyDescriptor;
            return wrapper != null ? wrapper.Inner : descriptor;
        }

        private static void AddVisible(GridItem parent, List<GridItem> visible)
        {
            foreach (GridItem item in parent.GridItems)
            {
                visible.Add(item);
                if (item.Expanded)
                    AddVisible(item, visible);
            }
        }

        /// <summary>Drag events over the rows (a child control) are raised as this grid's</summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            e.Control.AllowDrop = AllowDrop;
            e.Control.DragOver += (s, a) => OnDragOver(a);
            e.Control.DragDrop += (s, a) => OnDragDrop(a);
        }

        public override bool AllowDrop
        {
            get { return base.AllowDrop; }
            set
            {
                base.AllowDrop = value;
                foreach (Control child in Controls)
                    child.AllowDrop = value;
            }
        }

        private const int RowPadding = 3;
    }
}
