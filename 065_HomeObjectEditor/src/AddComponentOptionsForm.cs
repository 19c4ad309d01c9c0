/*
 * Small modal question asking whether a game spawner is an arcade or a mini game spawner;
 * ArcadeGameSpawner reports the radio choice, which is arcade unless changed, and OK closes with
 * DialogResult OK.
 */
using System;
using System.Windows.Forms;

namespace Home.ObjectEditor
{
    public partial class AddComponentOptionsForm : Form
    {
        public AddComponentOptionsForm()
        {
            InitializeComponent();

            buttonOK.Text = ApplicationLocalisation.Instance.GetPhrase("OK");
            label1.Text = ApplicationLocalisation.Instance.GetPhrase("AddArcadeOrMiniGame");
        }

        public bool ArcadeGameSpawner
        {
            get 
            {
                return radioButtonArcade.Checked;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
