/*
 * A row made of a check box and a number box from 0 to 100. Title, Active and Value pass straight
 * through to those two controls, and Id is a tag the caller sets, used here only as the UserFocus
 * argument. The mouse entering the row or either child, or keyboard focus entering it, all raise
 * the same event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ExportWizard.OptionsForms
{
    /// <summary>
    /// One avatar joint group of the animation compression preset: its title, whether it is
    /// compressed (Active) and the compression value. Pointing at it or entering it raises
    /// UserFocus with the group's Id.
    /// </summary>
    public class AnimCompressionControl : UserControl
    {
        public delegate void UserFocused(string id);
        public event UserFocused UserFocus;

        private readonly CheckBox activeCheckBox = new CheckBox();
        private readonly NumericUpDown valueUpDown = new NumericUpDown();

        public AnimCompressionControl()
        {
            activeCheckBox.Location = new Point(0, 2);
            activeCheckBox.Size = new Size(130, 20);
            valueUpDown.Location = new Point(135, 2);
            valueUpDown.Size = new Size(50, 20);
            valueUpDown.Maximum = 100;
            Controls.Add(activeCheckBox);
            Controls.Add(valueUpDown);
            Size = new Size(190, 24);
            // Only the two children added above get the handler; a control added later would not
            // raise UserFocus on mouse entry.
            foreach (Control c in Controls)
                c.MouseEnter += delegate { OnUserFocus(); };
            MouseEnter += delegate { OnUserFocus(); };
            Enter += delegate { OnUserFocus(); };
        }

        private void OnUserFocus()
        {
            // Nothing is raised when there is no subscriber; Id is passed as set, and it is null
            // if never assigned.
            if (UserFocus != null)
                UserFocus(Id);
        }

        private readonly ToolTip toolTip = new ToolTip();

        public void SetToolTipText(string text)
        {
            toolTip.SetToolTip(activeCheckBox, text);
            toolTip.SetToolTip(valueUpDown, text);
        }

        public string Id { get; set; }

        public string Title
        {
            get { return activeCheckBox.Text; }
            set { activeCheckBox.Text = value; }
        }

        public int Value
        {
            get { return (int)valueUpDown.Value; }
            // NumericUpDown throws for values outside 0 to 100, so callers must keep within that
            // range.
            set { valueUpDown.Value = value; }
        }

        public bool Active
        {
            get { return activeCheckBox.Checked; }
            set { activeCheckBox.Checked = value; }
        }
    }
}
