/*
 * Lets the user set up numbered compression groups of joints for non-avatar animation, each shown
 * as a NonAvatarCompControl in a flow panel, and works out which group settles each scene joint.
 * The joint list and each joint's full path come from the DccComms instance. A joint takes the
 * settings of the lowest-numbered enabled group that lists it directly, or that lists one of its
 * path segments with descendants included. Whenever a group control reports a change, the
 * per-joint table is rebuilt and passed back to every control. Group settings are saved and
 * restored as one alias string under the NAC key, and OK closes the dialog only when no two groups
 * share a number.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DccComms;
using Home.Core.Extensions;
using System.Linq;
using ExportWizard.OptionsForms;

namespace ExportWizard.OptionsForms
{
    public partial class NonAvatarAnimOptionsForm : Form, IGroupOptionsForm
    {
        /// <summary>
        /// Shared result of GetJointCompInfoList; it is cleared and refilled on each call, so a
        /// list returned earlier changes when the table is rebuilt.
        /// </summary>
        private List<JointCompInfo> m_jointCompInfoList = new List<JointCompInfo>();

        #region Constants

        public const string NAC = "$NON_AVATAR_ANIM_COMP_PRESET";
        private const string AliasKey_Num = "num";
        private const string AliasKey_Enable = "enable";
        private const string AliasKey_Include = "include";
        private const string AliasKey_compValue = "comp";
        private const string AliasKey_Joints = "joints";

        #endregion

        #region Communications

        /// <summary>
        /// comms Instance
        /// </summary>
        private DccComms.DccComms m_comms = null;

        #endregion

        #region Constructors

        /// <summary>
        /// The comms instance is kept for joint queries and is handed to every group control the
        /// form creates.
        /// </summary>
        public NonAvatarAnimOptionsForm(DccComms.DccComms comms)
        {
            InitializeComponent();

            Home.Core.Graphics.Icon.SetIcon(this, Home.Core.Graphics.Icon.IconType.Caution);
            m_comms = comms;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gets the compression data of every group shown in the form.
        /// </summary>
        /// <returns></returns>
        public List<CompressionData> GetCompressionGroupData()
        {
            // The foreach casts every child of the panel to NonAvatarCompControl, so the panel is
            // expected to hold only group controls.
            List<CompressionData> list = new List<CompressionData>();
            foreach (NonAvatarCompControl c in nacFlowLayoutPanel.Controls)
            {
                CompressionData data = c.GetCompressionData();
                list.Add(data);
            }

            return list;
        }
        

        private void nacc_OnDataChanged()
        {
            // Each change rebuilds the whole table, which queries the joint list and then one full
            // path per joint.
            RefreshCompression();
        }

        private void RefreshCompression()
        {
            // The table is built once and the same list goes to every control, so they all see one
            // consistent result.
            List<JointCompInfo> list = GetJointCompInfoList();
            foreach (NonAvatarCompControl c in nacFlowLayoutPanel.Controls)
            {
                c.RefreshUi(list);
            }
        }

        /// <summary>
        /// Settles a joint by direct listing only. Disabled groups are skipped, and a matching
        /// group replaces the stored values only when its number is lower than the one already
        /// held. So if groups 3 and 1 both list "arm", group 1's values remain whatever the order.
        /// Only this step sets Set and copies IncludeDescendants.
        /// </summary>
        private JointCompInfo InitializeJointCompData(string jointName, List<CompressionData> compDataList)
        {
            JointCompInfo jointCompInfo = new JointCompInfo();
            jointCompInfo.Name = jointName;
            foreach (CompressionData compData in compDataList)
            {
                if (compData.Enable)
                {
                    foreach (string joint in compData.Joints)
                    {
                        if (jointCompInfo.Name == joint)
                        {
                            if (compData.GroupNumber < jointCompInfo.GroupNumber)
                            {
                                jointCompInfo.Enable = true;
                                jointCompInfo.Set = true;
                                jointCompInfo.GroupNumber = compData.GroupNumber;
                                jointCompInfo.IncludeDescendants = compData.IncludeDescendants;
                                jointCompInfo.CompressionValue = compData.CompressionValue;
                            }
                        }
                    }
                }
            }
            return jointCompInfo;
        }

        /// <summary>
        /// Lets groups that include descendants claim a joint through any ancestor in its path. It
        /// changes only Enable, GroupNumber and CompressionValue, and returns the same object it
        /// was given.
        /// </summary>
        public JointCompInfo CorrectJointCompInfo(JointCompInfo jointCompInfo, List<CompressionData> compDataList)
        {
            string fullPath = m_comms.Call("HIPC_GetObjectFullPath", jointCompInfo.Name) as string;

            // The full path is split on '/' or '|', so "root|hips|tail1" gives "root", "hips" and
            // "tail1". A group numbered 0 that lists "hips" with descendants then overrides a
            // group numbered 2 that lists "tail1" directly.
            string[] fullSplit = fullPath.Split(new char[] { '/', '|' } );
            foreach (string jointFromFullPath in fullSplit)
            {
                foreach (CompressionData compData in compDataList)
                {
                    if (compData.Enable)
                    {
                        if (compData.IncludeDescendants)
                        {
                            foreach (string joint in compData.Joints)
                            {
                                if (jointFromFullPath == joint)
                                {
                                    if (compData.GroupNumber < jointCompInfo.GroupNumber)
                                    {
                                        jointCompInfo.Enable = true;
                                        jointCompInfo.GroupNumber = compData.GroupNumber;
                                        jointCompInfo.CompressionValue = compData.CompressionValue;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return jointCompInfo;
        }

        public List<JointCompInfo> GetJointCompInfoList()
        {
            List<CompressionData> compDataList = GetCompressionGroupData();
            m_jointCompInfoList.Clear();
            string jointsFound =  m_comms.Call("HIPC_GetJoints") as string;
            // The DCC is expected to return joint names as one comma-separated string.
            string[] jointsString = jointsFound.Split(new char[] {','});
            foreach (string j in jointsString)
            {
                JointCompInfo jd = InitializeJointCompData(j, compDataList);
                // This must run after InitializeJointCompData, because it compares against the
                // group number that the direct match already stored.
                jd = CorrectJointCompInfo(jd, compDataList);
                m_jointCompInfoList.Add(jd);
            }
            return m_jointCompInfoList;
        }

        /// <summary>
        /// Builds one record per group, such as
        /// "num+1|enable+True|include+True|comp+50|joints+a,b,;". The joints part keeps a trailing
        /// comma and has no closing '|'.
        /// </summary>
        public string GetCompDataAliases()
        {
            string aliases = "";

            List<CompressionData> compDataList = GetCompressionGroupData();
            foreach (CompressionData c in compDataList)
            {
                aliases += AliasKey_Num + "+" + c.GroupNumber.ToString() + "|";
                aliases += AliasKey_Enable + "+" + c.Enable.ToString() + "|";
                aliases += AliasKey_Include + "+" + c.IncludeDescendants.ToString() + "|";
                aliases += AliasKey_compValue + "+" + c.CompressionValue.ToString() + "|";
                aliases += AliasKey_Joints + "+";
                foreach (string j in c.Joints)
                {
                    aliases = aliases + j + ",";
                }
    
                aliases += ";";
            }

            return aliases;
        }


        /// <summary>
        /// Appends controls to those already in the panel rather than replacing them.
        /// </summary>
        public void LoadCompDataAliasesInGui(String aliases)
        {
           
            String[] aliasGroup = aliases.Split(';');

            foreach (String ag in aliasGroup)
            {
                // The saved string ends with ';', so the split leaves a trailing empty entry,
                // which is skipped.
                if (ag == "") continue;
                String[] aliasPart = ag.Split('|');
                CompressionData compData = new CompressionData();
                foreach (String item in aliasPart)
                {
                    String[] aliasKeyValue = item.Split('+');
                    // Keys that are not recognised are ignored, and fields that are missing keep
                    // the defaults of a new CompressionData.
                    switch (aliasKeyValue[0])
                    {
                        case AliasKey_Num:
                            compData.GroupNumber = Convert.ToInt32(aliasKeyValue[1]);
                            break;
                        case AliasKey_Enable:
                            compData.Enable = Convert.ToBoolean(aliasKeyValue[1]);
                            break;
                        case AliasKey_compValue:
                            compData.CompressionValue = Convert.ToInt32(aliasKeyValue[1]);
                            break;
                        case AliasKey_Include:
                            compData.IncludeDescendants = Convert.ToBoolean(aliasKeyValue[1]);
                            break;
                        case AliasKey_Joints:
                            // RemoveEmptyEntries drops the empty name left by the trailing comma
                            // that GetCompDataAliases writes.
                            String[] jointNames = aliasKeyValue[1].Split(",".ToCharArray(),StringSplitOptions.RemoveEmptyEntries);
                            compData.Joints = new List<String>(jointNames);
                            break;
                    }
                }
                NonAvatarCompControl nacc = new NonAvatarCompControl(m_comms);
                nacc.SetCompressionData(compData);
                nacFlowLayoutPanel.Controls.Add(nacc);
                // The handler is attached after SetCompressionData, so loading the values does not
                // go through this form's refresh.
                nacc.OnDataChanged += new NonAvatarCompControl.DataChanged(nacc_OnDataChanged);
            }
        }

        /// <summary>
        /// Counts how often each group number occurs among the controls. At the first number found
        /// more than once, it shows a message and returns false.
        /// </summary>
        private bool ValidGroupNumber()
        {
            List<int> groupNumberList = new List<int>();
            foreach (NonAvatarCompControl c in nacFlowLayoutPanel.Controls)
            {
                groupNumberList.Add(c.GetCompressionData().GroupNumber);
            }

            foreach (int groupNum in groupNumberList)
            {
                int counter = 0;
                foreach (int innerList in groupNumberList)
                {
                    if (groupNum == innerList)
                    {
                        counter++;
                    }
                }
                if (counter > 1)
                {
                    MessageBox.Show("More than two groups have the same group number:" + groupNum);
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region Events

        private void naccToolStripButtonAdd_Click(object sender, EventArgs e)
        {
            AddNewControl();
        }

        /// <summary>
        /// Returns 0 when there are no groups, otherwise the highest group number plus one, so
        /// numbers 0 and 3 give 4. Gaps are not filled.
        /// </summary>
        private int GetNextPriorityNumber()
        {
            List<NonAvatarCompControl> ncclist = GetNonAvatarCompControls();
            if (ncclist.Count == 0)
            {
                return 0;
            }
            else
            {
                return (from NonAvatarCompControl x in ncclist
                        orderby x.GroupNumber descending
                        select x).First().GroupNumber + 1;
            }
        }
        private void AddNewControl()
        {
            NonAvatarCompControl nacc = new NonAvatarCompControl(m_comms);
            nacc.GroupNumber = GetNextPriorityNumber();
            nacFlowLayoutPanel.Controls.Add(nacc);
            nacc.OnDataChanged += new NonAvatarCompControl.DataChanged(nacc_OnDataChanged);
        }

             

        private void nacToolStripButtonShowAllJoints_Click(object sender, EventArgs e)
        {
            // The table is rebuilt from the current group settings before it is shown in the modal
            // form.
            List<JointCompInfo> jcl = GetJointCompInfoList();

            NonAvatarCompDataForm form = new NonAvatarCompDataForm(jcl);
            form.ShowDialog();
        }

        private void nacToolStripButtonOK_Click(object sender, EventArgs e)
        {
        }

        private void nacToolStripButtonCancel_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes the form when it is shown as a modal dialog.
            DialogResult = DialogResult.Cancel;
        }
        #endregion

        public Form GetForm()
        {
            return this;
        }


        public Dictionary<string, string> GetAliases()
        {
            // All groups are stored as a single entry under the NAC key.
            return new Dictionary<string, string> { { NAC, GetCompDataAliases() } };
        }

        public void SetAliases(Dictionary<string, string> aliases)
        {
            if (aliases.ContainsKey(NAC))
            {
                LoadCompDataAliasesInGui(aliases[NAC]);
            }
            // After loading, at least one group control is always present, even when no aliases
            // were stored.
            if (GetNonAvatarCompControls().Count == 0)
            {
                AddNewControl();
            }

        }

        public List<NonAvatarCompControl> GetNonAvatarCompControls()
        {
            List<NonAvatarCompControl> naclist = new List<NonAvatarCompControl>();
            foreach (Control c in nacFlowLayoutPanel.Controls)
            {
                if (c is NonAvatarCompControl)
                {
                    naclist.Add(c as NonAvatarCompControl);
                }
            }
            return naclist;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // If the check fails, DialogResult stays unset and the dialog remains open for
            // editing.
            if (ValidGroupNumber())
            {
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Reorders the controls by ascending group number. Sorting ascending and then reversing
        /// moves the highest number to index 0 first and the lowest number last, so groups 2, 0, 1
        /// end up as 0, 1, 2.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            List<NonAvatarCompControl> naclist = GetNonAvatarCompControls();
            // Layout is suspended so the panel arranges the controls once, not after every move.
            nacFlowLayoutPanel.SuspendLayout();
            foreach (NonAvatarCompControl c in (from NonAvatarCompControl x in naclist orderby x.GroupNumber select x).Reverse())
            {
                nacFlowLayoutPanel.Controls.SetChildIndex(c, 0);
            }
            nacFlowLayoutPanel.ResumeLayout();
        }
    }
}
