/*
 * Dialog that lists the component definitions an object can still take and reports which of them
 * the user picked. The constructor fills the sorted, multi-select list from the object manager's
 * available components. It skips "header" and any component the object already holds. Clicking
 * entries shows the description of the selected definition in the borderless text box below.
 * Callers read Selection once ShowDialog has returned OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Home.Object;

namespace Home.ObjectEditor
{
	public partial class AddComponentForm : Form
	{
		private List<string> m_descriptions;

		private string m_selectedComponent = "";
		/// <summary>
		/// Name of the definition last reported by SelectedIndexChanged; stays an empty string
		/// until the user selects something.
		/// </summary>
		public string SelectedComponent { get { return m_selectedComponent; } }

		/// <summary>
		/// Returns one Component name per highlighted row, or an empty array when nothing is
		/// highlighted.
		/// </summary>
		public string[] Selection
		{
			get
			{
                int count = this.AddComponentListBox.SelectedItems.Count;
                string[] result = new string[count];
                for (int i = 0; i < count; i++)
                {
                    // The cast works because the constructor adds only ComponentDefinition objects
                    // to the list.
                    var item = this.AddComponentListBox.SelectedItems[i] as ComponentDefinition;
                    result[i] = item.Component;
                }
                return result;
			}
		}
        public AddComponentForm( IObjectDef o )
		{
			InitializeComponent();

            this.Text = ApplicationLocalisation.Instance.GetPhrase("AddComponentBoxTitle");
            this.AbortButton.Text = ApplicationLocalisation.Instance.GetPhrase("AddComponentBoxAbortButton");
            this.AddButton.Text = ApplicationLocalisation.Instance.GetPhrase("AddComponentBoxAddButton");
			this.DescriptionTextBox.Text = "";

			m_descriptions = new List<string>();

			foreach ( var name in ObjectManager.Instance.AvailableComponents )
			{
				// Example: for an object that already has "light", neither "light" nor "header"
				// appears, so the same component cannot be offered twice.
				if ( name != "header" && !o.Components.ContainsKey( name ) )
				{
					var definition = ObjectManager.Instance.GetComponentDefinition( name );
					this.AddComponentListBox.Items.Add( definition );
				}
			}

			this.AddComponentListBox.DisplayMember = "DisplayName";
			if ( this.AddComponentListBox.SelectedItem != null )
			{
				this.DescriptionTextBox.Text = ((ComponentDefinition)AddComponentListBox.SelectedItem).Description;
			}
		}


        private void AddComponentListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
			// With several rows highlighted, SelectedItem is the first of them, so the description
			// follows that row; when the selection is cleared it is null and the previous
			// description stays.
			var def = (ComponentDefinition)( (ListBox)sender ).SelectedItem;
			if ( def != null )
			{
				m_selectedComponent = def.Component;
				this.DescriptionTextBox.Text = def.Description; 
			}
        }

        private void AddButton_Click(object sender, EventArgs e)
        {
            // The Add button's DialogResult is OK, so closing here makes ShowDialog return OK.
            this.Close();
        }
    }
}
