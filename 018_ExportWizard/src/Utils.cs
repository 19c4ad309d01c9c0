using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ExportWizard
{
    /// <summary>Helpers for the choosers, which hold KeyValuePair items (key: id, value: caption).</summary>
    public static class Utils
    {
        public static KeyValuePair<string, string> GetPair(string key, string value)
        {
            return new KeyValuePair<string, string>(key, value);
        }

        /// <summary>The id of a chooser item; null for no item.</summary>
        public static string GetKey(object item)
        {
            return item == null ? null : ((KeyValuePair<string, string>)item).Key;
        }

        public static string GetValue(object item)
        {
            return item == null ? null : ((KeyValuePair<string, string>)item).Value;
        }

        /// <summary>Selects the item with that id; the selection is left as it is when none has it.</summary>
        public static void SelectItemWithKey(ComboBox box, string key)
        {
            for (int i = 0; i < box.Items.Count; i++)
            {
                if (GetKey(box.Items[i]) == key)
                {
                    box.SelectedIndex = i;
                    return;
                }
            }
        }

        /// <summary>
        /// Gives the form the colours of the DCC that started it (Maya's dark grey) and centres it
        /// on the DCC's window when one is given.
        /// </summary>
        public static void InitLookAndFeel(string dcc, IntPtr hostWnd, Form form)
        {
            if (string.Equals(dcc, "Maya", StringComparison.OrdinalIgnoreCase))
            {
                form.BackColor = Color.FromArgb(68, 68, 68);
                form.ForeColor = Color.FromArgb(220, 220, 220);
            }
            form.StartPosition = hostWnd == IntPtr.Zero ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
        }
    }
}
