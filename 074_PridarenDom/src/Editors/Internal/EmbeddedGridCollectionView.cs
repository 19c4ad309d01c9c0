/*
 * Hosts one property-editing control per property of each element in a DOM child list and lays
 * them out as a grid. In one orientation each element is a row and each property a column; in the
 * other, each element is a block of stacked name/value lines. BindCollection reads the list from
 * the parent context, wraps each element in its own editing context and binds them.
 * OnBindingChanged then creates the controls and equalizes their heights, and OnPaint positions
 * them and draws row numbers, stripes and grid lines. Column widths are fractions of the width
 * left after a 20-pixel row-number strip, and dragging a divider changes them. Selection is a set
 * of row indices whose Changed event updates SelectedRow and raises SelectedElementChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Pridaren.Collections;
using Pridaren.Editors.Models;
using Pridaren.Controls.PropertyEditing;
using System.Collections;
using System.Drawing;
using Pridaren.Controls;
using System.Diagnostics.CodeAnalysis;
using Pridaren.Widgets.CollectionEditor;

using Pridaren.Editors.Selection;

namespace Pridaren.Dom.Editors.Internal
{
    /// <summary>
    /// Custom grid control for embedded property views
    /// </summary>
    public class EmbeddedGridCollectionView : EmbeddedPropertyView, ICollectionViewControl
    {
        /// <summary>
        /// Basic hit test record (used when clicking)
        /// </summary>
        private class HitRecord
        {
            /// <summary>
            /// Type of object we are picking (if any)
            /// </summary>
            public HitType Type;

            /// <summary>
            /// Type of column object we are picking (may be null)
            /// </summary>
            public ColumnInfo Column;

            /// <summary>
            /// Row index, not valid if type on missed is != Row
            /// </summary>
            public int Row = -1;
        }

        /// <summary>
        /// Result kind returned by Pick; None means the point hit neither a row-number cell nor a
        /// column divider, and OnMouseDown then does nothing beyond focusing.
        /// </summary>
        private enum HitType
        {
            None,

            /// <summary>
            /// Mouse down on a row number
            /// </summary>
            Row,

            /// <summary>
            /// Mouse down on column header divider
            /// </summary>
            ColumnDivider
        }

        /// <summary>
        /// Column indices for the stacked layout: FirstType and Name share 0, so either selects the
        /// label column, and NumTypes evaluates to 2. GetColumnInfo unboxes these values to int to
        /// look up m_columnInfo, so they must match the int keys 0 and 1 used by
        /// ResetAllColumnInfo.
        /// </summary>
        private enum VerticalColumnType
        {
            FirstType = 0,
            Name = 0,
            Value = 1,
            NumTypes
        }

        /// <summary>
        /// Internal class to show column headers for the horizontal-orientated grid
        /// </summary>
        private class ColumnHeaders : Control
        {
            private const int MinimumColumnWidth = 24;

            /// <summary>
            /// Owning grid. The header reads its rows, horizontal scroll, row height, orientation
            /// and column infos, so it paints from the same layout state as the grid body.
            /// </summary>
            private EmbeddedGridCollectionView m_gridView;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="gridView">Grid view control the controls are used for</param>
            public ColumnHeaders(EmbeddedGridCollectionView gridView)
            {
                m_gridView = gridView;
                // The grid's OnInvalidated and OnPaint invalidate and refresh this header on every
                // grid repaint, so double buffering keeps those frequent repaints from flickering.
                this.DoubleBuffered = true;
            }

            /// <summary>
            /// Indirectly paints the header
            /// </summary>
            /// <param name="e">Event params</param>
            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);

                // With nothing bound there are no columns to label, so only the base background is
                // painted.
                if (m_gridView.Rows == null)
                    return;

                Graphics g = e.Graphics;
                // y is the left edge of the row-number strip after horizontal scrolling, and x
                // starts 20 pixels to its right, where the first data column begins.
                int y = -m_gridView.m_hScroll;
                int rh = m_gridView.RowHeight;
                int x = y + 20;

                if (m_gridView.m_orientHorizontal)
                {
                    // Line colors
                    Color color = m_gridView.BackColor;
                    // Darkens each channel of the back color to 200/255 of its value, e.g. a white
                    // background (255,255,255) gives a (200,200,200) line color; SetPens uses the
                    // same formula for the light grid pen.
                    Color penColor = Color.FromArgb(255, color.R * 200 / 255, color.G * 200 / 255, color.B * 200 / 255);
                    Pen gridLinePen = new Pen(penColor);

                    bool foundAtLeastOneColumn = false;

                    // Column header text
                    foreach (EmbeddedPropertyView.Property prop in m_gridView.Rows[0].Properties)
                    {
                        // Hidden properties get neither a header cell nor width here, matching
                        // OnPaint, which gives them zero width in the body.
                        if (!prop.Visible)
                            continue;

                        ColumnInfo info = m_gridView.GetColumnInfo(prop);
                        // The pixel width comes from the column's stored percentage of the control
                        // width minus the row-number strip.
                        int w = info.GetWidth(Width);
                        // Bottom border under the header cell, one pixel above the header's bottom
                        // edge.
                        g.DrawLine(gridLinePen, x, rh - 1, x + w - 1, rh - 1);
                        Rectangle r = new Rectangle(x, 0, w, rh);
                        string s = prop.Descriptor.DisplayName;
                        g.DrawString(s, m_gridView.Font, SystemBrushes.ControlText, r, EmbeddedPropertyView.LeftStringFormat);
                        x += w;

                        foundAtLeastOneColumn = true;

                        // Column divider line
                        g.DrawLine(gridLinePen, x - 1, 0, x - 1, rh - 1);
                    }

                    // The closing lines are drawn only when some column was visible, so an element
                    // with no visible properties gets a blank header.
                    if (foundAtLeastOneColumn)
                    {
                        // Line on right
                        g.DrawLine(gridLinePen, 19, 0, 19, rh - 1);

                        // Extra line below "#" column
                        g.DrawLine(gridLinePen, y, rh - 1, y + 20, rh - 1);

                        // Draw final line
                        g.DrawLine(gridLinePen, x - 1, 0, x - 1, rh - 1); // Line below
                    }
                }
                else
                {
                    Pen gridLinePenDark = m_gridView.GridLinePenDark;
                    // The stacked layout always has exactly two header columns, Property and
                    // Value, whose widths come from the column infos keyed 0 and 1.
                    int w1 = m_gridView.GetColumnInfo(VerticalColumnType.FirstType).GetWidth(Width);
                    int w2 = m_gridView.GetColumnInfo(VerticalColumnType.Value).GetWidth(Width);

                    // Column header text for first column (always named "Property")
                    g.DrawLine(gridLinePenDark, x, rh - 1, x + w1 - 1, rh - 1);

                    Rectangle r = new Rectangle(x, 0, w1, rh);
                    g.DrawString("Property", m_gridView.Font, SystemBrushes.ControlText, r, EmbeddedPropertyView.LeftStringFormat);
                    x += w1;

                    g.DrawLine(gridLinePenDark, x - 1, 0, x - 1, rh - 1); // Divider line

                    // Name of element in second column
                    g.DrawLine(gridLinePenDark, x, rh - 1, x + w2 - 1, rh - 1);
                    r = new Rectangle(x, 0, w2, rh);
                    g.DrawString("Value", m_gridView.Font, SystemBrushes.ControlText, r, EmbeddedPropertyView.LeftStringFormat);
                    x += w2;

                    g.DrawLine(gridLinePenDark, x - 1, 0, x - 1, rh - 1);                    // Divider line

                    // Row number column w1 and dividers
                    g.DrawLine(gridLinePenDark, 19, 0, 19, rh - 1);                          // Line on right
                    g.DrawLine(gridLinePenDark, y, rh - 1, y + 20, rh - 1);                 // Extra line below "#" column
                    g.DrawLine(gridLinePenDark, x - 1, 0, x - 1, rh - 1); // Final line under header
                }
            }
        }

        /// <summary>
        /// Base class for rendering grid columns
        /// </summary>
        private class ColumnInfo
        {
            /// <summary>
            /// Gets the width of the column
            /// </summary>
            /// <param name="parentWidth">Width of parent control</param>
            /// <returns>Width in pixels of column</returns>
            public int GetWidth(int parentWidth)
            {
                // Subtracts the 20-pixel row-number strip, then scales by the stored fraction and
                // truncates; e.g. a parent 420 pixels wide and a fraction of 0.25 give (420 - 20)
                // * 0.25 = 100 pixels.
                return (int)((parentWidth - 20) * PercentageWidth);
            }

            /// <summary>
            /// Percentage width, after the 20 pixels for the row number column
            /// </summary>
            public float PercentageWidth;
        }

        /// <summary>
        /// Column info for horizontal orientation
        /// </summary>
        private class ColumnInfoHorizontal : ColumnInfo
        {
            /// <summary>
            /// Gets the corresponding property
            /// </summary>
            public EmbeddedPropertyView.Property Property;
        }

        /// <summary>
        /// Column info for vertical orientation
        /// </summary>
        private class ColumnInfoVertical : ColumnInfo
        {
            /// <summary>
            /// 0 or 1 for name (0) or value (1)
            /// </summary>
            public int VctNum;
        }

        #region Definitions

        private const int BorderWidth = 1;
        /// <summary>
        /// Fallback control width used by ResetAllColumnInfo when the control's parent has no width
        /// yet.
        /// </summary>
        private const int DefaultColumnWidth = 100;
        private const int SortDirectionIndicatorWidth = 16;

        #endregion

        #region SelectedElementChanged event

        /// <summary>
        /// Event fired when element is selected
        /// </summary>
        public event EventHandler<SelectedElementChangedEventArgs> SelectedElementChanged;

        #endregion

        #region Private members

        /// <summary>
        /// Per-column layout. Keys are property descriptors in the row-per-element layout and boxed
        /// ints 0 and 1 in the stacked layout. ResetAllColumnInfo rebuilds this on every size
        /// change, and divider drags edit the PercentageWidth values it holds.
        /// </summary>
        private Dictionary<object, ColumnInfo> m_columnInfo = new Dictionary<object, ColumnInfo>();
        /// <summary>
        /// Fractions used to seed the column infos when they are rebuilt. Keys are Property objects
        /// in the row-per-element layout and ints 0 and 1 in the stacked layout, so they differ
        /// from the descriptor keys of m_columnInfo.
        /// </summary>
        private Dictionary<object, float> m_columnPercentages = new Dictionary<object, float>();
        /// <summary>
        /// Selected row indices stored as boxed ints; ProcessDialogKey and selectedRows_Changed
        /// cast entries back to int to index Rows.
        /// </summary>
        private Multiselection<object> m_selectedRows;
        private Pen m_gridLinePen;
        private Pen m_gridLinePenDark;
        private SolidBrush m_evenRowBrush;
        private SolidBrush m_oddRowBrush;
        private ColumnHeaders m_columnHeaders;
        /// <summary>
        /// Scroll offsets in pixels, subtracted from every layout, paint and hit-test coordinate.
        /// </summary>
        private int m_vScroll = 0, m_hScroll = 0;
        /// <summary>
        /// Height of the tallest editing control, recomputed by OnBindingChanged; one row or
        /// property line advances by this value plus one pixel for the grid line.
        /// </summary>
        private int m_maxControlHeight = 0;
        private bool m_orientHorizontal = false;
        /// <summary>
        /// Static, so it is shared by every instance; it holds the point of the most recent
        /// mouse-down in any grid.
        /// </summary>
        private static Point s_mouseDown;
        /// <summary>
        /// Vertical, non-wrapping text format with ellipsis trimming, built once in the static
        /// constructor.
        /// </summary>
        private static StringFormat s_verticalFormat;
        private EditingControlContext m_parentContext;           //this context is the context of the parent list, maintained for binding changes
        private List<PropertyEditingContext> m_childContexts;    //this context is the list of contexts for our member elements (the dompropertycontexts), maintained for updating
        /// <summary>
        /// m_dragging becomes true on the first left-button move after a mouse-down landed on a
        /// divider. m_draggedCol is the column whose left edge is that divider.
        /// </summary>
        private bool m_dragging;
        private ColumnInfo m_draggedCol;

        /// <summary>
        /// Parent and grandparent are tracked so that the ParentChanged and LostFocus subscriptions
        /// can be moved when the control hierarchy changes.
        /// </summary>
        private Control m_parentControl;
        private Control m_grandParentControl;

        #endregion

        #region Construction

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parentContext">Editing context of list we edit</param>
        /// <param name="orientHorizontal">True if objects should be orientated in a horizontal row</param>
        public EmbeddedGridCollectionView(EditingControlContext parentContext, bool orientHorizontal)
        {
            // The parent context supplies the edited list through GetLastProperty and the
            // DomObject that owns it through LastSelected.
            m_parentContext = parentContext;
            m_childContexts = new List<PropertyEditingContext>();
            m_selectedRows = new Multiselection<object>();
            // Every change to the selection set flows through selectedRows_Changed, which updates
            // SelectedRow and raises SelectedElementChanged.
            m_selectedRows.Changed += new System.EventHandler(this.selectedRows_Changed);

            // Setup column headers
            m_columnHeaders = new ColumnHeaders(this);
            // The header is docked on top and has exactly one row height, which is why body layout
            // and hit tests start at RowHeight.
            m_columnHeaders.Height = RowHeight;
            m_columnHeaders.Dock = DockStyle.Top;
            Controls.Add(m_columnHeaders);

            // The pens derive from BackColor, so OnBackColorChanged calls this again to rebuild
            // them.
            SetPens();

            // Create brushes
            Color oddRowColor = Sce.Atf.ColorUtil.GetShade(Color.FromArgb(216, 230, 241), 1.2f);
            // Even rows use a fixed light blue, and odd rows a shade of the same color computed
            // with a factor of 1.2.
            m_evenRowBrush = new SolidBrush(Color.FromArgb(216, 230, 241));
            m_oddRowBrush = new SolidBrush(oddRowColor);

            // Listen for updates from document
            DomEditor.Repository.ChildInserted += Repository_ChildInserted;
            DomEditor.Repository.ChildRemoved += Repository_ChildRemoved;

            // The orientation must be set before BindCollection, because binding, OnBindingChanged
            // and GridHeight all branch on it.
            m_orientHorizontal = orientHorizontal;
            BindCollection();

            // Double buffering is set after binding, so it affects painting only; the first layout
            // has already been done.
            this.DoubleBuffered = true;
        }

        /// <summary>
        /// Moves the ParentChanged subscription from the old parent to the new one and hooks the
        /// new grandparent's LostFocus. Focus leaving the grandparent then clears the selection
        /// unless KeepSelection still holds.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            if (Parent != m_parentControl)
            {
                if (m_parentControl != null)
                    m_parentControl.ParentChanged -= GrandParentControl_Changed;

                m_parentControl = Parent;

                if (m_parentControl != null)
                {
                    SetGrandParentControl(m_parentControl.Parent);
                    m_parentControl.ParentChanged += GrandParentControl_Changed;
                }
            }
        }

        private void GrandParentControl_Changed(object sender, EventArgs e)
        {
            // The sender is this control's parent, so its new Parent is the new grandparent.
            Control c = sender as Control;
            if(c != null)
                SetGrandParentControl(c.Parent);
        }

        private void SetGrandParentControl(Control grandParentControl)
        {
            // Resubscribes only when the grandparent actually changes, so repeated calls never
            // attach the LostFocus handler twice.
            if (grandParentControl != m_grandParentControl)
            {
                if (m_grandParentControl != null)
                    m_grandParentControl.LostFocus -= GrandParentControl_LostFocus;

                m_grandParentControl = grandParentControl;

                if (m_grandParentControl != null)
                    m_grandParentControl.LostFocus += GrandParentControl_LostFocus;
            }
        }

        private void GrandParentControl_LostFocus(object sender, EventArgs e)
        {
            // The selection survives while focus remains in this grid or on the grandparent;
            // otherwise it is cleared and repainted.
            if(!KeepSelection)
                ClearSelection();
        }

        void Repository_ChildRemoved(object sender, ChildEventArgs e)
        {
            // Reacts only to removals under the DomObject whose list this grid edits; the parent
            // context's last selection and the event's parent are compared by reference.
            if (m_parentContext.LastSelected as DomObject == e.Parent)
            {
                IList<DomObject> list = (IList<DomObject>)m_parentContext.GetLastProperty();
                // A null list means the last property is not a DOM child list, and then the rows
                // are left untouched.
                if (list != null)
                    BindCollection();
            }
        }

        void Repository_ChildInserted(object sender, ChildEventArgs e)
        {
            // Same owner check as for removals, so insertions elsewhere in the document do not
            // rebind this grid.
            if (m_parentContext.LastSelected as DomObject == e.Parent)
            {
                IList<DomObject> list = (IList<DomObject>)m_parentContext.GetLastProperty();
                // Rebinds only when the list is non-empty and the new child has the same
                // MetaElement as the first element, so children of another kind inserted under the
                // same owner are ignored.
                if (list != null && list.Count > 0 && list[0].MetaElement == e.NewChild.MetaElement)
                    BindCollection();
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Control widths are pixel values derived from fractions of Width, so every resize
            // rebuilds the column infos and resizes the controls.
            ResetAllColumnInfo();
        }

        protected override void Dispose(bool disposing)
        {
            // Pens and brushes hold GDI resources, and the repository handlers are removed here so
            // the repository stops referencing this control.
            if (disposing)
            {
                if (m_gridLinePen != null)
                    m_gridLinePen.Dispose();

                if (m_gridLinePenDark != null)
                    m_gridLinePenDark.Dispose();

                if (m_evenRowBrush != null)
                    m_evenRowBrush.Dispose();

                if (m_oddRowBrush != null)
                    m_oddRowBrush.Dispose();

                // Stop listening for updates from document
                DomEditor.Repository.ChildInserted -= Repository_ChildInserted;
                DomEditor.Repository.ChildRemoved -= Repository_ChildRemoved;
            }

            base.Dispose(disposing);
        }

        #region Static constructor

        /// <summary>
        /// Builds the shared vertical text format once for all instances: text runs top to bottom,
        /// does not wrap, and is cut with an ellipsis when it is too long.
        /// </summary>
        static EmbeddedGridCollectionView()
        {
            s_verticalFormat = new StringFormat(StringFormatFlags.DirectionVertical | StringFormatFlags.NoWrap);
            s_verticalFormat.Alignment = StringAlignment.Near;            
            s_verticalFormat.Trimming = StringTrimming.EllipsisCharacter;
        }

        #endregion
        #endregion

        #region ICollectionViewControl Implementation

        #region Properties

        /// <inheritdoc/>
        public object SelectedElement
        {
            // Yields the selected row's editing context's LastSelected, or null while no row is
            // selected.
            get { return SelectedRow == null ? null : SelectedRow.EditingContext.LastSelected; }
        }

        /// <inheritdoc/>
        public bool CanInsertMoreElements
        {
            get
            {
                // check whether reached maximum number of elements
                bool boolValue = true;
                // A missing or empty list allows insertion, since no MetaElement is available to
                // read a limit from.
                IList<DomObject> list = m_parentContext.GetLastProperty() as IList<DomObject>;
                if (list != null && list.Count > 0)
                {
                    // The limit is the first element's MaxOccurs; e.g. with MaxOccurs 3 and three
                    // elements the result is false.
                    if (list.Count >= list[0].MetaElement.MaxOccurs)
                        boolValue = false;
                }
                return boolValue;
            }
        }

        #endregion

        #region Methods

        /// <inheritdoc/>
        public void AddElement(object element)
        {
            // When the list is full nothing is inserted, but the grid is still refreshed.
            if (CanInsertMoreElements)
            {
                IList<DomObject> list = m_parentContext.GetLastProperty() as IList<DomObject>;
                // Appends at the end of the list; the cast requires the new element to be a
                // DomObject.
                list.Insert(list.Count, (DomObject)element);

                // get parent of the current selection and rebind
                BindParentCollectionViews();
            }

            Refresh();
        }

        /// <inheritdoc/>
        public void RemoveElement(object element)
        {
            // save selection
            int index = 0;
            // Finds the position of the selected row before removal; if no row is selected, index
            // ends equal to the old row count.
            foreach (EmbeddedPropertyView.Row row in Rows)
            {
                if (row == SelectedRow)
                    break;
                ++index;
            }

            // remove selected element from parent
            DomObject selectedElementParent = (DomObject)m_parentContext.LastSelected;
            DomObject elementToRemove = element as DomObject;
            selectedElementParent.RemoveChild(elementToRemove);

            // restore selection: 
            //   if (removed element is last row) then selectedIndex = last row
            //   else selectedIndex = index of removed element
            int count = (Rows != null) ? Rows.Count : 0;  // new count
            // Picks the row to select after removal. With three rows and index 2 removed, the
            // count drops to 2, so index 1 is selected. With index 0 removed, index 0 stays in
            // range and the former second row is selected.
            if (count > index)
            {
                m_selectedRows.Set(index);
            }
            else if (count > 0) // removed element is in or close to last row
            {
                m_selectedRows.Set(index - 1);
            }
            else
            {
                // no items left to select
                m_selectedRows.Clear();
            }

            BindParentCollectionViews();

            Refresh();
        }

        /// <summary>
        /// Rebuilds the rows from the parent's list. Each element gets its own
        /// DomPropertyEditingContext holding just that one object, so each row edits one element.
        /// The list is first copied to an array so the loop works on a snapshot. A null or empty
        /// list binds an empty context list, which leaves no rows, and Height is then taken from
        /// GridHeight.
        /// </summary>
        protected void BindCollection()
        {
            // Layout is suspended while contexts are rebuilt and Height changes, then resumed once
            // at the end.
            SuspendLayout();

            IList<DomObject> list = m_parentContext.GetLastProperty() as IList<DomObject>;
            if (list != null && list.Count > 0)
            {
                DomObject[] newList = new DomObject[list.Count];
                list.CopyTo(newList, 0);
                try
                {
                    m_childContexts.Clear();
                    foreach (DomObject obj in newList)
                    {
                        m_childContexts.Add(new DomPropertyEditingContext(new DomObject[] { obj }, DomEditorContext.ActiveContext));
                    }

                    Bind(m_childContexts);
                }
                catch (Exception e)
                {
                    // A binding failure is shown in a message box instead of propagating;
                    // m_childContexts then holds only the contexts created before the failure.
                    System.Windows.Forms.MessageBox.Show(e.Message);
                }
            }
            else
            {
                m_childContexts.Clear();
                Bind(m_childContexts);
            }

            Height = GridHeight;
            ResumeLayout();
        }

        #endregion

        #endregion

        /// <summary>
        /// Rebinds all enclosing grid collection views
        /// </summary>

        private void BindParentCollectionViews()
        {
            // Rebinds every EmbeddedGridCollectionView up the parent chain, nearest first, so each
            // outer grid recomputes its height after the inner one changed.
            Control p = Parent;
            while (p != null)
            {
                if (p is EmbeddedGridCollectionView)
                    (p as EmbeddedGridCollectionView).BindCollection();
                p = p.Parent;
            }
        }

        /// <summary>
        /// Gets the height of the grid
        /// </summary>
        public int GridHeight
        {
            get
            {
                // Row-per-element layout: row count times (tallest control + 1) plus the header.
                // E.g. 3 rows, m_maxControlHeight 20 and RowHeight 18 give 3 * 21 + 18 = 81. With
                // no rows the height is 0, which hides the header too.
                if (m_orientHorizontal)
                    return (Rows != null && Rows.Count > 0) ? Rows.Count * (m_maxControlHeight + 1) + RowHeight : 0;
                else
                    return (Rows != null && Rows.Count > 0) ? Rows.Count * ((m_maxControlHeight + 1) * Rows[0].Properties.Length) + RowHeight : 0;
            }
        }

        #region EmbeddedPropertyView overrides

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            // Both grid pens are derived from BackColor, so they must be rebuilt when it changes.
            SetPens();
        }

        /// <summary>
        /// Up and Down move a single selection with wrap-around, e.g. with 4 rows Down from row 3
        /// selects row 0 and Up from row 0 selects row 3. Other keys, no selection or no rows fall
        /// through to the base handler.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            int r = (Rows != null) ? Rows.Count : 0;
            if (m_selectedRows.Count > 0 && r > 0)
            {
                // The last index added to the selection is the anchor for keyboard movement.
                int s = (int)m_selectedRows.LastSelected;
                int ns = s;
                if ((keyData & Keys.KeyCode) == Keys.Down)
                {
                    ns++;
                    if (ns >= r)
                        ns = 0; // Wrap to start
                }
                else if ((keyData & Keys.KeyCode) == Keys.Up)
                {
                    ns--;
                    if (ns < 0)
                        ns = r - 1; // Wrap to end
                }
                if (ns != s)
                {
                    m_selectedRows.Clear();
                    m_selectedRows.Set(ns);
                    Invalidate();
                    return true;
                }
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            // The header height is kept equal to RowHeight and is updated before the base font
            // handling runs.
            m_columnHeaders.Height = RowHeight;
            base.OnFontChanged(e);
        }

        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            // The header is a separate child control, so it must be invalidated along with the
            // grid body to keep column lines and widths in step.
            m_columnHeaders.Invalidate();
            base.OnInvalidated(e);
        }

        /// <summary>
        /// Hide highlight when losing focus
        /// </summary>
        /// <param name="e">Event params</param>
        protected override void OnLostFocus(EventArgs e)
        {
            if (!KeepSelection)
                ClearSelection();

            base.OnLostFocus(e);
        }

        /// <summary>
        /// Rendering logic for the grid view
        /// </summary>
        /// <param name="e">Event paramaters</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Update visuals according to binding
            int y = -m_vScroll + RowHeight;
            // Tab indices are assigned in row-major order across all visible controls, so Tab
            // moves along a row and then down to the next one.
            int nIndex = 0;
            if (m_orientHorizontal)
            {
                // Layout rows
                y = -m_vScroll + RowHeight;
                nIndex = 0;
                if (Rows != null && Rows.Count > 0)
                {
                    foreach (EmbeddedPropertyView.Row row in Rows)
                    {
                        // Each row starts just after the 20-pixel row-number strip.
                        int x = -m_hScroll + 20;
                        foreach (EmbeddedPropertyView.Property prop in row.Properties)
                        {
                            // Show / hide label
                            prop.Control.Visible = prop.Visible;

                            // Resize
                            int w = 0;
                            // Hidden properties take zero width, so the following columns shift
                            // left to close the gap.
                            if (prop.Visible)
                            {
                                w = GetColumnInfo(prop).GetWidth(Width);
                                prop.Control.Top = y;
                                prop.Control.Left = x;
                                // One pixel less than the column width leaves room for the divider
                                // line drawn at the column's right edge.
                                prop.Control.Width = w - 1;
                                prop.Control.TabIndex = nIndex++;
                            }

                            x += w;
                        }
                        // Rows are spaced by the tallest control plus one pixel for the row
                        // separator.
                        y += m_maxControlHeight + 1;
                    }
                }
            }
            else
            {
                // The label column is w1 and the value column w2; the controls sit in the value
                // column, while labels are painted text.
                int w1 = GetColumnInfo(VerticalColumnType.FirstType).GetWidth(Width);
                int w2 = GetColumnInfo(VerticalColumnType.Value).GetWidth(Width);
                int tab = 0;

                // Layout rows
                if (Rows != null && Rows.Count > 0)
                {
                    y = -m_vScroll + RowHeight;
                    int x = -m_hScroll + 20;
                    // Value controls start one pixel past the label column, leaving its right
                    // divider visible.
                    int x2 = x + w1 + 1;
                    Graphics g = e.Graphics;
                    int rowIndex = 0;
                    foreach (EmbeddedPropertyView.Row row in Rows)
                    {
                        foreach (EmbeddedPropertyView.Property prop in row.Properties)
                        {
                            // Show / hide label
                            prop.Control.Visible = prop.Visible;
                            if (prop.Visible)
                            {
                                // Paint background
                                Rectangle r = new Rectangle(x, y, w1, m_maxControlHeight);
                                // Stripes alternate by element index, not by property line, so all
                                // properties of one element share a color.
                                Brush rowFill = (rowIndex & 1) == 0 ? m_evenRowBrush : m_oddRowBrush;
                                g.FillRectangle(rowFill, r);

                                // Draw label
                                g.DrawString(prop.Descriptor.Name, Font, SystemBrushes.ControlText, r, EmbeddedPropertyView.LeftStringFormat);

                                // Resize                        
                                prop.Control.Top = y;
                                prop.Control.Left = x2;
                                prop.Control.Width = w2 - 1;
                                prop.Control.TabIndex = tab++;

                                // Row bottom
                                g.DrawLine(m_gridLinePen, x, r.Bottom, x + w1 + w2, r.Bottom);
                            }

                            // y advances for every property, hidden ones included, so a hidden
                            // property leaves a blank line; this matches GridHeight, which counts
                            // all properties.
                            y += m_maxControlHeight + 1;
                        }
                        ++rowIndex;
                    }
                }
            }

            // Base painting runs after the controls are positioned, and the header is refreshed
            // synchronously so its columns match the layout just computed.
            base.OnPaint(e);
            m_columnHeaders.Refresh();

            // Subclass's paint

            if (m_orientHorizontal)
            {
                // Draw row numbers
                if (Rows != null && Rows.Count > 0)
                {
                    Graphics g = e.Graphics;

                    // Draw row numbers
                    int totalH = (m_maxControlHeight + 1) * Rows.Count;
                    int lastCol = GetLastColumnRight();
                    int x = -m_hScroll;
                    y = -m_vScroll;
                    // The selected row number is highlighted only while KeepSelection holds;
                    // otherwise it is filled with the plain control color.
                    Brush fillBrush = SystemBrushes.Highlight;
                    if (!KeepSelection)
                    {
                        fillBrush = SystemBrushes.Control;
                    }

                    Rectangle rect = new Rectangle(
                        x,
                        y + RowHeight,
                        lastCol,
                        m_maxControlHeight);

                    // Paints the row-number cell of each row: striped by index, overridden by the
                    // fill brush when selected, and labelled with the zero-based index.
                    for (int i = 0; i < Rows.Count; i++)
                    {
                        Brush nrf = (i & 1) == 0 ? m_evenRowBrush : m_oddRowBrush;
                        if (m_selectedRows.Contains(i))
                            nrf = fillBrush;

                        // Draw row number background
                        Rectangle r = new Rectangle(
                            rect.Left,                                      // X
                            rect.Top,                                       // Y
                            20,                                             // Width
                            m_maxControlHeight);                                  // Height
                        g.FillRectangle(nrf, r);

                        // Draw row number
                        g.DrawString(i.ToString(), Font, SystemBrushes.ControlText, r, EmbeddedPropertyView.LeftStringFormat);

                        // Draw row number bottom line
                        g.DrawLine(m_gridLinePen,
                            x,                       // X starting position
                            r.Bottom,                // Y starting position
                            x + lastCol - 1,         // X ending position
                            r.Bottom);               // Y ending position

                        rect.Y += m_maxControlHeight + 1;
                    }

                    // Draws a vertical line at the right edge of each column of the first row,
                    // from the top of the body to one pixel past its bottom.
                    int cx = -m_hScroll + 20;
                    foreach (EmbeddedPropertyView.Property prop in Rows[0].Properties)
                    {
                        cx += GetColumnInfo(prop).GetWidth(Width);
                        g.DrawLine(m_gridLinePen,
                            cx - 1,
                            y + RowHeight,
                            cx - 1,
                            y + RowHeight + totalH + 1);
                    }


                    // x = 19 is the last pixel of the row-number strip, the strip's right border.
                    g.DrawLine(m_gridLinePen,
                       19,
                       y + RowHeight,
                       19,
                       y + RowHeight + totalH + 1);

                    g.DrawLine(m_gridLinePen,
                   cx - 1,
                   y + RowHeight,
                   cx - 1,
                   y + RowHeight + totalH + 1);
                }
            }
            else
            {
                // Draw row numbers
                if (Rows != null && Rows.Count > 0)
                {
                    Graphics g = e.Graphics;

                    // Draw row numbers
                    int lastCol = GetLastColumnRight();
                    int x = -m_hScroll;
                    y = -m_vScroll + RowHeight;
                    Brush fillBrush = SystemBrushes.Highlight;
                    if (!KeepSelection)
                    {
                        fillBrush = SystemBrushes.Control;
                    }

                    // Each element occupies one line per property, so its row-number cell spans
                    // numProps lines.
                    int numProps = Rows[0].Properties.Length;
                    int totalH = (m_maxControlHeight + 1) * numProps;
                    Rectangle rect = new Rectangle(
                        x,
                        y,
                        lastCol,
                        totalH);

                    for (int i = 0; i < Rows.Count; i++)
                    {
                        Brush nrf = (i & 1) == 0 ? m_evenRowBrush : m_oddRowBrush;
                        if (m_selectedRows.Contains(i))
                            nrf = fillBrush;

                        // Draw row number
                        Rectangle r = new Rectangle(
                            rect.Left,                                      // X
                            rect.Top,                                       // Y
                            20,                                             // Width
                            totalH - 1);                                    // Height
                        g.FillRectangle(nrf, r);

                        // Draw row number
                        g.DrawString(i.ToString(), Font, SystemBrushes.ControlText, r, EmbeddedPropertyView.LeftStringFormat);

                        // Draw row number bottom line
                        g.DrawLine(m_gridLinePenDark,
                            x,                          // X starting position
                            r.Bottom,                   // Y starting position
                            x + lastCol - 1,            // X ending position
                            r.Bottom);                  // Y ending position                                                     

                        rect.Y += totalH;
                    }

                    // Draw row number lines

                    // draw last line to se end of data
                    int rx = -m_hScroll + 20;
                    g.DrawLine(m_gridLinePenDark,
                        rx - 1,
                        y,
                        rx - 1,
                        y + totalH * Rows.Count + 1);

                    for (int i = 0; i < 2; i++)
                    {
                        rx += GetColumnInfo(((VerticalColumnType)i)).GetWidth(Width);
                        g.DrawLine(m_gridLinePenDark,
                            rx - 1,
                            y,
                            rx - 1,
                            y + totalH * Rows.Count + 1);
                    }
                }
            }
        }

        protected override void OnBindingChanged()
        {
            // Old row indices refer to the previous rows, so the selection is dropped whenever the
            // binding changes.
            m_selectedRows.Clear();

            // RowHeight is the minimum; the loop raises this to the tallest control found.
            m_maxControlHeight = RowHeight;

            if (Rows == null)
                return;

            // Create controls for all properties in all rows
            foreach (EmbeddedPropertyView.Row row in Rows)
            {
                foreach (EmbeddedPropertyView.Property prop in row.Properties)
                {
                    // Controls are created only for properties that have none yet and then kept on
                    // the Property.
                    if (prop.Control == null)
                    {
                        PropertyEditingControl ctrl = new PropertyEditingControl();
                        // Reading Handle forces the control's window handle to be created before
                        // it is bound and sized.
                        IntPtr handle = ctrl.Handle;
                        ctrl.BackColor = Color.White;
                        ctrl.Height = RowHeight - 1;
                        ctrl.Bind(prop.Context);
                        ctrl.EditButtonSize = new Size(15, 15);

                        // Update font & color
                        SetFont(row, ctrl, prop.Descriptor);

                        // Setup 
                        prop.Control = ctrl;
                        Controls.Add(ctrl);
                    }
                    // Tracks the maximum over this row and all rows processed before it.
                    m_maxControlHeight = System.Math.Max(m_maxControlHeight, prop.Control.Height);
                }

                // Stretches each control in the row to the current maximum and grows its text
                // boxes by the same amount. E.g. a control 18 pixels tall with a maximum of 24
                // becomes 24, and each TextBox inside grows by 6.
                foreach (EmbeddedPropertyView.Property prop in row.Properties)
                {
                    // The text boxes don't fill that much of the control
                    // since they only fill what they need
                    // Resize text boxes to make controls consistent size
                    if (prop.Control != null &&
                        prop.Control is PropertyEditingControl)
                    {
                        if (m_maxControlHeight > prop.Control.Height)
                        {
                            int dif = m_maxControlHeight - prop.Control.Height;
                            prop.Control.Height = m_maxControlHeight;
                            foreach (Control c in prop.Control.Controls)
                            {
                                if (c is TextBox)
                                {
                                    c.Height += dif;
                                }
                            }
                        }
                    }
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Taking focus first keeps KeepSelection true, so the selection made below is painted
            // highlighted.
            Focus();
            s_mouseDown = new Point(e.X, e.Y);

            // Determine item clicked
            HitRecord hr = Pick(s_mouseDown);
            switch (hr.Type)
            {
                case HitType.Row:
                    // The clicked row is set directly; the index selection below then raises
                    // selectedRows_Changed, which sets SelectedRow from the last index.
                    SelectedRow = Rows[hr.Row];

                    m_selectedRows.Clear();
                    if (hr.Row >= 0)
                        m_selectedRows.Set(hr.Row);
                    break;
                case HitType.ColumnDivider:
                    // Only the column is recorded; OnMouseMove starts the drag on the first
                    // left-button move.
                    m_draggedCol = hr.Column;
                    break;
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Releasing the button ends any drag, so the next move only updates the cursor.
            m_dragging = false;
            m_draggedCol = null;
            base.OnMouseUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // A drag starts only when the left button is held and the last mouse-down hit a
            // divider.
            if (!m_dragging && e.Button == MouseButtons.Left)
                m_dragging = m_draggedCol != null;

            if (m_childContexts != null && m_childContexts.Count > 0)
            {
                if (!m_dragging)
                {
                    // With no drag in progress, the cursor becomes a split cursor while over a
                    // draggable divider.
                    Cursor c = Cursors.Arrow;
                    if (IsOverDivider(e.Location) != null)
                        c = Cursors.VSplit;
                    if (c != this.Cursor)
                        this.Cursor = c;
                }
                else
                {
                    // Dragging mouse, adjusted column widths
                    ColumnInfo ci = m_draggedCol;
                    ColumnInfo pci = GetPreviousColumn(ci);

                    // Calculate start pixels
                    int startX = GetColumnStartX(ci);
                    // startX is the dragged divider's current position, recomputed on each move,
                    // so offset is the distance from where the divider is now.
                    bool leftSide = e.X <= startX;
                    int offset = System.Math.Abs(e.X - startX);

                    float before = ci.PercentageWidth;
                    // E.g. Width 420 leaves 400 pixels, ci is 0.5 (200 pixels) and startX is 220.
                    // A pointer at 200 gives (20 + 200) / 400 = 0.55; a pointer at 240 gives (200
                    // - 20) / 400 = 0.45.
                    float after = leftSide ? (float)(offset + ci.GetWidth(Width)) : (float)(ci.GetWidth(Width) - offset);
                    after /= (Width - 20);

                    // Limit to show at least 12.5% of data
                    after = System.Math.Max(0.125f, after);
                    // Clamps the dragged column to between 12.5% and 87.5% of the usable width.
                    after = System.Math.Min(0.875f, after);

                    if (pci != null)
                    {
                        if (leftSide)
                        {
                            // Limit to show at least 12.5% of data
                            if (pci.PercentageWidth - (after - before) < 0.125f)
                                after = before + pci.PercentageWidth - 0.125f;

                            pci.PercentageWidth -= after - before;
                        }
                        else
                            pci.PercentageWidth += before - after;
                    }
                    ci.PercentageWidth = after;

                    Refresh();
                }
            }

            base.OnMouseMove(e);
        }

        #endregion

        private void selectedRows_Changed(object sender, System.EventArgs e)
        {
            // The most recently added index becomes SelectedRow, and the grid repaints so the
            // row-number highlight moves.
            if (m_selectedRows.Count > 0)
            {
                SelectedRow = Rows[(int)m_selectedRows[m_selectedRows.Count - 1]];
                this.Refresh();
            }
            else
            {
                SelectedRow = null;
            }

            // Listeners receive the element of the new selected row, or null after clearing.
            if (SelectedElementChanged != null)
            { SelectedElementChanged(this, new SelectedElementChangedEventArgs(SelectedElement)); }
        }

        /// <summary>
        /// Returns the x just past the last visible column: 20 plus the widths of the visible
        /// columns. E.g. in the stacked layout with Width 420 and two halves, 20 + 200 + 200 = 420.
        /// </summary>
        private int GetLastColumnRight()
        {
            int lastCol = 20;
            if (Rows == null)
                return lastCol;
            if (m_orientHorizontal)
            {
                foreach (EmbeddedPropertyView.Property prop in Rows[0].Properties)
                {
                    if (prop.Visible)
                        lastCol += GetColumnInfo(prop).GetWidth(Width);
                }
            }
            else
            {
                for (int i = 0; i < 2; i++)
                    lastCol += GetColumnInfo(i).GetWidth(Width);
            }
            return lastCol;
        }

        #region Picking & Rendering

        /// <summary>
        /// Tests rows first and then dividers. A row hit needs the point inside the 20-pixel
        /// row-number strip and strictly between a row's top and bottom, so the boundary pixels
        /// themselves select nothing.
        /// </summary>
        private HitRecord Pick(Point pt)
        {
            HitRecord hr = new HitRecord();
            // The row index starts at 0 instead of the class's -1 default, so OnMouseDown's check
            // of hr.Row >= 0 accepts any row hit.
            hr.Row = 0;
            hr.Type = HitType.None;
            if (Rows == null)
                return hr;

            int y = -m_vScroll + RowHeight;
            int x = -m_hScroll;
            if (pt.X >= x && pt.X <= x + 20)
            {
                int step = m_maxControlHeight + 1;
                for (int i = 0; i < Rows.Count; i++)
                {
                    // In the stacked layout one element spans a line per property, so the step
                    // grows to cover the whole block.
                    if (!m_orientHorizontal)
                        step = (m_maxControlHeight + 1) * Rows[i].Properties.Length;
                    if (pt.Y > y && pt.Y < y + step)
                    {
                        hr.Row = i;
                        hr.Type = HitType.Row;
                        break;
                    }
                    y += step;
                }
            }

            // Check header divider hits
            if (hr.Type == HitType.None)
            {
                // The divider test ignores y, so a divider can be grabbed in the header or
                // anywhere in the body.
                hr.Column = IsOverDivider(pt);
                if (hr.Column != null)
                    hr.Type = HitType.ColumnDivider;
            }

            return hr;
        }

        /// <summary>
        /// Returns the first column whose left edge lies within SystemInformation.DragSize.Width
        /// pixels of the point. When that edge is at or before x = 20, the search stops and returns
        /// null, so the border of the row-number strip cannot be dragged.
        /// </summary>
        private ColumnInfo IsOverDivider(Point pt)
        {
            ColumnInfo ci = null;
            if (m_orientHorizontal)
            {
                foreach (EmbeddedPropertyView.Property prop in Rows[0].Properties)
                {
                    ColumnInfo col = GetColumnInfo(prop);
                    int colStartX = GetColumnStartX(col);
                    if (System.Math.Abs(colStartX - pt.X) <= SystemInformation.DragSize.Width)
                    {
                        // Don't allow first grip to be moved
                        if (colStartX <= 20)
                            break;
                        ci = col;
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < 2; i++)
                {
                    ColumnInfo col = GetColumnInfo(i);
                    int colStartX = GetColumnStartX(col);
                    if (System.Math.Abs(colStartX - pt.X) <= SystemInformation.DragSize.Width)
                    {
                        // Don't allow first grip to be moved
                        if (colStartX <= 20)
                            break;
                        ci = col;
                        break;
                    }
                }
            }
            return ci;
        }

        /// <summary>
        /// Returns the column immediately before the given one in layout order, or null for the
        /// first column. The given column must match the orientation, because it is cast to the
        /// horizontal or vertical subtype.
        /// </summary>
        private ColumnInfo GetPreviousColumn(ColumnInfo colInfo)
        {
            ColumnInfo ci = null;
            if (m_orientHorizontal)
            {
                foreach (EmbeddedPropertyView.Property prop in Rows[0].Properties)
                {
                    if (((ColumnInfoHorizontal)colInfo).Property == prop)
                        break;
                    ci = GetColumnInfo(prop);
                }
            }
            else
            {
                for (int i = 0; i < 2; i++)
                {
                    if (((ColumnInfoVertical)colInfo).VctNum == i)
                        break;
                    ci = GetColumnInfo(i);
                }
            }
            return ci;
        }

        /// <summary>
        /// Looks up a column by descriptor in the row-per-element layout, or by int or
        /// VerticalColumnType in the stacked layout. It returns null when the key is missing or its
        /// kind does not match the current orientation.
        /// </summary>
        private ColumnInfo GetColumnInfo(object obj)
        {
            ColumnInfo info = null;
            if (m_orientHorizontal)
            {
                if (obj is EmbeddedPropertyView.Property)
                {
                    m_columnInfo.TryGetValue(((EmbeddedPropertyView.Property)obj).Descriptor, out info);
                }
            }
            else
            {
                if (obj is int || obj is VerticalColumnType)
                {
                    m_columnInfo.TryGetValue((int)obj, out info);
                }
            }
            return info;
        }

        /// <summary>
        /// Rebuilds the column infos from scratch. A column takes its saved fraction from
        /// m_columnPercentages, or by default an equal share in the row-per-element layout (4
        /// properties give 0.25 each) and 0.5 in the stacked layout. Properties without a control
        /// yet still get an entry, with a fraction of 0.
        /// </summary>
        private void ResetAllColumnInfo()
        {
            m_columnInfo.Clear();
            if (Rows == null)
                return;
            if (m_orientHorizontal)
            {
                foreach (EmbeddedPropertyView.Property prop in Rows[0].Properties)
                {
                    ColumnInfo info = new ColumnInfoHorizontal();
                    if (prop.Control != null)
                    {
                        // Sizes the control from its parent's width minus the row-number strip, or
                        // uses DefaultColumnWidth while the parent is still zero pixels wide.
                        int parentWidth = prop.Control.Parent.Width;

                        if (m_columnPercentages.ContainsKey(prop))
                            info.PercentageWidth = m_columnPercentages[prop];
                        else
                            info.PercentageWidth = 1.0f / Rows[0].Properties.Length;

                        ((ColumnInfoHorizontal)info).Property = prop;

                        if (parentWidth > 0)
                            prop.Control.Width = (int)((parentWidth - 20) * info.PercentageWidth);
                        else
                            prop.Control.Width = DefaultColumnWidth;

                        if (m_columnPercentages.ContainsKey(prop))
                            m_columnPercentages[prop] = info.PercentageWidth;
                        else
                            m_columnPercentages.Add(prop, info.PercentageWidth);
                    }
                    m_columnInfo.Add(prop.Descriptor, info);
                }
            }
            else
            {
                for (int i = 0; i < 2; i++)
                {
                    ColumnInfoVertical info = new ColumnInfoVertical();
                    // The stacked layout has no per-column controls, so both passes size the first
                    // property's control of the first row and record the fraction under keys 0 and
                    // 1.
                    if (Rows.Count > 0 && Rows[0].Properties.Length > 0 && Rows[0].Properties[0].Control != null)
                    {
                        EmbeddedPropertyView.Property prop = Rows[0].Properties[0];
                        int parentWidth = prop.Control.Parent.Width;

                        if (m_columnPercentages.ContainsKey(i))
                            info.PercentageWidth = m_columnPercentages[i];
                        else
                            info.PercentageWidth = 0.5f;

                        info.VctNum = i;

                        if (parentWidth > 0)
                            prop.Control.Width = (int)((parentWidth - 20) * info.PercentageWidth);
                        else
                            prop.Control.Width = DefaultColumnWidth;

                        if (m_columnPercentages.ContainsKey(i))
                            m_columnPercentages[i] = info.PercentageWidth;
                        else
                            m_columnPercentages.Add(i, info.PercentageWidth);
                    }
                    m_columnInfo.Add(i, info);
                }
            }
        }

        /// <summary>
        /// Sums the fractions of all columns before the given one, scales by the usable width,
        /// truncates and adds the 20-pixel strip. E.g. Width 420 and two preceding columns of 0.25
        /// give (int)(400 * 0.5) + 20 = 220.
        /// </summary>
        private int GetColumnStartX(ColumnInfo col)
        {
            int sw = Width - 20;
            float tf = 0.0f;
            if (m_orientHorizontal)
            {
                foreach (EmbeddedPropertyView.Property prop in Rows[0].Properties)
                {
                    if (prop == ((ColumnInfoHorizontal)col).Property)
                        break;
                    tf += GetColumnInfo(prop).PercentageWidth;
                }
            }
            else
            {
                for (int i = 0; i < 2; i++)
                {
                    if (i == ((ColumnInfoVertical)col).VctNum)
                        break;
                    tf += GetColumnInfo(i).PercentageWidth;
                }
            }
            return ((int)(sw * tf) + 20);
        }

        /// <summary>
        /// Disposes the old pens before creating new ones. The light pen scales each channel to
        /// 200/255 and the dark pen to 150/255, so a white background gives (200,200,200) and
        /// (150,150,150).
        /// </summary>
        private void SetPens()
        {
            // Update line pen based on background color
            if (m_gridLinePen != null)
                m_gridLinePen.Dispose();

            if (m_gridLinePenDark != null)
                m_gridLinePenDark.Dispose();

            Color color = this.BackColor;
            Color penColor = Color.FromArgb(255, color.R * 200 / 255, color.G * 200 / 255, color.B * 200 / 255);
            m_gridLinePen = new Pen(penColor);

            penColor = Color.FromArgb(255, color.R * 150 / 255, color.G * 150 / 255, color.B * 150 / 255);
            m_gridLinePenDark = new Pen(penColor);
        }

        /// <summary>
        /// Converts a y coordinate to a row index. Divides by the control height without the
        /// one-pixel separator and subtracts one for the header. E.g. with no scroll and a height
        /// of 20, y = 45 gives 45 / 20 - 1 = 1.
        /// </summary>
        private int GetRowAtY(int y)
        {
            int vScroll = -m_vScroll;
            return ((y - vScroll) / m_maxControlHeight) - 1;

        }

        private Pen GridLinePen
        {
            get { return m_gridLinePen; }
        }

        private Pen GridLinePenDark
        {
            get { return m_gridLinePenDark; }
        }

        #endregion

        /// <summary>
        /// True while focus is anywhere inside this grid or on its grandparent. This keeps the row
        /// highlight and selection alive when focus moves to one of the grid's own editing
        /// controls.
        /// </summary>
        private bool KeepSelection
        {
            get
            {
                return
                    ContainsFocus ||
                    (Parent != null && Parent.Parent != null && Parent.Parent.Focused);
            }
        }

        private void ClearSelection()
        {
            // Clears the row indices, which raises selectedRows_Changed and resets SelectedRow,
            // then repaints immediately so the highlight disappears.
            m_selectedRows.Clear();
            Refresh();
        }
    }
}
