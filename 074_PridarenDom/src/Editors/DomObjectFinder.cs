using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Pridaren.Collections;
using Pridaren.Editors.Models;
using Sce.Atf.Controls;
using Pridaren.Controls;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;

namespace Pridaren.Dom.Editors
{
    /// <summary>Dom object searcher</summary>
    /// <remarks>A dom property editor can be specified so that when a Dom object is
    /// found, its property values will be displayed for editing.
    /// Additional search filters may added so that this class may search
    /// for loose definition of elements, or certain enum string matches.
    /// This class presumes that all Dom objects handed to it are attached to Dom object documents</remarks>
    public class DomObjectFinder : Pridaren.Editors.Services.IControlHostClient
    {
        /// <summary>dom property editor to use if we find dom object matches</summary>
        private DomPropertyEditor m_domPropertyEditor;

        /// <summary>Predicate definition for evaluating whether an item passes a test</summary>
        /// <remarks>ItemInfo parameter can be null to stop additional lookup of label and
        /// image icons</remarks>
        public delegate bool SearchPredicate(object item, string pattern, out ItemInfo itemInfo);

        /// <summary>Toolstrip for GUI for search filters and found items display</summary>
        private FilterUI m_filterUI;
        /// <summary>Header displaying the column titles of the search results</summary>
        private ColumnsHeader m_columnsHeader;
        #region FinderUI
        /// <summary>Customized ToolStripTextBox to ensure textbox has a minimum width and will fit content if content is long</summary>
        public class ToolStripSpringTextBox : ToolStripTextBox
        {
            private int m_minimumWidth = 50;
            private int m_maximumWidth = 200;

            /// <summary>Overload width calculation</summary>
            /// <param name="constrainingSize">size in which to fit within</param>
            /// <returns>size that fits within constraining size</returns>
            public override Size GetPreferredSize(Size constrainingSize)
            {
                // On the overflow menu or in a vertical strip, there is no row width to fill, so
                // the default size is used.
                if (IsOnOverflow || Owner.Orientation == Orientation.Vertical)
                    return DefaultSize;

                int availableWidth = Owner.DisplayRectangle.Width;

                if (Owner.OverflowButton.Visible)
                {
                    availableWidth = availableWidth - Owner.OverflowButton.Width -
                        Owner.OverflowButton.Margin.Horizontal;
                }

                int otherItemsWidth = 0;
                foreach (ToolStripItem item in Owner.Items)
                {
                    if (item.IsOnOverflow)
                        continue;

                    // Spring text boxes share the leftover width. Each one only subtracts its
                    // margin and adds one to the count. Every other item subtracts its full width.
                    if (item is ToolStripSpringTextBox)
                    {
                        otherItemsWidth++;
                        availableWidth -= item.Margin.Horizontal;
                    }
                    else
                        availableWidth = availableWidth - item.Width - item.Margin.Horizontal;
                }

                // Splits the leftover width evenly among the spring boxes. For example, 300 pixels
                // shared by 2 boxes gives 150 each.
                if (otherItemsWidth > 1)
                    availableWidth /= otherItemsWidth;

                // The result is clamped to [MinimumWidth, MaximumWidth], which defaults to [50,
                // 200]. A negative leftover width still yields 50.
                if (availableWidth < MinimumWidth)
                    availableWidth = MinimumWidth;

                if (availableWidth > MaximumWidth)
                    availableWidth = MaximumWidth;

                // Keeps the base height and replaces only the width.
                Size result = base.GetPreferredSize(constrainingSize);
                result.Width = availableWidth;
                return result;
            }

            /// <summary>Gets or sets the minimum width of the textbox</summary>
            public int MinimumWidth
            {
                get { return m_minimumWidth; }
                set { m_minimumWidth = value; }
            }

            /// <summary>Gets or sets the maximum width of the textbox</summary>
            public int MaximumWidth
            {
                get { return m_maximumWidth; }
                set { m_maximumWidth = value; }
            }

        }

        /// <summary>Toolstrip with UI for editing search patterns, displaying found items, and filter selection</summary>
        private class FilterUI
        {
            /// <summary>Event declaration for event handling when user has changed a filter option</summary>
            public event EventHandler FilterClicked;

            /// <summary>Event declaration for event handling when user has changed the textbox for specifying search criteria</summary>
            public event EventHandler TextEntered;

            private ToolStrip m_toolStrip;
            private ToolStripDropDownButton m_dropDownButton;
            private ToolStripDropDownButton m_searchSelector;
            private ToolStripSpringTextBox m_patternTextBox;
            private ToolStripLabel m_finderLabel;
            private ToolStripSeparator m_toolStripSeparator;
            private ToolStripLabel m_forTypeLabel;
            private ToolStripLabel m_forType;
            private ToolStripLabel m_inDocLabel;
            private ToolStripDropDownButton m_inDoc;

            SearchPredicate m_currentFilterPredicate;
            private ToolStripMenuItem m_currentDocMenuItem;
            private ToolStripMenuItem m_AllDocsMenuItem;

            private Color m_valueSearchColor = Color.PaleGoldenrod;
            
