/*
 * Offers a choice between the default menu and a custom set of menu items. The custom set is
 * stored as a space-separated string of item keys and is converted to and from the list box
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Home.Core;

namespace Home.Object.Controls.Dialogs
{
    public partial class ClothingMenuChooser : Form
    {
        #region public members

        public bool UseDefault
        {
            get { return radioButtonUseDefault.Checked; }
            set
            {
                radioButtonUseDefault.Checked = value;
                // Sets both radios explicitly so they always hold opposite states.
                radioButtonUseCustom.Checked = !value;
            }
        }

        public string CustomMenu
        {
            get { return GetMenuStringFromListBox(); }
            set { UpdateListBoxFromMenuString( value ); }
        }

        #endregion

        #region constructor

        public ClothingMenuChooser()
        {
            InitializeComponent();

            this.listBox1.DataSource = HomeIds.GetClothingMenuItemKvpList();
            // Ties the list's visibility to the Custom radio, so the list shows only when Custom
            // is checked.
            this.listBox1.DataBindings.Add( "Visible", this.radioButtonUseCustom, "Checked" );
            // Each item is a key/value pair: the key goes into the menu string and the value is
            // what the list displays.
            this.listBox1.ValueMember = "Key";
            this.listBox1.DisplayMember = "Value";
        }

        #endregion

        #region private methods

        private void UpdateListBoxFromMenuString( string menuString )
        {
            // Splits on single spaces, so "hat coat" selects the items keyed hat and coat and
            // deselects all others; keys with no matching item are ignored.
            List<string> menuItems = new List<string>( menuString.Split( " ".ToCharArray() ) );
            for ( int i = 0; i < this.listBox1.Items.Count; i++ )
            {
                KeyValuePair<string, string> kvp = (KeyValuePair<string, string>)this.listBox1.Items[i];
                bool select = menuItems.Contains( kvp.Key );
                this.listBox1.SetSelected( i, select );
            }
        }

        private string GetMenuStringFromListBox()
        {
            List<string> menuItems = new List<string>();

            foreach ( int i in this.listBox1.SelectedIndices )
            {
                KeyValuePair<string, string> kvp = (KeyValuePair<string, string>)this.listBox1.Items[i];
                menuItems.Add( kvp.Key );
            }

            // Keys are joined in list order, not in the order they were picked; no selection gives
            // an empty string.
            string menuString = string.Join( " ", menuItems.ToArray() );

            return menuString;
        }

        #endregion

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // When shown with ShowDialog, setting DialogResult also closes the dialog.
            this.DialogResult = DialogResult.OK;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
