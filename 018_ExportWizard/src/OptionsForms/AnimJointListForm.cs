/*
 * The joint list is filled once, in the constructor, from the DCC's reply, and the list lets
 * several rows be selected with Shift and Ctrl.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ExportWizard.OptionsForms
{
    /// <summary>
    /// Picks joints of the scene open in the DCC (asked for with HIPC_GetJoints); SelectedJoints
    /// gives the picked names joined by ", ".
    /// </summary>
    public class AnimJointListForm : Form
    {
        private readonly ListBox jointList = new ListBox { Dock = DockStyle.Fill, SelectionMode = SelectionMode.MultiExtended };

        public AnimJointListForm()
        {
            Text = "Joints";
            Size = new Size(250, 400);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            Controls.AddRange(new Control[] { jointList, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            string joints = DccComms.DccComms.Get(Options.Get.DccCommsId).Call("HIPC_GetJoints") as string;
            // The reply is split on commas and trimmed, so "hips, spine,neck" becomes "hips",
            // "spine" and "neck"; an empty reply gives one empty row.
            jointList.Items.AddRange(joints.Split(',').Select(j => j.Trim()).ToArray<object>());
        }

        public string SelectedJoints
        {
            // The order follows the list, not the order of the clicks.
            get { return string.Join(", ", jointList.SelectedItems.Cast<string>()); }
        }
    }
}