            /// <summary>Constructor</summary>
            public FilterUI()
            {
                m_toolStrip = new ToolStrip();
                m_dropDownButton = new ToolStripDropDownButton();
                m_patternTextBox = new ToolStripSpringTextBox();
                m_finderLabel = new ToolStripLabel();
                m_searchSelector = new ToolStripDropDownButton();
                m_toolStripSeparator = new ToolStripSeparator();
                m_forTypeLabel = new ToolStripLabel();
                m_forType = new ToolStripLabel();
                m_inDocLabel = new ToolStripLabel();
                m_inDoc = new ToolStripDropDownButton();

                // we use ToolStrip to edit and display filter items.
                // first setup the filter button for selecting different dom object filters
                // second setup the textbox item for inputting filter patterns. 
                m_toolStrip.GripStyle = ToolStripGripStyle.Hidden;
                m_toolStrip.RenderMode = ToolStripRenderMode.Professional;
                m_toolStrip.Anchor = AnchorStyles.Left | AnchorStyles.Top;

                // ToolStripButton for clearing search filter
                ToolStripButton clearSearchButton = new ToolStripButton();
                clearSearchButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
                clearSearchButton.Image = ResourceUtil.GetImage16(Pridaren.Editors.Services.StandardIcon.Delete);
                clearSearchButton.ImageTransparentColor = Color.Magenta;
                clearSearchButton.Name = "DomPaletteClearSearchButton";
                clearSearchButton.Size = new System.Drawing.Size(29, 22);
                clearSearchButton.Text = "Clear Search";
                clearSearchButton.Click += new EventHandler(clearSearchButton_Click);

                m_toolStrip.SuspendLayout();
                m_toolStrip.Items.AddRange(new ToolStripItem[]
                {
                    m_dropDownButton,
                    m_finderLabel,
                    m_searchSelector,
                    m_patternTextBox,
                    clearSearchButton,
                    m_toolStripSeparator,
                    m_inDocLabel,
                    m_inDoc
                });

                m_toolStrip.Location = new System.Drawing.Point(0, 0);
                m_toolStrip.Name = "filterBox";
                m_toolStrip.Size = new System.Drawing.Size(292, 25);
                m_toolStrip.TabIndex = 0;
                m_toolStrip.Text = "Search";

                m_dropDownButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
                m_dropDownButton.Image = ResourceUtil.GetImage16(Controls.Resources.SearchImage);
                m_dropDownButton.ImageTransparentColor = System.Drawing.Color.Magenta;
                m_dropDownButton.Name = "toolStripDropDownButton1";
                m_dropDownButton.Size = new System.Drawing.Size(29, 22);
                m_dropDownButton.Text = "Search";

                m_patternTextBox.Name = "toolStripTextBox1";
                m_patternTextBox.Size = new System.Drawing.Size(100, 25);
                m_patternTextBox.KeyDown += new KeyEventHandler(textBox_KeyDown);
                m_patternTextBox.Anchor = AnchorStyles.Left | AnchorStyles.Right;

                m_finderLabel.Name = "toolStripLabel1";
                m_finderLabel.Size = new System.Drawing.Size(78, 22);
                m_finderLabel.Text = "Search";
                m_finderLabel.Alignment = ToolStripItemAlignment.Left;

                ToolStripMenuItem searchItem = new ToolStripMenuItem("Search Name", null, searchSelectorClicked);
                searchItem.CheckOnClick = true;
                searchItem.Checked = true;
                m_searchSelector.DropDownItems.Add(searchItem);

                searchItem = new ToolStripMenuItem("Search Value", null, searchSelectorClicked);
                searchItem.CheckOnClick = true;
                searchItem.Checked = true;
                m_searchSelector.DropDownItems.Add(searchItem);

                m_forTypeLabel.Name = "toolStripForTypeLabel";
                m_forTypeLabel.Size = new System.Drawing.Size(78, 22);
                m_forTypeLabel.Text = "for";
                m_forTypeLabel.Alignment = ToolStripItemAlignment.Left;
                m_forType.Name = "toolStripForTypeLabel";
                m_forType.Size = new System.Drawing.Size(78, 22);
                m_forType.Text = "type";
                m_forType.IsLink = true;
                m_forType.Alignment = ToolStripItemAlignment.Left;

                m_inDocLabel.Name = "toolStripInDocLabel";
                m_inDocLabel.Size = new System.Drawing.Size(78, 22);
                m_inDocLabel.Text = "Look in";
                m_inDocLabel.Alignment = ToolStripItemAlignment.Left;
                m_inDoc.Name = "toolStripInDocLabel";
                m_inDoc.Size = new System.Drawing.Size(78, 22);
                m_inDoc.Text = "document";
                m_inDoc.Alignment = ToolStripItemAlignment.Left;

                m_currentDocMenuItem = new ToolStripMenuItem("Current Document", null, docMenuItemClicked);
                m_currentDocMenuItem.CheckOnClick = true;
                m_currentDocMenuItem.Checked = true;
                m_inDoc.DropDownItems.Add(m_currentDocMenuItem);
                m_inDoc.Text = m_currentDocMenuItem.Text;

                m_AllDocsMenuItem = new ToolStripMenuItem("All Open Documents", null, docMenuItemClicked);
                m_AllDocsMenuItem.CheckOnClick = true;
                m_AllDocsMenuItem.Checked = false;
                m_inDoc.DropDownItems.Add(m_AllDocsMenuItem);

                m_toolStrip.ResumeLayout(false);
            }

            /// <summary>Gets the control for the filter UI</summary>
            /// <returns>Control for the filter UI</returns>
            public Control Control
            {
                get { return m_toolStrip; }
            }

            /// <summary>Gets the search pattern for matching</summary>
            public string SearchPattern
            {
                get { return m_patternTextBox.Text; }
            }

            /// <summary>Gets whether to search all documents rather than just the current document</summary>
            public bool SearchAllDocs
            {
                get { return m_AllDocsMenuItem.Checked; }
            }

            /// <summary>Applies the active filters to the data item</summary>
            /// <param name="dataItem">item to test</param>
            /// <returns>flag of whether item passes at least one active test</returns>
            public bool ApplyFilters(object dataItem)
            {
                ItemInfo itemInfo;
                bool result = false;
                foreach (ToolStripItem item in m_dropDownButton.DropDownItems)
                {
                    ToolStripMenuItem menuItem = item as ToolStripMenuItem;
                    if (menuItem == null)
                        continue;
                    if (!menuItem.Checked)
                        continue;
                    SearchPredicate tester = menuItem.Tag as SearchPredicate;
                    if (tester == null)
                        continue;
                    // Only the first checked filter that matches records a result. The loop stops
                    // there, so later filters are not tried for this item.
                    result = tester(dataItem, m_patternTextBox.Text, out itemInfo);
                    if (result)
                    {
                        ItemInfo existingItemInfo;
                        if(m_finderResults.TryGetValue(dataItem, out existingItemInfo))
                        {
                            // Merging keeps the description of both entries, but the properties of
                            // the new info only.
                            m_finderResults[dataItem] = CombineItemInfo(itemInfo, existingItemInfo);
                        }
                        else
                        {
                            m_finderResults[dataItem] = itemInfo;
                        }
                        break;
                    }
                }
                return result;
            }

            /// <summary>Whether at least one filter is active</summary>
            public bool HasActiveFilter()
            {
                foreach (ToolStripItem item in m_dropDownButton.DropDownItems)
                {
                    ToolStripMenuItem menuItem = item as ToolStripMenuItem;
                    if (menuItem == null)
                        continue;
                    if (menuItem.Checked)
                        return true;
                }
                return false;
            }

            /// <summary>Uncheck all drop down items</summary>
            public void DeactivateAllFilters()
            {
                foreach (ToolStripItem item in m_dropDownButton.DropDownItems)
                {
                    ToolStripMenuItem menuItem = item as ToolStripMenuItem;
                    if (menuItem == null)
                        continue;
                    if (menuItem.Checked)
                        menuItem.Checked = false;
                }
            }

            /// <summary>Add a new filter</summary>
            /// <param name="filterName">name of filter</param>
            /// <param name="image">image to use in filter</param>
            /// <param name="predicate">function for finder the matches</param>
            public void AddFinder(string filterName, Image image, SearchPredicate predicate)
            {
                // Filters with no name or no predicate are skipped without notice.
                if (!String.IsNullOrEmpty(filterName) && predicate != null)
                {
                    ToolStripMenuItem item = new ToolStripMenuItem(filterName, image, dropDownItemClicked);
                    item.CheckOnClick = true;
                    item.Tag = predicate;
                    // The label always shows the name of the most recently added filter.
                    m_finderLabel.Text = filterName;

                    item.Checked = true;
                    m_dropDownButton.DropDownItems.Add(item);
                }
            }

