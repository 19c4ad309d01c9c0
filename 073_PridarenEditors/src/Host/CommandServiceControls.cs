/*
 * Puts a drop-down list combo box on the tool strip for a control tag, reusing one already there
 * with that tag, fills it with the items and reports later selection changes to the client.
 * m_comboHandlers keeps each tag's handler, so registering again detaches the old one first and
 * only the new client is told.
 */
using System.Windows.Forms;
using Pridaren.Editors.Services;

namespace Pridaren.Editors.Host
{
    public partial class CommandService
    {
        public void RegisterComboBox(object controlTag, object menuTag, string[] items, ICommandControlClient client)
        {
            ToolStripComboBox combo = null;
            foreach (ToolStripItem item in m_toolStrip.Items)
                if (item is ToolStripComboBox && Equals(item.Tag, controlTag))
                    combo = (ToolStripComboBox)item;
            if (combo == null)
            {
                combo = new ToolStripComboBox { Tag = controlTag, DropDownStyle = ComboBoxStyle.DropDownList };
                m_toolStrip.Items.Add(combo);
            }
            else
                combo.SelectedIndexChanged -= m_comboHandlers[controlTag];

            combo.Items.Clear();
            combo.Items.AddRange(items);
            // Selecting the last item fires SelectedIndexChanged while no handler is attached, so
            // the client is not told of this initial choice.
            if (items.Length > 0)
                combo.SelectedIndex = items.Length - 1;
            System.EventHandler handler = (s, e) => client.Update(controlTag, combo.SelectedItem);
            m_comboHandlers[controlTag] = handler;
            combo.SelectedIndexChanged += handler;
        }

        private readonly System.Collections.Generic.Dictionary<object, System.EventHandler> m_comboHandlers = new System.Collections.Generic.Dictionary<object, System.EventHandler>();
    }
}
