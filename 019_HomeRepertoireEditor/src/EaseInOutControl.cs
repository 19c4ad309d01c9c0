/*
 * Edits an EaseInOut object, meaning its blend curve and duration, which the control keeps in its
 * own Tag. The handlers write changes straight into that object. To load the combo box and text
 * box from it, construct the control with an EaseInOut, or construct it with the flag and then
 * call Initialize. Duration text is one number or a colon-separated range, checked and stored on
 * validation or when Enter is pressed.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Home.Anim.Repertoire;

namespace Home.RepertoireEditor
{  
    public partial class EaseInOutControl : UserControl
    {
        public EaseInOutControl(bool inOut)
        {
            // This constructor only creates the model and the layout. The combo box and text box
            // are filled once Initialize is called.
            Tag = new EaseInOut();
            (Tag as EaseInOut).InOut = inOut;
            InitializeComponent();
        }

        public EaseInOutControl(EaseInOut eio)
        {            
	        // A null argument gets a fresh EaseInOut, so the handlers always find an EaseInOut in
	        // Tag.
	        if (eio != null)
	        {
                Tag = eio;
	        }
            else
	        {
                Tag = new EaseInOut();
	        }
            InitializeComponent();            

            InitCurveTypeComboBox();
            InitDurationTextBox();
        }

        public void Initialize(EaseInOut eio)
        {
            if (eio != null)
            {
                Tag = eio;
            }
            else
            {
                Tag = new EaseInOut();
            }

            InitCurveTypeComboBox();
            InitDurationTextBox();
        }

        void InitCurveTypeComboBox()
        {
            curveTypeComboBox.Enabled = true;
            int? index = (int)(Tag as EaseInOut).Curve;
            if (index != null)
            {
                // The items are listed LINEAR then S-CURVE, and the enum value is used directly as
                // the index. Setting it also fires SelectedIndexChanged, which writes the same
                // curve back.
                curveTypeComboBox.SelectedIndex = (int)(Tag as EaseInOut).Curve;
            }
            else
            {
                curveTypeComboBox.SelectedIndex = 0;
            }
        }

        void InitDurationTextBox()
        {
            durationTextBox.Validating += new System.ComponentModel.CancelEventHandler(durationTextBox_Validating);
            durationTextBox.Enabled = true;

            string s = ":";

            EaseInOut eio = Tag as EaseInOut;
            if (eio.Duration == null)
            {
                durationTextBox.Text = "";
                return;
            }

            foreach (string d in eio.Duration.Values)
            {
                s += d + ":";
            }

            // Values are joined behind a leading colon, then the colons at both ends are trimmed.
            // For example, 0.5 and 1.5 give ":0.5:1.5:" and then "0.5:1.5".
            s = s.Trim( new char[] {':'} );

            durationTextBox.Text = s;
        }

        #region Events

        private void durationTextBox_Validating(object sender, CancelEventArgs e)
        {
            if ((Tag as EaseInOut).Duration == null)
            {
                // Empty text with no duration leaves Duration null instead of creating an empty
                // one.
                if (durationTextBox.Text.Length == 0)
                    return;
                (Tag as EaseInOut).Duration = new Duration();
            }

            // Split Time Array
            string[] splits = durationTextBox.Text.Split(new char[] { ':' });
                        
            if (splits.Length == 0)
            {
                e.Cancel = true;
                return;
            }

            // One piece means a single number, and two or more mark a range. For example,
            // "0.5:1.5" gives NUMBER_RANGE.
            if (splits.Length == 1)
            {
                (Tag as EaseInOut).Duration.Type = Duration.DurationType.NUMBER;
            }
            else
            {
                (Tag as EaseInOut).Duration.Type = Duration.DurationType.NUMBER_RANGE;
            }

            (Tag as EaseInOut).Duration.Values.Clear();

            // add vals to array
            float n = 0f;
            foreach (string s in splits)
            {
                // Commas are rejected before parsing because Single.TryParse accepts group
                // separators and can read "1,5" as 15.
                if (s.Contains(","))
                {
                    MessageBox.Show("Please do not use commas when entering float values.");
                    e.Cancel = true;
                    break;
                }
                
                // Values are stored as the typed strings, not the parsed floats. Pieces before a
                // rejected one stay in the list, and e.Cancel keeps focus in the box.
                if (!Single.TryParse(s, out n))
                {
                    MessageBox.Show("Duration value must be a single float or a float range in the form (start:finish)");
                    e.Cancel = true;
                    break;
                }
                (Tag as EaseInOut).Duration.Values.Add(s);
            }
            
        }

        /// <summary>
        /// The index is cast straight to CurveType, which relies on the item order matching the
        /// enum.
        /// </summary>
        private void curveTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            (Tag as EaseInOut).Curve = (EaseInOut.CurveType)curveTypeComboBox.SelectedIndex;
        }

        private void durationTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter applies the text like validation does, but without cancelling. Unlike
            // validation, it creates a Duration even for empty text, which then fails to parse.
            if (e.KeyChar == '\r')
            {                
                if ((Tag as EaseInOut).Duration == null)
                {
                    (Tag as EaseInOut).Duration = new Duration();
                }

                // Split Time Array
                string[] splits = durationTextBox.Text.Split(new char[] { ':' });

                if (splits.Length == 0)
                {
                    return;
                }

                if (splits.Length == 1)
                {
                    (Tag as EaseInOut).Duration.Type = Duration.DurationType.NUMBER;
                }
                else
                {
                    (Tag as EaseInOut).Duration.Type = Duration.DurationType.NUMBER_RANGE;
                }

                (Tag as EaseInOut).Duration.Values.Clear();

                // add vals to array
                float n = 0f;
                foreach (string s in splits)
                {
                    if (s.Contains(","))
                    {
                        MessageBox.Show("Please do not use commas when entering float values.");

                        durationTextBox.Focus();

                        return;
                    }

                    if (!Single.TryParse(s, out n))
                    {
                        MessageBox.Show("Duration value must be a single float or a float range in the form (start:finish)");
                        return;
                    }
                    (Tag as EaseInOut).Duration.Values.Add(s);
                }
                // The key is marked handled only after every piece parses, which stops the Enter
                // character reaching the text box.
                e.Handled = true;
            }
        }
        #endregion
    }
}