            internal DomObjectFinder Owner
            {
                get { return m_domObjectFinder; }
                set { m_domObjectFinder = value; }
            }

            /// <summary>Event handler for when user has pressed a key whilst inside the text box</summary>
            /// <param name="sender">source of echo</param>
            /// <param name="e">keyboard key event arguments</param>
            private void textBox_KeyDown(object sender, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Return)
                {
                    // Suppressing the key keeps the text box from beeping or handling Return
                    // itself. Return is the only key that starts a search from the text box.
                    e.SuppressKeyPress = true;
                    EventHandler OnTextEntered = TextEntered;
                    if (OnTextEntered != null)
                        OnTextEntered(sender, EventArgs.Empty);
                }
            }

            private void clearSearchButton_Click(object sender, EventArgs e)
            {
                m_patternTextBox.Text = String.Empty;
                Owner.DoSearch();
            }

            /// <summary>Event handler for when the search selector button is clicked</summary>
            /// <param name="sender">source of the menu item </param>
            /// <param name="e">event arguments</param>
            private void searchSelectorClicked(object sender, EventArgs e)
            {
                ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
                
                // Choices are told apart by their menu text, so the text here must match the item
                // captions set in the constructor.
                if (menuItem.Text == "Search Name")
                {
                    Owner.m_searchContext.SearchName = menuItem.Checked;
                    Owner.DoSearch();
                }
                else if (menuItem.Text == "Search Value")
                {
                    Owner.m_searchContext.SearchValue = menuItem.Checked;
                    Owner.DoSearch();
                }
            }

            /// <summary>Event handler for when a drop down menu item has been clicked</summary>
            /// <param name="sender">source of the menu item </param>
            /// <param name="e">event arguments</param>
            private void dropDownItemClicked(object sender, EventArgs e)
            {
                ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
                m_currentFilterPredicate = menuItem.Tag as SearchPredicate;
                EventHandler onFilterClicked = FilterClicked;
                if (onFilterClicked != null)
                    onFilterClicked(sender, EventArgs.Empty);
            }

            private void docMenuItemClicked(object sender, EventArgs e)
            {
                ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
                // Makes the two document choices behave like radio buttons. The new choice takes
                // effect at the next search.
                m_inDoc.Text = menuItem.Text;
                foreach (ToolStripItem item in m_inDoc.DropDownItems)
                {
                    ToolStripMenuItem dropDownMenuItem = item as ToolStripMenuItem;
                    if (dropDownMenuItem != null)
                    {
                        if (dropDownMenuItem == menuItem)
                            dropDownMenuItem.Checked = true;
                        else
                            dropDownMenuItem.Checked = false;
                    }
                }
            }

            private ItemInfo CombineItemInfo(ItemInfo info1, ItemInfo info2)
            {
                ItemInfo result = new ItemInfo();
                // Descriptions are joined without a separator.
                result.Description = info1.Description + info2.Description;
                List<object> properties = new List<object>();
                foreach(object property in info1.Properties)
                {
                    if (!properties.Contains(property))
                        properties.Add(property);
                }
                result.Properties = properties.ToArray();
                return result;
            }

            private DomObjectFinder m_domObjectFinder;
        }
        #endregion

        /// <summary>collection of controls necessary to display or change search parameters and results</summary>
        private Sce.Atf.Controls.TreeControl m_treeControl;
        private HScrollBar m_hScrollBar;
        /// <summary>adaptor supplying the search results to the tree control</summary>
        private TreeAdaptor m_treeAdaptor;
        private TreeControlAdaptor<object> m_treeControlAdaptor;
        /// <summary>UserControl hosting the finder controls</summary>
        private UserControl m_control;
        /// <summary>Repository to search within</summary>
        private DomRepository m_repository;
        /// <summary>Descriptor of the currently selected property</summary>
        private PropertyDescriptor m_selectedDescriptor;
        /// <summary>Saved state about user's search settings</summary>
        private SearchContext m_searchContext = new SearchContext();
        /// <summary>Hierarchy for generic controllable hosting by editor</summary>
        private Pridaren.Editors.Services.IControlHostService m_controlHostService;
        /// <summary>Hierarchy for generic document management under editors</summary>
        private Pridaren.Editors.Services.IDocumentService m_documentService;
        /// <summary>list extent in pixels of each column</summary>
        private List<float> m_columnWidth=new List<float>(8);
        //used for remembering expansion state
        private List<DomCollection> m_expandedCollections = new List<DomCollection>();
        //name of the currently-selected search criteria
        private string m_currentFinderName;
        //names used for the columns headers for various filters
        private Dictionary<string, List<string>> m_columnNames=new Dictionary<string, List<string>>();
        //padding between columns
        private float m_columnPadding=30;

        /// <summary>Values describing user's searching settings</summary>
        private class SearchContext
        {
            /// <summary>Sets the search context data for a name</summary>
            /// <param name="name">name of the item</param>
            /// <param name="data">data item</param>
            public void SetData(string name, object data)
            {
                if (name == null)
                    throw new ArgumentNullException("name");

                mDataSets[name] = data;
            }

            public object GetData(string name)
            {
                if (name == null)
                    throw new ArgumentNullException("name");

                object data;
                if (mDataSets.TryGetValue(name, out data))
                    return data;
                return null;
            }


            /// <summary>Get and set whether to search all documents.  False means only current document.</summary>
            public bool SearchAllDocs
            {
                get { return mSearchAllDocs; }
                set { mSearchAllDocs = value; }
            }

            /// <summary>Get and set if search pattern has changed since last time search was done</summary>
            public bool SearchReset
            {
                get { return mSearchReset; }
                set { mSearchReset = value; }
            }

            /// <summary>get and set whether to search the Name of a property.</summary>
            public bool SearchName
            {
                get { return mSearchName; }
                set { mSearchName = value; }
            }

            /// <summary>Get and set whether to serach the value of a property.</summary>
            public bool SearchValue
            {
                get { return mSearchValue; }
                set { mSearchValue = value; }
            }

            /// <summary>Collection of session wide settings</summary>
            private System.Collections.Generic.Dictionary<string, object> mDataSets =
                new System.Collections.Generic.Dictionary<string, object>();

            private bool mSearchName = true;
            private bool mSearchValue = true;
            private bool mSearchAllDocs = false;
            private bool mSearchReset;
        }

