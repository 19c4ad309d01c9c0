/*
 * A language drop-down above a two-column list of references and phrases for one object. SetObject
 * stores the object and Fill rebuilds the rows. Fill runs again whenever the language changes, so
 * the rows follow the language picked.
 */
using System.Windows.Forms;
using Home.Object;

namespace Home.ObjectEditor
{
    /// <summary>
    /// Shown in place of the property grid when the object's localisation is selected: the
    /// object's localised items with their phrase in the language picked.
    /// </summary>
    public class LocalisationSettings : UserControl
    {
        private readonly ComboBox m_language = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ListView m_items = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
        private IObjectDef m_object;

        public LocalisationSettings()
        {
            Dock = DockStyle.Fill;
            m_language.Items.AddRange(ObjectManager.SupportedLanguages);
            // SupportedLanguages needs at least one entry, or setting index 0 throws. The handler
            // is attached afterwards, so this selection does not run Fill.
            m_language.SelectedIndex = 0;
            m_language.SelectedIndexChanged += (s, e) => Fill();
            m_items.Columns.Add(ApplicationLocalisation.Instance.GetPhrase("Reference"), 120);
            m_items.Columns.Add(ApplicationLocalisation.Instance.GetPhrase("Phrase"), 240);
            // The list is added before the top-docked combo; WinForms docks the last-added control
            // first, so the combo takes the top strip and the list fills the rest.
            Controls.Add(m_items);
            Controls.Add(m_language);
        }

        public void SetObject(IObjectDef o)
        {
            m_object = o;
            Fill();
        }

        private void Fill()
        {
            // Cleared first, so a null object leaves an empty list rather than the previous
            // object's rows.
            m_items.Items.Clear();
            if (m_object == null)
            {
                return;
            }
            string language = (string)m_language.SelectedItem;
            foreach (ObjectLocalisedItem item in m_object.LocalisedItems)
            {
                m_items.Items.Add(new ListViewItem(new[] { item.Reference, item.GetLocalisedPhrase(language) }));
            }
        }
    }
}
