/*
 * Shows a read-only, sortable grid of the joints that compression affects. The constructor wraps
 * each JointCompInfo in a JointInfo display row, binds that list to the grid, renames the four
 * shown columns and hides any others. It also adds a "Show All Joints" checkbox to the tool strip.
 * UpdateVisibleRows runs on Load and on every checkbox change. Unless the box is checked, it hides
 * rows whose Enabled text is not "Yes", and it always refreshes the status count.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using System.Xml.Serialization;
using Home.Editors;
using Home.Core;

namespace ExportWizard.OptionsForms
{
    public partial class NonAvatarCompDataForm : Form
    {
        /// <summary>
        /// Keeps the hosting wrapper that lets a plain CheckBox sit inside toolStrip1.
        /// </summary>
        private ToolStripControlHost m_checkBoxToggleHost;
        /// <summary>
        /// Snapshot built once in the constructor; later edits to the source JointCompInfo objects
        /// are not reflected here.
        /// </summary>
        private List<JointInfo> jointInfoList = new List<JointInfo>();
        private CheckBox m_checkBoxToggle = new CheckBox();

        public NonAvatarCompDataForm(List<JointCompInfo> jointCompInfoList)
        {
            InitializeComponent();
            Home.Core.Graphics.Icon.SetIcon(this, Home.Core.Graphics.Icon.IconType.Solvitra);

            m_checkBoxToggle.Text = "Show All Joints     ";
            m_checkBoxToggle.BackColor = Color.Transparent;
            m_checkBoxToggleHost = new ToolStripControlHost(m_checkBoxToggle);
            // Inserting at index 0 puts the checkbox before any other tool strip item.
            toolStrip1.Items.Insert(0, m_checkBoxToggleHost);
            m_checkBoxToggle.CheckedChanged += new EventHandler(m_checkBoxToggle_CheckedChanged);

            // Fill out dataset.
            foreach (JointCompInfo jointCompInfo in jointCompInfoList)
            {
                JointInfo j = new JointInfo(jointCompInfo);
                jointInfoList.Add(j);
            }

            Home.Editors.ControlUtilities.DoubleBuffered(nacDataGridView, true);
            // Binding creates one column per public property of JointInfo, and each column's
            // DataPropertyName carries the property name that the switch below matches on.
            nacDataGridView.DataSource = jointInfoList;

            // Set sort enabled
            foreach (DataGridViewColumn column in nacDataGridView.Columns)
            {
                column.SortMode = DataGridViewColumnSortMode.Automatic;
            }

            // Set column widths & visibility
            foreach (var column in nacDataGridView.Columns)
            {
                // Matching is done on property names as strings, so renaming a JointInfo property
                // moves its column into the hidden default case.
                switch ((column as DataGridViewColumn).DataPropertyName)
                {
                    case "Name":
                        {
                            (column as DataGridViewColumn).HeaderText = "Joint";
                            (column as DataGridViewColumn).AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                        };
                        break;
                    case "Enabled":
                        {
                            (column as DataGridViewColumn).HeaderText = "Affected";
                            (column as DataGridViewColumn).AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
                        };
                        break;
                    case "PriorityNumber":
                        {
                            (column as DataGridViewColumn).HeaderText = "Priority";
                            (column as DataGridViewColumn).AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
                        };
                        break;
                    case "CompressionValue":
                        {
                            (column as DataGridViewColumn).HeaderText = "Compression";
                            (column as DataGridViewColumn).AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
                        }
                        break;
                    // Any bound property not listed above gets no header and is hidden.
                    default:
                        {
                            (column as DataGridViewColumn).Visible = false;
                        };
                        break;
                }
            }

            // Initial filtering runs when the form loads; the checkbox starts unchecked, so only
            // affected joints show at first.
            this.Load += new EventHandler(this.NonAvatarCompDataForm_Load);
        }

        void m_checkBoxToggle_CheckedChanged(object sender, EventArgs e)
        { 
            UpdateVisibleRows(m_checkBoxToggle.Checked);

        }


        void NonAvatarCompDataForm_Load(object sender, EventArgs e)
        {
            UpdateVisibleRows(m_checkBoxToggle.Checked);
        }

        private void UpdateVisibleRows(bool showUncompressed)
        {
            // Clearing the current cell first avoids the exception DataGridView throws when the
            // row holding the current cell is hidden.
            nacDataGridView.CurrentCell = null;
            foreach (DataGridViewRow row in nacDataGridView.Rows)
            {
                // Every row stays visible when showUncompressed is true; otherwise only rows whose
                // display text equals "Yes", the JointInfo.YES value, are shown.
                row.Visible = showUncompressed || (row.DataBoundItem as JointInfo).Enabled == "Yes";
            }

            // Counts come from the bound list, not from the visible rows. For example, 10 joints
            // with 3 enabled give "Showing 3 out of 10 joints." with the box cleared and "Showing
            // 10 out of 10 joints." with it checked.
            int enabledCount = jointInfoList.Cast<JointInfo>().Where(j => j.Enabled == "Yes").Count();
            int totalCount = jointInfoList.Count;
            toolStripStatusLabel1.Text = String.Format("Showing {0} out of {1} joints.", showUncompressed ? totalCount : enabledCount, totalCount);
        }

        private void nacCompDataCloseButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }


    }


    /// <summary>
    /// Display row for one joint whose public properties become grid columns; values are copied
    /// from a JointCompInfo when the row is constructed.
    /// </summary>
    public class JointInfo
    {
        public const string YES = "Yes";
        public const string NO = "No";

        public string Name
        {
            get
            {
                return m_name;
            }
        }

        /// <summary>
        /// Returned as text so the grid shows Yes or No and UpdateVisibleRows can compare the value
        /// against "Yes".
        /// </summary>
        public string Enabled
        {
            get
            {
                if (m_enabled == false)
                    return NO;

                return YES;
            }
        }

        public string PriorityNumber
        {
            get
            {
                return m_priorityNum;
            }
        }

        public int CompressionValue
        {
            get
            {
                return m_compressionValue;
            }
            set
            {
                m_compressionValue = value;
            }
        }

        /// <summary>
        /// Priority is left blank for disabled joints, so the column shows a group only where
        /// compression applies. For example, an enabled joint in group 2 shows "2", while a
        /// disabled joint in group 2 shows nothing.
        /// </summary>
        public JointInfo(JointCompInfo jointCompInfo)
        {
            m_name = jointCompInfo.Name;
            m_enabled = jointCompInfo.Enable;
            m_compressionValue = jointCompInfo.CompressionValue;

            if (jointCompInfo.Enable == false)
            {
                m_priorityNum = "";
            }
            else
            {
                m_priorityNum = jointCompInfo.GroupNumber.ToString();
            }
        }

        private string m_name = null;
        private bool m_enabled = false;
        private int m_compressionValue = 0;
        private string m_priorityNum;
    }
}