        /// <summary>List header for search results listing</summary>
        private class ColumnsHeader : Control
        {
            public ColumnsHeader(DomObjectFinder finder)
            {
                m_finder=finder;
                this.Height=25;
                this.DoubleBuffered=true;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                List<string> columnNames = m_finder.ColumnNames;
                if (columnNames != null)
                {
                    Graphics g = e.Graphics;

                    Color topGradiantColor = Color.FromArgb(179, 212, 255);
                    Color bottomGradiantColor = Color.FromArgb(222, 236, 255);
                    Brush bg = new System.Drawing.Drawing2D.LinearGradientBrush(ClientRectangle, topGradiantColor, bottomGradiantColor, System.Drawing.Drawing2D.LinearGradientMode.BackwardDiagonal);
                    g.FillRectangle(bg, ClientRectangle);

                    Color lineColor = Color.FromArgb(101, 147, 207);
                    Pen linePen = new Pen(lineColor, 1);
                    g.DrawLine(linePen, 0, 0, ClientRectangle.Width, 0);
                    g.DrawLine(linePen, 0, ClientRectangle.Height - 2, ClientRectangle.Width, ClientRectangle.Height - 2);

                    Color splitLineColor = Color.FromArgb(154, 198, 255);
                    Pen splitLinePen = new Pen(splitLineColor, 1);

                    string headerText;
                    // The start offset and the extra first-column gap below have to match the
                    // tree's row layout, or the headers will drift away from the data columns.
                    float x = m_finder.m_treeControl.Indent * 2+ m_finder.m_treeControl.Margin.Left;
                    if (m_finder.HScrollBar != null && m_finder.HScrollBar.Visible)
                    {
                        // Scrolls the header along with the tree content, because the header is a
                        // separate control that does not scroll on its own.
                        x -= m_finder.HScrollBar.Value;
                    }
                    for (int i = 0; i < m_finder.ColummWidth.Count; i++)
                    {
                        if (i < columnNames.Count)
                        {
                            headerText = columnNames[i];
                        }
                        else
                        {
                            // Columns past the titled ones reuse the property name and value
                            // titles, alternating on i % 2. For example, i = 4 gives the title at
                            // index 2, and i = 5 gives the title at index 3. This assumes at least
                            // 4 titles.
                            headerText = columnNames[2 + (i % 2)];
                        }

                        g.DrawLine(splitLinePen, x - 6, 6, x - 6, Height - 6);
                        RectangleF textRect = new RectangleF(x, 6, m_finder.ColummWidth[i], Height-6);
                        g.DrawString(headerText, Font, Brushes.Black, textRect);

                        x += m_finder.ColummWidth[i] + m_finder.ColumnPadding;
                        if (i == 0)
                        {
                            // The image and expander sit only before the first column, so their
                            // width is added once.
                            x += m_finder.m_treeControl.ImageList.ImageSize.Width + m_finder.m_treeControl.ItemRenderer.ExpanderSize.Width;
                        }
                        
                    }

                    linePen.Dispose();
                    splitLinePen.Dispose();
                }
            }

            private DomObjectFinder m_finder;
        }

        /// <summary>Custom tree renderer to display nodes and subrows for nodes</summary>
        private class CustomTreeRenderer : TreeItemRenderer
        {
            public CustomTreeRenderer(DomObjectFinder finder)
            {
                m_finder = finder;
            }

            public override Size MeasureLabel(TreeControl.Node node, Graphics g)
            {
                Size size = base.MeasureLabel(node, g);
                float totalWidth = m_finder.ObjectTotalWidth(node.Tag);
                if (totalWidth > 0)
                    size.Width = (int)totalWidth;
                return size;
            }

            public override void DrawLabel(TreeControl.Node node, Graphics g, int x, int y)
            {
                // Fonts are derived on the first draw because Owner is only known after the
                // renderer is attached to a control.
                if (!m_initialized)
                {
                    m_defaultFont = this.Owner.Font;
                    m_boldFont = new Font(this.Owner.Font, FontStyle.Bold);
                    m_valueFont = new Font(this.Owner.Font, FontStyle.Italic);
                    m_initialized = true;
                }

                SizeF textLength = new SizeF();

                // Measures with the bold font, so the label rectangle and its selection highlight
                // are sized for the widest style used in the row.
                Graphics nodeGraphics = Graphics.FromHwnd(Owner.Handle);
                textLength = nodeGraphics.MeasureString(node.Label, m_boldFont);
                nodeGraphics.Dispose();

                Rectangle textRect = new Rectangle(x, y, (int)textLength.Width, (int)textLength.Height);
                Brush fontBrush = SystemBrushes.WindowText;
                if (node.Selected)
                {
                    Brush backBrush = SystemBrushes.Highlight;
                    Brush highlightBrush = SystemBrushes.HighlightText;
                    if (!this.Owner.ContainsFocus)
                    {
                        backBrush = SystemBrushes.Control;
                        highlightBrush = SystemBrushes.WindowText;
                    }
                    g.FillRectangle(backBrush, textRect);
                    fontBrush = highlightBrush;
                }

                Font font = this.GetDefaultFont(node, g);
                DomObject domObject = node.Tag as DomObject;
                if (domObject == null)
                {
                    g.DrawString(node.Label, font, fontBrush, textRect);
                    return;
                }

                string domObjectName = GetDomObjectName(domObject);
                g.DrawString(domObjectName, font, fontBrush, textRect);

                //layout horizontally
                float columnX = x + m_finder.ColummWidth[0] + m_finder.ColumnPadding;
                float columnY = y;
                g.DrawString(domObject.Type.Name.Name, font, Brushes.LightSeaGreen, columnX, columnY);

                //layout matched properties in the following columns
                int index = 1;
                ItemInfo itemInfo;
                if (m_finderResults.TryGetValue(domObject, out itemInfo))
                {
                    foreach (object obj in itemInfo.Properties)
                    {
                        PropertyDescriptor propertyDescriptor = obj as PropertyDescriptor;
                        if (propertyDescriptor == null)
                            continue;

                        Brush colorBrush = Brushes.Black;
                        if(node.Selected)
                        {
                            if (propertyDescriptor.Equals(m_finder.SelectedDescriptor))
                                colorBrush = Brushes.Red;
                        }

                        columnX += m_finder.ColummWidth[index] + m_finder.ColumnPadding;
                        g.DrawString(propertyDescriptor.Name, m_boldFont, colorBrush, columnX, columnY);

                        columnX += m_finder.ColummWidth[index + 1] + m_finder.ColumnPadding;
                        // The value text uses the same string conversion as the matching and measuring
                        // code, so the drawn text agrees with the measured width.
                        g.DrawString(Convert.ToString(propertyDescriptor.GetValue(domObject)), m_valueFont, colorBrush, columnX, columnY);

                        index += 2;
                    }
                }
            }

            private DomObjectFinder m_finder;
            private Font m_defaultFont;
            private Font m_boldFont;
            private Font m_valueFont;
            private bool m_initialized;
        }

        #region TreeAdaptor
        private class TreeAdaptor : ITreeAdaptor<object>
        {
            public ImageList Images { get { return ResourceUtil.GetImageList16(); } }

            public TreeAdaptor(DomRepository repository, TreeControl treeControl)
            {
                m_repository = repository;
                m_treeControl = treeControl;
            }

            public object Root
            {
                get { return m_repository; }
            }

            public event EventHandler<ItemInsertedEventArgs<object>> ItemInserted;
            public event EventHandler<ItemRemovedEventArgs<object>> ItemRemoved;
            public event EventHandler<Pridaren.Editors.Models.ItemChangedEventArgs<object>> ItemChanged;
            public event EventHandler Reloaded;

