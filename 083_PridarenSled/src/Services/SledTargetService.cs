/*
 * Keeps the debug targets (name, host, port) and the selected one. It saves them in the settings
 * as an XML string through the Targets property and edits them in SledTargetsForm. The form works
 * on copies of the targets. Only when it returns OK does the service replace its list and
 * selection with the form's. The selection is stored by object identity, and by name when loaded
 * from settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.PropertyEditing;
using Pridaren.Editors.Services;

namespace Pridaren.Sled.Shared
{
    /// <summary>
    /// The debug targets the user has set up (name, host, port), kept in the settings, and the
    /// one selected to connect to.
    /// </summary>
    public class SledTargetService : PluginBase
    {
        private readonly List<Target> m_targets = new List<Target>();
        private Target m_selected;

        /// <summary>The port a new target gets.</summary>
        public int DefaultPortNumber { get; set; }

        /// <summary>Only one target is selected at a time.</summary>
        public bool SingleSelectionMode { get; set; }

        protected override bool Init(PluginDictionary plugins)
        {
            ISettingsService settings = plugins.TryGetPlugin<ISettingsService>();
            // Registers Targets under a fixed Guid so the settings service can read and write the
            // XML string.
            if (settings != null)
                settings.RegisterSettings(new Guid("{7C1D6E52-3F0A-4B8E-9D21-5A6B4C3E2F10}"),
                    new PropertyDescriptorCollection(new PropertyDescriptor[] { new BoundPropertyDescriptor(this, "Targets", "Targets", "Target", "Debug targets") }));
            return base.Init(plugins);
        }

        public IEnumerable<Target> GetAllTargets()
        {
            // Returns a copy of the array, so callers can't change the stored list through it.
            return m_targets.ToArray();
        }

        public Target GetSelectedTarget()
        {
            return m_selected;
        }

        public void SelectTarget(string name)
        {
            // The first target with that exact name, or null when none matches.
            m_selected = m_targets.Find(t => t.Name == name);
        }

        public DialogResult ShowTargetDialog()
        {
            using (SledTargetsForm form = new SledTargetsForm(m_targets, m_selected, DefaultPortNumber))
            {
                DialogResult result = form.ShowDialog();
                // On Cancel the stored list is left alone; the form edited only its own copies.
                if (result == DialogResult.OK)
                {
                    m_targets.Clear();
                    m_targets.AddRange(form.Targets);
                    // The selection is one of the form's target objects, which the list now holds,
                    // so the selected flag in Targets is found by reference.
                    m_selected = form.SelectedTarget;
                }
                return result;
            }
        }

        /// <summary>The targets as XML, for the settings.</summary>
        public string Targets
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement("Targets");
                doc.AppendChild(root);
                foreach (Target target in m_targets)
                {
                    XmlElement elem = doc.CreateElement("Target");
                    elem.SetAttribute("name", target.Name);
                    elem.SetAttribute("host", target.Host);
                    elem.SetAttribute("port", target.Port.ToString());
                    // Marks the selected target by reference equality. For example,
                    // "<Targets><Target name="ps" host="localhost" port="9000" selected="1"
                    // /></Targets>".
                    elem.SetAttribute("selected", target == m_selected ? "1" : "0");
                    root.AppendChild(elem);
                }
                return doc.InnerXml;
            }
            set
            {
                // The list and selection are cleared first; a null or empty string leaves no
                // targets.
                m_targets.Clear();
                m_selected = null;
                if (string.IsNullOrEmpty(value))
                    return;
                XmlDocument doc = new XmlDocument { XmlResolver = null };
                doc.LoadXml(value);
                foreach (XmlElement elem in doc.DocumentElement.SelectNodes("Target"))
                {
                    // A port that is not an integer makes int.Parse throw, and the targets read so
                    // far stay in the list. Missing attributes read as empty strings.
                    Target target = new Target(elem.GetAttribute("name"), elem.GetAttribute("host"), int.Parse(elem.GetAttribute("port")));
                    m_targets.Add(target);
                    // When several elements are marked, the last one wins.
                    if (elem.GetAttribute("selected") == "1")
                        m_selected = target;
                }
            }
        }
    }

    /// <summary>Lists the targets; adds, changes and removes them and picks the one to connect to.</summary>
    public class SledTargetsForm : Form
    {
        private readonly ListView m_list = new ListView();
        private readonly TextBox m_name = new TextBox();
        private readonly TextBox m_host = new TextBox();
        private readonly NumericUpDown m_port = new NumericUpDown();

        /// <summary>
        /// Each target is copied, so Change edits the copies and not the caller's objects. The
        /// selection is matched by name.
        /// </summary>
        public SledTargetsForm(IEnumerable<Target> targets, Target selected, int defaultPort)
        {
            Text = "Manage Targets";
            ClientSize = new Size(420, 260);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;

            m_list.View = View.Details;
            m_list.FullRowSelect = true;
            m_list.HideSelection = false;
            m_list.MultiSelect = false;
            m_list.Columns.Add("Name", 140);
            m_list.Columns.Add("Host", 140);
            m_list.Columns.Add("Port", 60);
            m_list.SetBounds(8, 8, 404, 130);
            foreach (Target target in targets)
            {
                ListViewItem item = Add(new Target(target.Name, target.Host, target.Port));
                item.Selected = selected != null && target.Name == selected.Name;
            }
            // Selecting a row copies its values into the edit boxes, ready for Change.
            m_list.SelectedIndexChanged += (s, e) =>
            {
                Target t = SelectedTarget;
                if (t != null) { m_name.Text = t.Name; m_host.Text = t.Host; m_port.Value = t.Port; }
            };

            Controls.Add(new Label { Text = "Name:", Location = new Point(8, 150), AutoSize = true });
            Controls.Add(new Label { Text = "Host:", Location = new Point(8, 178), AutoSize = true });
            Controls.Add(new Label { Text = "Port:", Location = new Point(8, 206), AutoSize = true });
            m_name.SetBounds(60, 146, 160, 20);
            m_host.SetBounds(60, 174, 160, 20);
            m_host.Text = "localhost";
            m_port.Maximum = 65535;
            // NumericUpDown throws when the value is outside 0 to 65535.
            m_port.Value = defaultPort;
            m_port.SetBounds(60, 202, 80, 20);
            Controls.AddRange(new Control[] { m_list, m_name, m_host, m_port });

            // Adds only when a name is typed, and selects the new row, which also loads it into
            // the edit boxes.
            AddButton("Add", 240, 146, (s, e) => { if (m_name.Text.Length > 0) Add(new Target(m_name.Text, m_host.Text, (int)m_port.Value)).Selected = true; });
            AddButton("Change", 240, 174, (s, e) => Change());
            AddButton("Remove", 240, 202, (s, e) => { if (m_list.SelectedItems.Count > 0) m_list.Items.Remove(m_list.SelectedItems[0]); });
            Button ok = AddButton("OK", 256, 230, null);
            ok.DialogResult = DialogResult.OK;
            Button cancel = AddButton("Cancel", 337, 230, null);
            cancel.DialogResult = DialogResult.Cancel;
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public IList<Target> Targets
        {
            get
            {
                // Built fresh from the rows, in list order, on each read.
                List<Target> targets = new List<Target>();
                foreach (ListViewItem item in m_list.Items)
                    targets.Add((Target)item.Tag);
                return targets;
            }
        }

        public Target SelectedTarget
        {
            // Null when no row is selected.
            get { return m_list.SelectedItems.Count > 0 ? (Target)m_list.SelectedItems[0].Tag : null; }
        }

        private ListViewItem Add(Target target)
        {
            ListViewItem item = new ListViewItem(new string[] { target.Name, target.Host, target.Port.ToString() });
            // The row keeps its Target in Tag; Targets, SelectedTarget and Change read it from
            // there.
            item.Tag = target;
            m_list.Items.Add(item);
            return item;
        }

        private void Change()
        {
            Target target = SelectedTarget;
            if (target == null)
                return;
            // Changes the Target object in place, then updates the row's three columns to match.
            target.Name = m_name.Text;
            target.Host = m_host.Text;
            target.Port = (int)m_port.Value;
            ListViewItem item = m_list.SelectedItems[0];
            item.SubItems[0].Text = target.Name;
            item.SubItems[1].Text = target.Host;
            item.SubItems[2].Text = target.Port.ToString();
        }

        /// <summary>
        /// Every button is 75 by 24 pixels. A null handler gives a button with no click handler,
        /// used for OK and Cancel, which close the dialog through DialogResult.
        /// </summary>
        private Button AddButton(string text, int x, int y, EventHandler click)
        {
            Button button = new Button { Text = text };
            button.SetBounds(x, y, 75, 24);
            if (click != null)
                button.Click += click;
            Controls.Add(button);
            return button;
        }
    }
}
