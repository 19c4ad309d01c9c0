/*
 * Lets the user pick joints from a list fetched through DccComms. The constructor queries the
 * joint names immediately, so the connection must be usable before the form is created. Clicking
 * OK copies the highlighted names into a list that GetJointsSelected returns after the dialog
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Home.Editors;
using DccComms;

namespace ExportWizard.OptionsForms
{
    public partial class NonAvatarJointSelectForm : Form
    {
        private DccComms.DccComms comms = null;

        List<string> selectedJoints = new List<string>();


        public NonAvatarJointSelectForm(DccComms.DccComms _comms)
        {
            InitializeComponent();

            comms = _comms;

            LoadJoints(comms);
        }

        /// <summary> 
        /// Load joints by querrying pipeline via DCCComms.
        /// </summary>
        private void LoadJoints(DccComms.DccComms comms)
        {
            // Expects one comma-separated string of names; for example, "hip, spine" becomes the
            // items "hip" and "spine" after trimming, and the ListView then sorts them in
            // ascending order.
            string jointString = comms.Call("HIPC_GetJoints") as string;
            string[] joints = jointString.Split(',');

            foreach (string jointNameWithWord in joints)
            {
                string jointName = jointNameWithWord.Trim();
                ListViewItem listViewItem = new ListViewItem();
                listViewItem.Text = jointName;
                nacajListView.Items.Add(listViewItem);
            }
        }

        /// <summary>
        /// Returns the live list itself; it stays empty after Cancel.
        /// </summary>
        public List<string> GetJointsSelected( )
        {
            return selectedJoints;
        }


        private void nacajButtonOK_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem listViewItem in nacajListView.SelectedItems)
            {
                 // Selected items are appended, so a second OK click adds the same names again.
                 selectedJoints.Add(listViewItem.Text);
            }

            this.DialogResult = DialogResult.OK;
        }

        private void nacajButtonCanel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

    }
}