            public IEnumerable<object> GetChildren(object parent)
            {
                DomRepository domRepository = parent as DomRepository;
                if (domRepository != null)
                {
                    // iterate the dom collections of the repository
                    foreach (DomCollection domCollection in domRepository)
                        yield return domCollection;
                }
    
                DomCollection collection = parent as DomCollection;
                if (collection != null)
                {
                    // iterate the dom objects found by the search, which has been populated at m_finderResults,
                    // and return those belonging to this dom collection
                    foreach (KeyValuePair<object, ItemInfo> pair in m_finderResults)
                    {
                        DomObject domObject = pair.Key as DomObject;
                        if (domObject == null)
                            continue;

                        // Only results from this collection are listed. Enumeration follows the
                        // dictionary's own order, not document order.
                        if (!domObject.Collection.Equals(collection))
                            continue;

                        yield return domObject;
                    }
                }
            }

            public bool HasChildren(object item)
            {
                // Returns on the first child without listing the rest. For a collection, this
                // still scans m_finderResults.
                foreach (object child in GetChildren(item))
                    return true;
                return false;
            }

            public void GetInfo(object item, ItemInfo info)
            {
                info.IsLeaf = !HasChildren(item);
                info.AllowLabelEdit = false;
                DomRepository domRepository = item as DomRepository;
                if (domRepository != null)
                {
                    info.Label = "Repository";
                    info.ImageIndex = info.ImageList.Images.IndexOfKey(Resources.DomRepositoryImage);
                    return;
                }

                DomCollection domCollection = item as DomCollection;
                if (domCollection != null)
                {
                    // Collections are labelled with their URI path only, so two collections with
                    // the same path look alike.
                    info.Label = domCollection.Uri.AbsolutePath.ToString();
                    info.ImageIndex = info.ImageList.Images.IndexOfKey(Resources.DomCollectionImage);
                    return;
                }

                DomObject domObject = item as DomObject;
                if (domObject != null)
                {
                    info.Label = DomObjectFinder.GetDomObjectName(domObject);
                    info.ImageIndex = info.ImageList.Images.IndexOfKey(Resources.DomObjectImage);
                }
            }

            public void DoDragDrop(ICollection<Path<object>> items, Control control)
            {
            }

            private void OnItemInserted(ItemInsertedEventArgs<object> e)
            {
                EventHandler<ItemInsertedEventArgs<object>> handler = ItemInserted;
                if (handler != null)
                    handler(this, e);
            }

            private void OnItemRemoved(ItemRemovedEventArgs<object> e)
            {
                EventHandler<ItemRemovedEventArgs<object>> handler = ItemRemoved;
                if (handler != null)
                    handler(this, e);
            }

            private void OnItemChanged(Pridaren.Editors.Models.ItemChangedEventArgs<object> e)
            {
                EventHandler<Pridaren.Editors.Models.ItemChangedEventArgs<object>> handler = ItemChanged;
                if (handler != null)
                    handler(this, e);
            }

            private void OnReloaded()
            {
                EventHandler handler = Reloaded;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }

            private DomRepository m_repository;
            private TreeControl m_treeControl;

            private static object[] s_emptyArray = new object[0];
        }

        #endregion

        /// <summary>construct the Dom Object finder tool</summary>
        /// <remarks>Database is loaded and hooked for focus change events</remarks>
        /// <param name="repository">the repository to search</param>
        public DomObjectFinder(DomRepository repository)
        {
           
            m_repository = repository;
            // The finder subscribes to repository removals so it can prune results for deleted
            // objects and collections.
            m_repository.ChildRemoved += repository_ChildRemoved;
            m_repository.CollectionRemoved += repository_CollectionRemoved;
            m_filterUI = new FilterUI();
            m_filterUI.Owner = this;
            m_filterUI.Control.Dock = DockStyle.Top;
            m_filterUI.FilterClicked += filterUI_filterChanged;
            m_filterUI.TextEntered += filterUI_filterChanged;

            m_columnsHeader=new ColumnsHeader(this);
            m_columnsHeader.Location = new Point(0, m_filterUI.Control.Height);

            m_treeControl = new TreeControl();
            m_treeControl.Location = new Point(0, m_filterUI.Control.Height+m_columnsHeader.Height);
            m_treeControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_treeControl.Name = "Search Results";
            m_treeControl.ShowRoot = false;
            m_treeControl.AllowDrop = false;
            m_treeControl.SelectionMode = SelectionMode.One;
            m_treeControl.ImageList = ResourceUtil.GetImageList16();
            m_treeControl.NodeSelectedChanged += treeControl_NodeSelectedChanged;
            m_treeControl.NavigationKeyBehavior = TreeControl.KeyboardShortcuts.All;
            m_treeControl.ExpandOnSingleClick = true;
            m_treeControl.ToggleOnDoubleClick = false;

            m_treeAdaptor = new TreeAdaptor(m_repository, m_treeControl);
            m_treeControlAdaptor = new TreeControlAdaptor<object>(m_treeControl);
            m_treeControlAdaptor.Bind(m_treeAdaptor);
            m_treeControl.ItemRenderer=new CustomTreeRenderer(this);

            m_control = new UserControl();
            m_control.Name = "Dom Object Finder";
            m_control.SuspendLayout();
            m_control.Controls.Add(m_filterUI.Control);
            m_control.Controls.Add(m_columnsHeader);
            m_control.Controls.Add(m_treeControl);
            m_control.Layout += controls_Layout;
            m_control.ResumeLayout();
            // The built-in attribute finder is added before its column names are set. AddFinder
            // makes it the current finder, so the header reads these names.
            AddFinder("Search Attribute", null, DomAttributeFinder);
            SetFinderColumnNames("Search Attribute", new string[] { "Object", "Type name", "Attribute", "Value" });

            m_controlHostService = Singleton<PluginDictionary>.Instance.TryGetPlugin<Pridaren.Editors.Services.IControlHostService>();
            m_documentService = Singleton<PluginDictionary>.Instance.TryGetPlugin<Pridaren.Editors.Services.IDocumentService>();

            //TreeControl doesn't have an event that tells us about horizontal scroll changes, so hook its
            //horizontal scroll bar to redraw the frozen column header when scrolling.

            foreach (System.Windows.Forms.Control control in m_treeControl.Controls)
            {
                HScrollBar hScroll = control as HScrollBar;
                if (hScroll == null)
                    continue;
                m_hScrollBar = hScroll;
                m_hScrollBar.ValueChanged += hScrollBar_ValueChanged;
                break;
            }
        }

        /// <summary>Gets the control implementing the DomObjectFinder</summary>
        public Control Control
        {
            get { return m_control; }
        }

