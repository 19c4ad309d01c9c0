/*
 * Builds a sortable, filterable list view from two XML files and sends IPC calls for the rows a
 * user picks. The constructor reads command-line options. FillTable then loads the definition and
 * input documents and hands each Content element to AddContent, which collects row nodes, fills
 * columns through AddColumn, applies triggers and gathers actions. Each RowEntry in m_lRows ties
 * an input node to its ListViewItem and visibility flag, and the filter, selection and menu
 * handlers all walk that list. Default actions fire on every selection change; the others appear
 * in a right-click menu and run through OnInvokeAction.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.Drawing;
using System.Windows.Forms;

using HomeTable.Properties;
using HomeTable;

using DccComms;

namespace HomeTable
{
    public partial class HomeTable : Form
    {
        /// <summary>
        /// Rows from every Content element, in the order they were selected; the filter handler
        /// re-adds list items in this order.
        /// </summary>
        protected List<RowEntry> m_lRows;
        /// <summary>
        /// Actions from all Content elements; default and menu actions share this list.
        /// </summary>
        protected List<Action> m_lActions;
        protected DccComms.DccComms m_Comms;
        /// <summary>
        /// One handler instance shared by every context-menu item; OnInvokeAction finds its Action
        /// through the item's Tag.
        /// </summary>
        protected EventHandler m_ehInvokeAction;

        /// <summary>
        /// Options are matched case-insensitively by prefix, e.g. "-Input=rows.xml" sets the input
        /// path to "rows.xml". A later repeat of an option overwrites an earlier one, and unknown
        /// arguments are ignored. Without -dccCommsId the channel name "HomeIpc" is used.
        /// </summary>
        public HomeTable(string[] aArgs)
        {
            InitializeComponent();

            // get the input xml file
            string strInputXml = "";
            string strTableDefinition = "";
            string strDccCommsId = "HomeIpc";
            foreach (string strArg in aArgs)
            {
                if (strArg.ToLower().StartsWith("-input="))
                {
                    int iArgLen = "-input=".Length;
                    strInputXml = strArg.Substring(iArgLen);
                }               
                if (strArg.ToLower().StartsWith("-definition="))
                {
                    int iArgLen = "-definition=".Length;
                    strTableDefinition = strArg.Substring(iArgLen);
                }
                if (strArg.ToLower().StartsWith("-name="))
                {
                    int iArgLen = "-name=".Length;
                    // A non-empty Title in the definition file, read later in FillTable, replaces
                    // this caption.
                    this.Text = strArg.Substring(iArgLen);
                }
                if (strArg.ToLower().StartsWith("-dcccommsid="))
                {
                    // The mixed-case literal has the same length as the lowercase prefix matched
                    // above, so the cut falls right after the '='.
                    int iArgLen = "-dccCommsId=".Length;
                    strDccCommsId = strArg.Substring(iArgLen);
                }
            }
             
            // initialise various other data members
            m_lRows = new List<RowEntry>();
            m_lActions = new List<Action>();
            m_Comms = DccComms.DccComms.Get(strDccCommsId);
            m_ehInvokeAction = new EventHandler(OnInvokeAction);

            // set mouse event handler for the list view
            m_lvTable.MouseUp += new MouseEventHandler(m_lvTable_MouseUp);
            // The comparer must exist before FillTable runs, because AddContent registers each
            // visible column's data type on it; sorting starts on column 0.
            m_lvTable.ListViewItemSorter = new HomeTableEntryComparer(m_lvTable, 0);
            m_lvTable.ColumnClick += new ColumnClickEventHandler(m_lvTable_ColumnClick);
            m_lvTable.AllowColumnReorder = true;

            // fill the table
            if (!FillTable(strInputXml, strTableDefinition))
            {
                // A failure to load either file has already shown its own message before this
                // general one.
                MessageBox.Show("Error while filling the table from the input.", 
                    "Error", 
                    MessageBoxButtons.OK, 
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Returns false as soon as either file fails to load or an AddContent call fails, and
        /// later Content elements are then skipped. The definition is loaded as an XmlDocument for
        /// element lookups, and the input as a read-only XPathDocument for evaluation. Only when
        /// both files load is "No Filter" selected at the end, which fires
        /// m_cbFilter_SelectedIndexChanged, marks every row visible and puts all list items into
        /// the view.
        /// </summary>
        protected bool FillTable(string strInputXml, string strTableDefinition)
        {
            bool bResult = true;

            // load the table definition, input xml file
            XmlDocument xdDefinitionDoc = new XmlDocument();           
            XPathDocument xpdDataDoc = null;
            XPathNavigator xpnMasterNode = null;
            try
            {
                xdDefinitionDoc.Load(strTableDefinition);

                // Alter the title of the form if it is specified
                string strTitle = XmlHelpers.GetChildValue(xdDefinitionDoc.DocumentElement, "Title");
                // Only a non-empty Title replaces the caption, so the -name option survives when
                // Title is absent or blank.
                if (strTitle.Length > 0) this.Text = strTitle;
            }
            catch (System.Exception e)
            {
                MessageBox.Show("Couldn't load the table definition file:\n" + strTableDefinition + "\n" +
                                "Reason: " + e.Message,
                    "Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }
            try
            {
                xpdDataDoc = new XPathDocument(strInputXml);
                xpnMasterNode = xpdDataDoc.CreateNavigator();
                // Row XPath expressions are evaluated with the document element as context, so
                // relative paths start below the root element.
                xpnMasterNode.MoveToFirstChild(); // move into the document element
            }
            catch (System.Exception e)
            {
                MessageBox.Show("Couldn't load the input file:\n" + strInputXml + "\n" +
                                "Reason: " + e.Message,
                    "Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }

            // get a list of the Content nodes
            XmlNodeList xmlNodeList = xdDefinitionDoc.GetElementsByTagName("Content");
            // GetElementsByTagName finds Content elements at any depth in the definition, in
            // document order.
            foreach (XmlElement xeContentDefinition in xmlNodeList)
            {
                if (!AddContent(xeContentDefinition, xpnMasterNode))
                {
                    bResult = false;
                    break;
                }
            }

            // cleanup
            xdDefinitionDoc = null;
            xpnMasterNode = null;
            xpdDataDoc = null;

            // initialize the m_cbFilter box item
            m_cbFilter.SelectedIndex = 0;

            return bResult;
        }

        /// <summary>
        /// Processes one Content element in a fixed order: rows, then columns, then triggers, then
        /// actions. Triggers come after columns because colour and icon triggers work on the
        /// ListViewItems that AddColumn creates. Returns false only when the Columns element is
        /// missing; a bad row or column expression is reported and skipped.
        /// </summary>
        protected bool AddContent(XmlElement xeContentDefinition, XPathNavigator xpnInput)
        {
            // select rows
            XmlNodeList xnlRows = xeContentDefinition.GetElementsByTagName("Rows");
            string strXPath;
            XPathExpression xpeRowRetrieval;
            XPathNodeIterator xpniRowNodes;
            foreach (XmlElement xeRows in xnlRows)
            {
                strXPath = XmlHelpers.GetChildValue(xeRows, "XPath");
                xpeRowRetrieval = null;
                try
                {
                    xpeRowRetrieval = XPathExpression.Compile(strXPath);
                }
                catch
                {
                    MessageBox.Show("Can't compile x-path expression:\n" + strXPath,
                        "Row Selection Error",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    continue;
                }
                // Matches are appended after rows already collected, including rows from earlier
                // Content elements.
                xpniRowNodes = xpnInput.Select(xpeRowRetrieval);
                while (xpniRowNodes.MoveNext())
                {
                    // Clone is needed because the iterator's Current navigator moves on each
                    // MoveNext; the copy stays on this row's node for later evaluations.
                    m_lRows.Add(new RowEntry(xpniRowNodes.Current.Clone()));
                }
            }

            // select columns
            XmlElement xeColumns = XmlHelpers.GetChild(xeContentDefinition, "Columns");
            if (xeColumns == null)
            {
                MessageBox.Show("No columns ver specified!", 
                    "Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }

            XmlNodeList xnlColumns = xeColumns.GetElementsByTagName("Column");
            // Columns from one Content element are evaluated against every row in m_lRows,
            // including rows gathered by earlier Content elements.
            foreach (XmlElement xeColumn in xnlColumns)
            {
                // GetAttribute gives "" when the attribute is absent, so only "true" or "1", in
                // any letter case, hides a column.
                string strHidden = xeColumn.GetAttribute("hidden").ToLower();
                if( !strHidden.Equals("true") && !strHidden.Equals("1") )
                {
                    string strColumnHeading = XmlHelpers.GetChildValue(xeColumn, "Name");
                    string strColumnWidth = XmlHelpers.GetChildValue(xeColumn, "Width");
                    // A missing Width gives 60 pixels; a non-numeric width makes int.Parse throw,
                    // and nothing here catches it.
                    int iColumnWidth = strColumnWidth.Length == 0 ? 60 : int.Parse(strColumnWidth);
                    strXPath = XmlHelpers.GetChildValue(xeColumn, "XPath");
                    // A heading that is already present reuses its column, so two Column entries
                    // with the same Name write into one list column, and the later one overwrites
                    // its cells.
                    int iColumnIndex = GetColumnIndex(strColumnHeading);
                    m_lvTable.Columns[iColumnIndex].Width = iColumnWidth;
                    xpeRowRetrieval = null;

                    try
                    {
                        xpeRowRetrieval = XPathExpression.Compile(strXPath);
                    }
                    catch
                    {                        
                        MessageBox.Show("Can't compile x-path expression:\n" + strXPath,
                            "Column Retrieval Error",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);                     
                        continue;                        
                    }
                    // The comparer stores one type per call, in call order, and looks types up by
                    // list column index, so this registration has to stay in step with the columns
                    // being created.
                    Type columnType = typeof(string);
                    try
                    {
                        string xmlTypeSetting = XmlHelpers.GetChildValue(xeColumn, "Datatype");
                        // Only the exact text "int" selects numeric sorting; any other or missing
                        // Datatype keeps string comparison.
                        switch (xmlTypeSetting)
                        {
                            case "int":
                                columnType = typeof(int);
                                break;
                            default:
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        // will use default string type
                    }
                    ((HomeTableEntryComparer)m_lvTable.ListViewItemSorter).AddColumnType(columnType);

                    if (!AddColumn(iColumnIndex, xpeRowRetrieval))
                    {
                        MessageBox.Show("Error while adding column to the table.",
                            "Error",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                }
            }            

            // add triggers:
            XmlElement xeTriggers = XmlHelpers.GetChild(xeContentDefinition, "Triggers");
            // Trigger groups are optional, and each trigger is run over all rows collected so far
            // as soon as it is built.
            if (xeTriggers != null)
            {
                // Filter Triggers
                XmlNodeList xnlFilterTriggers = xeTriggers.GetElementsByTagName("FilterTrigger");
                foreach (XmlElement xeFilterTrigger in xnlFilterTriggers)
                {
                    FilterTrigger ft = new FilterTrigger(xeFilterTrigger);
                    m_cbFilter.Items.Add(ft);
                    // The result here is provisional: FillTable's final selection of "No Filter"
                    // resets every row to visible.
                    foreach (RowEntry Row in m_lRows) ft.CheckAndApplyTrigger(m_lvTable, Row);
                }
                //Colour Triggers
                XmlNodeList xnlColourTriggers = xeTriggers.GetElementsByTagName("ColourTrigger");
                foreach (XmlElement xeColourTrigger in xnlColourTriggers)
                {
                    ColourTrigger ct = new ColourTrigger(xeColourTrigger);
                    // A later colour trigger overwrites an earlier one on the same row, because
                    // each sets the colours of every sub-item.
                    foreach (RowEntry Row in m_lRows) ct.CheckAndApplyTrigger(m_lvTable, Row);
                }
                // Icon Triggers
                XmlNodeList xnlIconTriggers = xeTriggers.GetElementsByTagName("IconTrigger");
                foreach (XmlElement xeIconTrigger in xnlIconTriggers)
                {
                    IconTrigger it = new IconTrigger(xeIconTrigger);
                    foreach (RowEntry Row in m_lRows) it.CheckAndApplyTrigger(m_lvTable, Row);
                }
            }

            // load actions
            XmlElement xeActions = XmlHelpers.GetChild(xeContentDefinition, "Actions");
            if (xeActions != null)
            {
                XmlNodeList xnlActions = xeActions.GetElementsByTagName("Action");
                foreach (XmlElement xeAction in xnlActions)
                {
                    // Non-default actions appear in the context menu in this order.
                    m_lActions.Add(new Action(xeAction));
                }
            }

            return true;
        }

        /// <summary>
        /// Fills one list column for every row and always returns true. Worked example of the
        /// padding: a new ListViewItem starts with one sub-item (index 0, the item text), so for
        /// iColumnIndex 2 the loop adds sub-items 1 and 2, Count becomes 3, and index 2 receives
        /// the value. A row whose evaluation fails gets its own message and keeps an empty or
        /// earlier cell.
        /// </summary>
        protected bool AddColumn(int iColumnIndex, XPathExpression xpeRetrievalFunction)
        {
            // for each row go through it and get the appropriate
            // value using the retrieval function
            // set this as a list view item
            int idx = 0;
            foreach (RowEntry Row in m_lRows)
            {
                // if this is a new row, add a list view item
                if (Row.m_lviRow == null)
                {
                    // A row gets its list item the first time any column reaches it, and the item
                    // is put into the view at once.
                    Row.m_lviRow = new ListViewItem();
                    m_lvTable.Items.Add(Row.m_lviRow);
                }                

                // get the column string result
                string strItem = "";
                try
                {
                    // The cast fails for number, boolean or node-set results, so a column
                    // expression must yield a string, e.g. string(@name); on failure the row is
                    // skipped with a message.
                    strItem = (string)Row.m_xpnInput.Evaluate(xpeRetrievalFunction);
                }
                catch(Exception e)
                {
                    // evaluation failed, skip and display error message.
                    MessageBox.Show(e.Message, "XPath Evaluation Error", 
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Error);
                    continue;
                }

                // add enough sub items (inc sub item 0) to accomodate the
                // new column item
                for (int idxSub = Row.m_lviRow.SubItems.Count; idxSub <= iColumnIndex; idxSub++)
                {
                    Row.m_lviRow.SubItems.Add("");
                }

                // add the item to the current row and column
                Row.m_lviRow.SubItems[iColumnIndex].Text = strItem;                
            }

            return true;
        }

        /// <summary>
        /// Matching is exact and case-sensitive on header text. An unknown name adds a new
        /// 60-pixel, left-aligned column at the end and returns its index; for example, the third
        /// new heading on an empty list gets 2.
        /// </summary>
        protected int GetColumnIndex(string strColumnName)
        {
            for (int idx = 0; idx < m_lvTable.Columns.Count; idx++)
            {
                ColumnHeader ch = m_lvTable.Columns[idx];
                if (ch.Text.Equals(strColumnName))
                {
                    // we found a match, return its index
                    return idx;
                }
            }

            // add another column and return its index
            m_lvTable.Columns.Add(strColumnName, 60, HorizontalAlignment.Left);
            return m_lvTable.Columns.Count - 1;
        }

        /// <summary>
        /// Linear search by reference; returns null when the item belongs to no row.
        /// </summary>
        protected RowEntry GetRow(ListViewItem lviRow)
        {
            foreach (RowEntry Row in m_lRows)
            {
                if (Row.m_lviRow == lviRow) return Row;
            }

            return null;
        }

        // Event Handlers
        protected void m_cbFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Rebuilds the list from scratch in m_lRows order. Index 0 is "No Filter" and makes
            // every row visible. Any higher index holds a FilterTrigger, since only those are
            // added after the designer's item, and that trigger re-evaluates each row's
            // visibility.
            m_lvTable.Items.Clear();
            foreach (RowEntry Row in m_lRows)
            {
                if (m_cbFilter.SelectedIndex > 0)
                {
                    ((FilterTrigger)m_cbFilter.SelectedItem).CheckAndApplyTrigger(m_lvTable, Row);
                }
                else
                {
                    Row.m_bVisible = true;
                }
                // Rows never reached by AddColumn have no list item and are left out.
                if (Row.m_bVisible && Row.m_lviRow != null) m_lvTable.Items.Add(Row.m_lviRow);
            }
        }

        /// <summary>
        /// Each click flips the direction, whether or not the column changed. The first click gives
        /// Ascending, because any value other than Ascending flips to it. The comparer reads
        /// Sorting to pick the sign.
        /// </summary>
        private void m_lvTable_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            (m_lvTable.ListViewItemSorter as HomeTableEntryComparer).Column = e.Column;
            m_lvTable.Sorting = m_lvTable.Sorting == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
        }

        /// <summary>
        /// Runs on every selection change, including deselection. Each default action sends one
        /// asynchronous call per currently selected row, so two default actions and three selected
        /// rows send six calls.
        /// </summary>
        protected void m_lvTable_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Send the default actions for the selected rows to the IPC interface
            foreach (Action Action in m_lActions)
            {
                if (Action.IsDefault)
                {
                    // for each default action, send a message IPC cooked interface
                    foreach (ListViewItem lviSelectedItem in m_lvTable.SelectedItems)
                    {
                        DccCommsCall dccCommsCall = Action.GetIpcMessage(GetRow(lviSelectedItem));
                        dccCommsCall.CallAsync(m_Comms);
                    }
                }
            }
        }

        /// <summary>
        /// Only a right-button release with at least one selected row opens the menu; it lists the
        /// non-default actions by Name, each tagged with its Action.
        /// </summary>
        protected void m_lvTable_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right && m_lvTable.SelectedItems.Count > 0)
            {
                ContextMenu cmActions = new ContextMenu();
                // build the context menu
                foreach (Action Action in m_lActions)
                {
                    if (!Action.IsDefault)
                    {
                        MenuItem miAction = new MenuItem(Action.Name, m_ehInvokeAction);
                        miAction.Tag = Action;
                        cmActions.MenuItems.Add(miAction);
                    }
                }

                // show the context menu
                cmActions.Show(m_lvTable, e.Location);
            }
        }

        /// <summary>
        /// The sender is a menu item built in m_lvTable_MouseUp, whose Tag carries the chosen
        /// action; the call is sent once for each row selected when the item is clicked.
        /// </summary>
        protected void OnInvokeAction(object Sender, EventArgs Args)
        {
            // process action
            Action Action = (Action)((MenuItem)Sender).Tag;

            foreach (ListViewItem lviSelectedItem in m_lvTable.SelectedItems)
            {
                DccCommsCall dccCommsCall = Action.GetIpcMessage(GetRow(lviSelectedItem));
                dccCommsCall.CallAsync(m_Comms);
            }
        }

        protected void m_cbTopMost_CheckedChanged(object sender, EventArgs e)
        {
            // While checked, the form stays above windows that are not topmost.
            this.TopMost = m_cbTopMost.Checked;
        }

        /// <summary>
        /// The lists are cleared and dropped only on explicit disposal; designer components are
        /// disposed after that.
        /// </summary>
        protected override void Dispose(bool disposing)
        {            
            if (disposing)
            {
              m_lRows.Clear();
              m_lRows = null;
              m_lActions.Clear();
              m_lActions = null;
              m_ehInvokeAction = null;
            }


            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
