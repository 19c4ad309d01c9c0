using System.Collections.Generic;
using System.Windows.Forms;

namespace Home.Editors
{
    public static class BindingHelper
    {
        /// <summary>
        /// Fills the combo box with the pairs' values (the shown texts) and binds its selected key
        /// to the named property of dataSource, written back when the selection changes.
        /// </summary>
        public static void BindComboBox(ComboBox comboBox, object dataSource, string propertyName, List<KeyValuePair<string, string>> pairs)
        {
            comboBox.DataBindings.Clear();
            comboBox.DisplayMember = "Value";
            comboBox.ValueMember = "Key";
            comboBox.DataSource = pairs;
            comboBox.DataBindings.Add(new Binding("SelectedValue", dataSource, propertyName, true, DataSourceUpdateMode.OnPropertyChanged));
        }
    
        /// <summary>The same, with the keys and their shown texts in two arrays of one length.</summary>
        public static void BindComboBox(ComboBox comboBox, object dataSource, string propertyName, string[] keys, string[] texts)
        {
            List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < keys.Length; i++)
                pairs.Add(new KeyValuePair<string, string>(keys[i], texts[i]));
            BindComboBox(comboBox, dataSource, propertyName, pairs);
        }
    }
}