        /// <summary>Gets or sets the DomPropertyEditor</summary>
        /// <remarks>If setting the DomPropertyEditor, it should be located as a child control of
        /// the UserControl for DomObjectFinder Control, otherwise, it should
        /// be hosted manually with provided host service. Only one property editor may be added, otherwise
        /// the state of the editor will be reinitialized to null. </remarks>
        public DomPropertyEditor DomPropertyEditor
        {
            get { return m_domPropertyEditor; }
            set { m_domPropertyEditor = value; }
        }
        /// <summary>Add a custom dom object finder criteria</summary>
        /// <remarks>set a predicate method which will return true if dom object matches this type of finder criteria
        /// and will perform the evaluation on all objects in the Dom repository given</remarks>
        /// <param name="filterName">Name of the finder criteria to use in GUI</param>
        /// <param name="image">The image to associate with gui element that applies this filter</param>
        /// <param name="predicate">the criteria for comparison</param>
        public void AddFinder(string filterName, Image image, SearchPredicate predicate)
        {
            m_filterUI.AddFinder(filterName, image, predicate);
            m_currentFinderName = filterName;
        }

        public void SetFinderColumnNames(string finderName, IEnumerable<string> columnNames)
        {
            List<string> names=new List<string>();
            foreach(string item in columnNames)
            {
                names.Add(item);
            }
            m_columnNames[finderName] = names;
        }

        #region entrance

        private void hScrollBar_ValueChanged(object sender, EventArgs e)
        {
            m_columnsHeader.Invalidate();
        }

        internal List<float> ColummWidth
        {
            get { return m_columnWidth; }
        }

        internal float ColumnPadding
        {
            get { return m_columnPadding; }
            set { m_columnPadding = value; }
        }

        internal HScrollBar HScrollBar
        {
            get { return m_hScrollBar; }
        }

        internal List<string> ColumnNames
        {
            get
            {
                List<string> columnNames;
                // Throws if no finder has been added, because a null key is not allowed in a
                // Dictionary lookup.
                if(m_columnNames.TryGetValue(m_currentFinderName, out columnNames))
                {
                    return columnNames;
                }

                return null;
            }
        }

        internal PropertyDescriptor SelectedDescriptor
        {
            get { return m_selectedDescriptor; }
        }

        /// <summary>Event handler for when the System.Windows.Forms.UserControl is laid out</summary>
        /// <param name="sender">object that echoed this event</param>
        /// <param name="e">layout event arguments</param>
        private void controls_Layout(object sender, LayoutEventArgs e)
        {
            //layout out the tree control such that it fits and fills the leftover space 
            m_columnsHeader.Width=m_control.Width-m_control.Margin.Left-m_control.Margin.Right;
            int y = m_filterUI.Control.Height + m_columnsHeader.Height;
            // Places the tree below the toolstrip and the header, inset 3 pixels on each side,
            // with 6 pixels trimmed from the height.
            m_treeControl.Bounds = new Rectangle(m_control.Margin.Left + 3, y,
                m_control.Width - m_control.Margin.Left - m_control.Margin.Right - 6, m_control.Height - m_control.Margin.Top - m_control.Margin.Bottom - y - 6);
        }

        /// <summary>Event handler for when an object is removed from the Dom Repository</summary>
        /// <remarks>DomRepository tacitly changes and synchronizes itself with the Dom Object Collections
        /// of each document when events hit whether the repository is searched or not. Here we check for changes and react.</remarks>
        /// <param name="sender">echoing object</param>
        /// <param name="e">child event data</param>
        private void repository_ChildRemoved(object sender, ChildEventArgs e)
        {
            // deletions are detected and we check whether the element being deleted is a search result
            // we need to purge - otherwise we ignore the deletion as there is no state we need to save

            ItemInfo itemInfo;
            if (m_finderResults.TryGetValue(e.OldChild, out itemInfo))
            {
                // Rebinding collapses the tree, so the expanded collections are recorded first and
                // expanded again afterwards.
                RemeberExpansion();
                m_finderResults.Remove(e.OldChild);
                m_treeControlAdaptor.Bind(m_treeAdaptor);
                RestoreExpansion();
            }
        }

        /// <summary>Event handler for when a DomCollection has been removed from the Repository</summary>
        /// <param name="sender">object echoing event</param>
        /// <param name="e">collection event data</param>
        private void repository_CollectionRemoved(object sender, CollectionEventArgs e)
        {
            //find the recently removed collection in the search results and remove the whole thing
            RemeberExpansion();
            var itemsToRemove = new List<object>();
            foreach (KeyValuePair<object, ItemInfo> pair in m_finderResults)
            {
                DomObject domObject = pair.Key as DomObject;
                if (domObject != null && domObject.Collection == e.NewCollection)
                {
                    // add the result to the list to remove
                    // we can not simply remove items in a list we are iterating over as we do here
                    itemsToRemove.Add(pair.Key);
                }
            }
            foreach (object item in itemsToRemove)
            {
                // remove all the search results in this DomCollection
                m_finderResults.Remove(item);
            }

            m_treeControlAdaptor.Bind(m_treeAdaptor);
            RestoreExpansion();

        }

        private void RemeberExpansion()
        {
            m_expandedCollections.Clear();
            // Only collections still in the repository are checked, so a collection that was just
            // removed is not restored.
            foreach(DomCollection collection in m_repository)
            {
                if(m_treeControlAdaptor.IsExpanded(collection))
                {
                    m_expandedCollections.Add(collection);
                }
            }
        }

        private void RestoreExpansion()
        {
            foreach(DomCollection collection in m_expandedCollections)
            {
                m_treeControlAdaptor.Expand(collection);
            }
            m_expandedCollections.Clear();
        }

        #endregion

        #region IControlHostClient members

        /// <summary>Allows client to perform actions before the editor is active in hosting UI</summary>
        /// <param name="control">Control that will display the DomObjectFinder</param>
        public void Activate(Control control)
        {
        }

        /// <summary>Allows client to perform actions when the editor is being deactivated to the hosting control</summary>
        /// <param name="control">Control that holds the DomObjectFinder</param>
        public void Deactivate(Control control)
        {
        }

        /// <summary>Allows client to perform actions when editor is about to close, return true to allow closing</summary>
        /// <param name="control">Control holding DomObjectFinder</param>
        /// <returns>true if allow closing</returns>
        public bool Close(Control control)
        {
            return true;
        }

        #endregion

        /// <summary>Event handler for when the filtering button has been changed - i.e. A different filtering criteria is desired</summary>
        /// <param name="sender">Object that echoed this event</param>
        /// <param name="e">EventArgs</param>
        private void filterUI_filterChanged(object sender, EventArgs e)
        {
            DoSearch();
        }

