/*
 * Edits one Locomotion through a fixed dialog: the constructor fills four fields from the object
 * and lays them out, and the OK handler checks the entries and writes them back. The object is
 * changed only when every check passes, so Cancel or closing the window leave it as it was.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using Home.Anim.Repertoire;

namespace Home.RepertoireEditor
{
    /// <summary>
    /// Dialog for one locomotion of a state: resource, animation type, speed and optional
    /// threshold. It edits the Locomotion it is given (a new one when none is) and keeps it on OK.
    /// </summary>
    public class LocomotionForm : Form
    {
        private Locomotion m_locomotion;
        private ComboBox ResourceComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220 };
        private ComboBox AnimTypeComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220 };
        private TextBox SpeedTextBox = new TextBox { Width = 220 };
        private TextBox ThresholdTextBox = new TextBox { Width = 220 };

        public LocomotionForm() : this(new Locomotion())
        {
        }

        public LocomotionForm(Locomotion locomotion)
        {
            m_locomotion = locomotion;
            Text = "Locomotion";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new System.Drawing.Size(330, 170);

            // A resource matching none in the manager's list leaves the box unselected, so OK then
            // asks for one.
            foreach (string resource in RepertoireManager.Instance.GetResourceList())
            {
                ResourceComboBox.Items.Add(resource);
                if (resource == locomotion.Resource)
                    ResourceComboBox.SelectedIndex = ResourceComboBox.Items.Count - 1;
            }
            AnimTypeComboBox.Items.AddRange(Enum.GetNames(typeof(Animation.AnimationType)));
            // The list index is used as the enum value both ways; GetNames lists names in value
            // order, so this holds while the values run 0, 1, 2 without gaps.
            AnimTypeComboBox.SelectedIndex = (int)locomotion.AnimationType;
            // Invariant culture keeps the decimal point, so 1.5 shows and parses as 1.5 in any
            // locale.
            SpeedTextBox.Text = locomotion.Speed.ToString(CultureInfo.InvariantCulture);
            ThresholdTextBox.Text = locomotion.Threshold.HasValue ? locomotion.Threshold.Value.ToString(CultureInfo.InvariantCulture) : "";

            string[] labels = { "Resource", "Type", "Speed", "Threshold" };
            Control[] fields = { ResourceComboBox, AnimTypeComboBox, SpeedTextBox, ThresholdTextBox };
            for (int i = 0; i < fields.Length; i++)
            {
                // Rows are 28 px apart and labels sit 3 px below their fields to line up the text:
                // Speed, row 2, has its label at 69 and its box at 66.
                Controls.Add(new Label { Text = labels[i], Left = 10, Top = 13 + i * 28, Width = 80 });
                fields[i].Left = 95;
                fields[i].Top = 10 + i * 28;
                Controls.Add(fields[i]);
            }
            // OK has no DialogResult, so a click closes nothing by itself; OKButton_Click closes
            // only after the checks pass.
            Button ok = new Button { Text = "OK", Left = 160, Top = 130 };
            Button cancel = new Button { Text = "Cancel", Left = 245, Top = 130, DialogResult = DialogResult.Cancel };
            ok.Click += OKButton_Click;
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public Locomotion Locomotion
        {
            get { return m_locomotion; }
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // threshold needs a start value because the && may skip the TryParse that assigns it.
            float speed, threshold = 0;
            // Trimmed so blanks mean no threshold; the speed is not trimmed, but
            // NumberStyles.Float allows surrounding white space.
            string thresholdText = ThresholdTextBox.Text.Trim();
            // Checks stop at the first failure, which shows a message and keeps the dialog open.
            if (ResourceComboBox.SelectedItem == null)
                MessageBox.Show("Please specify an animation resource.");
            else if (!float.TryParse(SpeedTextBox.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out speed))
                MessageBox.Show("Please enter a number for the speed.");
            else if (thresholdText.Length > 0 && !float.TryParse(thresholdText, NumberStyles.Float, CultureInfo.InvariantCulture, out threshold))
                MessageBox.Show("Please enter a number for the threshold, or leave it empty.");
            else
            {
                m_locomotion.Resource = ResourceComboBox.SelectedItem as string;
                m_locomotion.AnimationType = (Animation.AnimationType)AnimTypeComboBox.SelectedIndex;
                m_locomotion.Speed = speed;
                m_locomotion.Threshold = thresholdText.Length > 0 ? threshold : null;
                DialogResult = DialogResult.OK;
                Close();
            }
        }
    }
}
