/*
 * Holds one group's settings in its child controls plus a private joint list, and copies them to
 * and from CompressionData with a fresh copy of the list each way, so the caller and the control
 * never share that list. The joints come only from the selection dialog or SetCompressionData. The
 * label does not show that list but the joint info RefreshUi is given, filtered to this group.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ExportWizard.OptionsForms
{
    /// <summary>
    /// One compression group of a non-avatar animation: enabled, group number (lower wins where
    /// groups share a joint), compression value, whether the joints' descendants belong to it, and
    /// its joints, picked from the host's joints. Any change raises OnDataChanged; RefreshUi shows
    /// the joints the group ends up holding.
    /// </summary>
    public class NonAvatarCompControl : UserControl
    {
        public delegate void DataChanged();
        public event DataChanged OnDataChanged;

        private readonly DccComms.DccComms _comms;
        private readonly CheckBox enableCheckBox = new CheckBox { Text = "Group", Location = new Point(0, 2), Size = new Size(60, 20), Checked = true };
        private readonly NumericUpDown groupUpDown = new NumericUpDown { Location = new Point(60, 2), Size = new Size(45, 20) };
        private readonly NumericUpDown valueUpDown = new NumericUpDown { Location = new Point(110, 2), Size = new Size(50, 20), Maximum = 100 };
        private readonly CheckBox includeCheckBox = new CheckBox { Text = "Descendants", Location = new Point(165, 2), Size = new Size(95, 20) };
        private readonly Button jointsButton = new Button { Text = "Joints...", Location = new Point(265, 0), Size = new Size(70, 23) };
        private readonly Label jointsLabel = new Label { Location = new Point(0, 26), Size = new Size(340, 20) };
        private List<string> _joints = new List<string>();

        public NonAvatarCompControl(DccComms.DccComms comms)
        {
            _comms = comms;
            Controls.AddRange(new Control[] { enableCheckBox, groupUpDown, valueUpDown, includeCheckBox, jointsButton, jointsLabel });
            Size = new Size(340, 48);
            enableCheckBox.CheckedChanged += delegate { Changed(); };
            groupUpDown.ValueChanged += delegate { Changed(); };
            valueUpDown.ValueChanged += delegate { Changed(); };
            includeCheckBox.CheckedChanged += delegate { Changed(); };
            jointsButton.Click += jointsButton_Click;
        }

        private void Changed()
        {
            // With no subscriber, a change is simply ignored.
            if (OnDataChanged != null)
                OnDataChanged();
        }

        private void jointsButton_Click(object sender, EventArgs e)
        {
            NonAvatarJointSelectForm form = new NonAvatarJointSelectForm(_comms);
            // Only OK replaces the joints; cancelling keeps the earlier list and raises nothing.
            if (form.ShowDialog(this) == DialogResult.OK)
            {
                _joints = new List<string>(form.GetJointsSelected());
                Changed();
            }
        }

        public int GroupNumber
        {
            get { return (int)groupUpDown.Value; }
            // Outside 0 to 100, the NumericUpDown defaults, the setter throws.
            set { groupUpDown.Value = value; }
        }

        public CompressionData GetCompressionData()
        {
            CompressionData data = new CompressionData();
            data.Enable = enableCheckBox.Checked;
            data.GroupNumber = GroupNumber;
            data.CompressionValue = (int)valueUpDown.Value;
            data.IncludeDescendants = includeCheckBox.Checked;
            data.Joints = new List<string>(_joints);
            return data;
        }

        public void SetCompressionData(CompressionData data)
        {
            enableCheckBox.Checked = data.Enable;
            GroupNumber = data.GroupNumber;
            valueUpDown.Value = data.CompressionValue;
            includeCheckBox.Checked = data.IncludeDescendants;
            // Assigned after the controls, so an OnDataChanged raised by the four assignments
            // above still sees the previous joints, and no event follows this line.
            _joints = new List<string>(data.Joints);
        }

        public void RefreshUi(List<JointCompInfo> joints)
        {
            // For example, hip (enabled, group 1), knee (enabled, group 2) and neck (disabled,
            // group 1) with GroupNumber 1 show "hip".
            jointsLabel.Text = string.Join(", ", joints.Where(j => j.Enable && j.GroupNumber == GroupNumber).Select(j => j.Name));
        }
    }
}