        /// <summary>Perform search using current settings</summary>
        /// <remarks>traverses all Dom elements and transfers to list of possible matches, purges any head context and updates the tree gui with partial matches</remarks>
        private void DoSearch()
        {
            // The results are cleared first because ApplyFilters merges each match into any
            // existing entry. Stale entries from an earlier search would otherwise be merged into
            // the new results.
            m_finderResults.Clear();
            m_searchContext.SetData("searchPattern", m_filterUI.SearchPattern);
            m_searchContext.SearchAllDocs = m_filterUI.SearchAllDocs;
            m_searchContext.SearchReset = true;
            //find all the dom objects to search
            List<DomObject> resultDomObjects = new List<DomObject>();
            DomObject.DomObjectOperation domObjectOperation = (domObject) =>
            {
                if (m_filterUI.ApplyFilters(domObject))
                {
                    resultDomObjects.Add(domObject);
                }
            };
            foreach(DomCollection domCollection in m_repository)
            {
                DomObject domObject = domCollection.RootDomObject;
                DomObject.For(domObject, domObjectOperation);
            }

            //calculate columns extents
            SizeF extent = new SizeF();
            Graphics g = Graphics.FromHwnd(m_treeControl.Handle);
            // Widths are zeroed rather than removed, so the list keeps the count from the previous
            // search. Trailing columns left over from that search can stay at width 0.
            for (int i = 0; i < m_columnWidth.Count; i++)
            {
                m_columnWidth[i] = 0;
            }
            foreach(DomObject domObject in resultDomObjects)
            {
                string domObjectName = GetDomObjectName(domObject);
                ItemInfo itemInfo;
                if (m_finderResults.TryGetValue(domObject, out itemInfo))
                {
                    //itemInfo.Properties may be changed at this point, so we need to update m_columnWidth
                    while (((itemInfo.Properties.Length+1)*2) > m_columnWidth.Count)
                    {
                        m_columnWidth.Add(0);
                    }

                    extent = g.MeasureString(domObjectName, m_treeControl.Font);

                    if (extent.Width > m_columnWidth[0])
                    {
                        m_columnWidth[0] = extent.Width;
                    }

                    extent = g.MeasureString(domObject.Type.Name.Name, m_treeControl.Font);
                    if (extent.Width > m_columnWidth[1])
                    {
                        m_columnWidth[1] = extent.Width;
                    }

                    int index = 2;
                    foreach (object obj in itemInfo.Properties)
                    {
                        PropertyDescriptor propertyDescriptor = obj as PropertyDescriptor;
                        if (propertyDescriptor == null)
                            continue;
                       
                        extent = g.MeasureString(propertyDescriptor.Name, m_treeControl.Font);
                        if (extent.Width > m_columnWidth[index])
                        {
                            m_columnWidth[index] = extent.Width;
                        }

                        extent = g.MeasureString(Convert.ToString(propertyDescriptor.GetValue(domObject)), m_treeControl.Font);
                        if(extent.Width>m_columnWidth[index+1])
                        {
                            m_columnWidth[index+1] = extent.Width;
                        }

                        index += 2;
                    }
                }
            }

            if(m_columnWidth.Count>0)
            {
                List<string> columnTitles;
                if(m_columnNames.TryGetValue(m_currentFinderName, out columnTitles))
                {
                    float maxPropertyNameWidth=0, maxPropertyValueWidth=0;
                    // Column titles also set a lower bound on their column widths. This assumes
                    // the list already has at least as many entries as there are titles.
                    for (int i = 0; i < columnTitles.Count;i++)
                    {
                        extent = g.MeasureString(columnTitles[i], m_treeControl.Font);
                        // Titles 2 and 3 are the property name and value headers. Their widths
                        // become the minimum for every later name and value pair.
                        if (i == 2)
                        {
                            maxPropertyNameWidth = extent.Width;
                        }
                        else if (i == 3)
                        {
                            maxPropertyValueWidth = extent.Width;
                        }
                        if (extent.Width > m_columnWidth[i])
                        {
                            m_columnWidth[i] = extent.Width;
                        }
                    }

                    //let properties have the same length
                    if(m_columnWidth.Count>4)
                    {
                        // Starts after the titled columns and steps two at a time through name and
                        // value pairs. i + 1 < Count keeps the value column inside the list.
                        for(int i=columnTitles.Count;i+1<m_columnWidth.Count;i+=2)
                        {
                            if (m_columnWidth[i] < maxPropertyNameWidth)
                            {
                                m_columnWidth[i] = maxPropertyNameWidth;
                            }
                            if (m_columnWidth[i+1] < maxPropertyValueWidth)
                            {
                                m_columnWidth[i+1] = maxPropertyValueWidth;
                            }
                        }
                    }
                }
            }

            // Binding again rebuilds the tree from m_finderResults. ExpandAll then shows every
            // match under its collection.
            m_treeControlAdaptor.Bind(m_treeAdaptor);
            m_treeControlAdaptor.TreeControl.ExpandAll();
            // The header reads ColumnNames and the widths computed above, so it has to be
            // repainted after every search.
            m_columnsHeader.Invalidate();
        }

        internal static string GetDomObjectName(DomObject domObject)
        {
            string name = String.Empty;
            // Fallback order for the name: the "name" attribute, then a property named "Name"
            // (ignoring case), then the Id, then the IListable label, then the meta element name.
            object obj = domObject.TryGetAttribute("name");
            if (obj != null)
            {
                // A non-string "name" attribute gives null here, and the later fallbacks are not
                // tried.
                name = obj as string;
            }
            else
            {
                IList<PropertyDescriptor> propertyDescriptors = DomTypeDescriptorInterface.GetPropertyDescriptors(domObject);
                foreach (PropertyDescriptor propertyDescriptor in propertyDescriptors)
                {
                    if (propertyDescriptor.Name.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
                    {
                        name = propertyDescriptor.GetValue(domObject) as string;
                        break;
                    }
                }

                if (String.IsNullOrEmpty(name))
                {
                    if (domObject.Id != null)
                    {
                        name = domObject.Id;
                    }
                    else
                    {
                        ItemInfo itemInfo = new ItemInfo();
                        IEnumerable<IListable> extensions = domObject.CreateInterfaces<IListable>();
                        foreach (IListable listable in extensions)
                        {
                            listable.GetInfo(itemInfo);
                        }

                        if (String.IsNullOrEmpty(itemInfo.Label))
                        {
                            name = domObject.MetaElement.Name;
                        }
                        else
                        {
                            name = itemInfo.Label;
                        }
                    }
                }
            }

            return name;
        }

        /// <summary>Event handling for when a node within the tree has been selected</summary>
        /// <param name="sender">Tree Control that initated this event</param>
        /// <param name="e">Node event arguments</param>
        private void treeControl_NodeSelectedChanged(object sender, TreeControl.NodeEventArgs e)
        {
            if (e.Node.Selected)
            {
                object tag = e.Node.Tag;

                DomObject domObject = tag as DomObject;
                if (domObject != null)
                {
                    //update dom property editor
                    if (m_domPropertyEditor != null)
                    {
                        // Turns deferral off while the selection is changed, then back on at the
                        // next step, so the editor acts on this selection change.
                        m_domPropertyEditor.UpdateDeferred = false;
                    }

                    //select the right document if document service exists
                    if(m_documentService!=null)
                    {
                        IDomDocument domDocument = null;
                        // Finds the open document whose master collection owns the object.
                        // domDocument is reset to null at the end of each non-matching pass, so it
                        // stays null if no document matches.
                        foreach (Pridaren.Editors.Services.IDocument document in m_documentService.OpenDocuments)
                        {
                            domDocument = document as IDomDocument;
                            if (domDocument != null && Object.ReferenceEquals(domObject.Collection, domDocument.MasterCollection))
                            {
                                //we'll select once we know which document the domObject is located in
                                break;
                            }
                            domDocument = null;
                        }
                        if (domDocument != null && m_controlHostService!=null)
                        {
                            m_controlHostService.Show(domDocument.Control);
                        }
                    }
                    // Sets the selection in the active editor context after the owning document
                    // has been shown, if one was found.
                    DomEditorContext.ActiveContext.Selection.Set(new Path<DomObject>(domObject.GetPath()));

                    m_selectedDescriptor = null;
                    if (m_domPropertyEditor != null)
                    {
                        m_domPropertyEditor.UpdateDeferred = true;
                        //host the dom property editor control 
                        if (m_controlHostService != null)
                        {
                            m_controlHostService.Show(m_domPropertyEditor.PropertyGrid);
                        }

                        ItemInfo itemInfo;
                        if (m_finderResults.TryGetValue(domObject, out itemInfo))
                        {
                            // Reads the current cursor position rather than the click that caused
                            // the selection. Keyboard selection therefore picks whichever column
                            // the pointer happens to be over.
                            Point mousePosition = Control.MousePosition;
                            Point p = m_treeControl.PointToClient(mousePosition);
                            // The 54 pixels added here are a fixed offset chosen to line up with
                            // where the renderer starts the third column. If the indent, image or
                            // expander widths change, clicks will map to the wrong column.
                            float clickPositionX = m_columnWidth[0] + m_columnWidth[1] + ColumnPadding + 54f;
                            if (m_hScrollBar != null && m_hScrollBar.Visible)
                            {
                                // If it has hscrollbar, need to add the horizantal scroll position)
                                p.X += m_hScrollBar.Value;
                            }
                            
                            // Each column from index 2 on is a property name or value. Both the
                            // name and the value column of a pair map to the same property, so (i
                            // - 2) / 2 gives the property index. For example, i = 2 or 3 gives
                            // property 0, and i = 4 or 5 gives property 1.
                            for (int i = 2; i < m_columnWidth.Count; i++)
                            {
                                clickPositionX += m_columnWidth[i] + ColumnPadding;
                                if (p.X < clickPositionX)
                                {
                                    //this column's attribute name has been clicked
                                    int index= (i - 2) / 2; 
                                    if (index < itemInfo.Properties.Length)
                                    {
                                        PropertyDescriptor propertyDescriptor = itemInfo.Properties[index] as PropertyDescriptor;
                                        if (propertyDescriptor != null)
                                        {
                                            m_selectedDescriptor = propertyDescriptor;
                                            m_domPropertyEditor.PropertyGrid.SelectedPropertyDescriptor = propertyDescriptor;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Refreshes the node so the renderer redraws the selected property name and
                    // value in red.
                    m_treeControlAdaptor.Refresh(domObject);
                }
            }
        }

        internal float ObjectTotalWidth(object item)
        {
            // -1 means "no custom width", and MeasureLabel then keeps the width the base renderer
            // measured. Repository and collection nodes always take this path.
            float itemTotalWidth = -1;
            if (!(item is DomObject))
                return itemTotalWidth;
            
            ItemInfo itemInfo;
            DomObject domObject = item as DomObject;
            if (domObject!=null && m_finderResults.TryGetValue(domObject, out itemInfo))
            {
                itemTotalWidth = 0;
                // Sums the widths of the first 2 * Properties.Length + 2 columns: object name,
                // type name, then a name and value pair per matched property. With 3 matched
                // properties, 8 columns are summed, each with ColumnPadding added.
                for (int i = 2 * itemInfo.Properties.Length + 2, j = 0; j < i; j++)
                {
                    itemTotalWidth += m_columnWidth[j] + ColumnPadding;
                }
            }

            return itemTotalWidth;
        }

        private bool DocumentFilter(DomObject domObject)
        {
            // Accepts only objects in the active document's master collection. If there is no
            // active document, nothing passes.
            IDomDocument domDocument = m_documentService.ActiveDocument as IDomDocument;
            if (domDocument == null)
                return false;
            if (Object.ReferenceEquals(domObject.Collection, domDocument.MasterCollection))
                return true;
            return false;
        }

        #region Dom Object Attribute/Properties Finder

        /// <summary>Predicate implemeentation that passes Dom objects according to if a Dom Object contains matching attributes/properties based on the editor state</summary>
        /// <param name="item">dom object identified by dom repository, dom collection, dom collection uri location and on object id</param>
        /// <param name="pattern">matching criteria - a pattern used to match against attribute/property names and values</param>
        /// <param name="itemInfo">listing extents information for succuessfully matched items</param>
        /// <returns>whether dom object passes this test</returns>
        private bool DomAttributeFinder(object item, string pattern, out ItemInfo itemInfo)
        {
            bool result = false;
            itemInfo = new ItemInfo();
            DomObject domObject = item as DomObject;
            if (domObject != null)
            {
                // Limiting the search to the current document is done inside the predicate, so it
                // is only applied while a document service exists.
                if (!m_searchContext.SearchAllDocs && m_documentService != null)
                {
                    if (!DocumentFilter(domObject))
                        return false;
                }

                List<object> matchedProperties = new List<object>();
                // An empty pattern matches nothing, so clearing the text empties the results.
                if (String.IsNullOrEmpty(pattern))
                    return false;
                if (!m_searchContext.SearchValue && !m_searchContext.SearchName)
                    return false;
                IList<PropertyDescriptor> propertyDescriptors = DomTypeDescriptorInterface.GetPropertyDescriptors(domObject);
                foreach (PropertyDescriptor propertyDescriptor in propertyDescriptors)
                {
                    // Name matches take precedence. A property whose name and value both match is
                    // added only once.
                    if (m_searchContext.SearchName && propertyDescriptor.Name.IndexOf(pattern, StringComparison.InvariantCultureIgnoreCase) != -1)
                    {
                        matchedProperties.Add(propertyDescriptor);
                        result = true;
                    }
                    else if (m_searchContext.SearchValue && Convert.ToString(propertyDescriptor.GetValue(domObject)).IndexOf(pattern, StringComparison.InvariantCultureIgnoreCase) != -1)
                    {
                        matchedProperties.Add(propertyDescriptor);
                        result = true;
                    }
                }

                if (matchedProperties.Count > 0)
                {
                    itemInfo.Properties = matchedProperties.ToArray();
                }
            }
            return result;
        }

        #endregion

        /// <summary>
        /// Search results shared by every finder instance, keyed by matched object. DoSearch clears
        /// and refills it, the removal handlers prune it, and the tree adaptor and the renderer
        /// read it to build and draw rows.
        /// </summary>
        private static Dictionary<object, ItemInfo> m_finderResults=new Dictionary<object, ItemInfo>();

        private static object[] s_emptyCommandList = new object[0];
    }
}
