using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;

namespace Pridaren.Editors.Host
{
    /// <summary>
    /// Docks registered controls into the main window: a tabbed area for each of left, right,
    /// top, bottom and centre, shown only while it holds a control, with splitters between them.
    /// A control's client is told when the control gains or loses focus, and asked before the
    /// window closes.
    /// </summary>
    public class ControlHostService : PluginBase, IControlHostService
    {
        public ControlHostService(Form mainForm)
        {
            m_mainForm = mainForm;
            m_center = AddArea(DockStyle.Fill, false);
            m_bottom = AddArea(DockStyle.Bottom, true);
            m_top = AddArea(DockStyle.Top, true);
            m_right = AddArea(DockStyle.Right, true);
            m_left = AddArea(DockStyle.Left, true);
            m_mainForm.FormClosing += mainForm_FormClosing;
            foreach (Control area in new Control[] { m_mainForm, m_center })
            {
                area.AllowDrop = true;
                area.DragOver += (s, e) => { if (DragOver != null) DragOver(s, e); };
                area.DragDrop += (s, e) => { if (DragDrop != null) DragDrop(s, e); };
            }
        }

        public event DragEventHandler DragOver;
        public event DragEventHandler DragDrop;

        public Form MainForm { get { return m_mainForm; } }

        public void RegisterControl(Control control, StandardControlGroup group, IControlHostClient client)
        {
            RegisterControl(control, group, null, client);
        }

        public void RegisterControl(Control control, StandardControlGroup group, object image, IControlHostClient client)
        {
            TabControl area = GetArea(group);
            var page = new TabPage(TitleOf(control));
            control.Dock = DockStyle.Fill;
            page.Controls.Add(control);
            Image picture = image as Image;
            if (picture == null && image is string && Plugins != null)
            {
                IImageService images = Plugins.TryGetPlugin<IImageService>();
                picture = images != null ? images.GetImage((string)image) : null;
            }
            if (picture != null)
            {
                if (area.ImageList == null)
                    area.ImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit };
                area.ImageList.Images.Add(picture);
                page.ImageIndex = area.ImageList.Images.Count - 1;
            }
            area.TabPages.Add(page);
            // the tab follows the control's title (a document's path and dirty mark)
            control.TextChanged += control_TextChanged;
            m_clients[control] = client;
            m_pages[control] = page;
            if (client != null)
            {
                control.Enter += (s, e) => client.Activate(control);
                control.Leave += (s, e) => client.Deactivate(control);
            }
            ShowArea(area);
        }

        public void UnregisterControl(Control control)
        {
            // the page is looked up, not taken from control.Parent: a disposed control has left its page
            TabPage page;
            m_pages.TryGetValue(control, out page);
            m_pages.Remove(control);
            control.TextChanged -= control_TextChanged;
            m_clients.Remove(control);
            if (page == null)
                return;
            var area = (TabControl)page.Parent;
            page.Controls.Remove(control);
            area.TabPages.Remove(page);
            page.Dispose();
            ShowArea(area);
        }

        private static string TitleOf(Control control)
        {
            // a text box's Text is its contents: it keeps its name as its title
            return string.IsNullOrEmpty(control.Text) || control is TextBoxBase ? control.Name : control.Text;
        }

        private void control_TextChanged(object sender, EventArgs e)
        {
            TabPage page;
            if (m_pages.TryGetValue((Control)sender, out page))
                page.Text = TitleOf((Control)sender);
        }

        public void Show(Control control)
        {
            var page = control.Parent as TabPage;
            if (page == null)
                return;
            ((TabControl)page.Parent).SelectedTab = page;
            control.Focus();
        }

        private TabControl GetArea(StandardControlGroup group)
        {
            switch (group)
            {
                case StandardControlGroup.Left:
                case StandardControlGroup.Left1:
                case StandardControlGroup.Hierarchy:
                    return m_left;
                case StandardControlGroup.Right:
                    return m_right;
                case StandardControlGroup.Top:
                    return m_top;
                case StandardControlGroup.Bottom:
                case StandardControlGroup.BottomLeft:
                    return m_bottom;
                default:
                    return m_center;
            }
        }

        private TabControl AddArea(DockStyle dock, bool withSplitter)
        {
            var area = new TabControl { Dock = dock, Visible = !withSplitter };
            if (dock == DockStyle.Left || dock == DockStyle.Right)
                area.Width = 240;
            else if (dock != DockStyle.Fill)
                area.Height = 160;
            // A drag held over a tab brings its page to the front, so a drag can go from one tab's control to another's
            // (the palette into the design view, a sound onto the property grid).
            area.AllowDrop = true;
            area.DragOver += (s, e) =>
            {
                Point point = area.PointToClient(new Point(e.X, e.Y));
                for (int i = 0; i < area.TabCount; i++)
                    if (area.GetTabRect(i).Contains(point) && area.SelectedIndex != i)
                        area.SelectedIndex = i;
            };
            // A control added later docks further out, so the splitter goes in before its area.
            if (withSplitter)
            {
                var splitter = new Splitter { Dock = dock, Visible = false };
                m_mainForm.Controls.Add(splitter);
                m_splitters[area] = splitter;
            }
            m_mainForm.Controls.Add(area);
            return area;
        }

        private void ShowArea(TabControl area)
        {
            Splitter splitter;
            if (!m_splitters.TryGetValue(area, out splitter))
                return;
            area.Visible = splitter.Visible = area.TabPages.Count > 0;
        }

        /// <summary>Every client must agree to close its controls before the window closes.</summary>
        private void mainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            foreach (KeyValuePair<Control, IControlHostClient> entry in new List<KeyValuePair<Control, IControlHostClient>>(m_clients))
            {
                if (entry.Value != null && !entry.Value.Close(entry.Key))
                {
                    e.Cancel = true;
                    return;
                }
            }
        }

        private readonly Form m_mainForm;
        private readonly TabControl m_center, m_bottom, m_top, m_right, m_left;
        private readonly Dictionary<TabControl, Splitter> m_splitters = new Dictionary<TabControl, Splitter>();
        private readonly Dictionary<Control, IControlHostClient> m_clients = new Dictionary<Control, IControlHostClient>();
        private readonly Dictionary<Control, TabPage> m_pages = new Dictionary<Control, TabPage>();
    }
}
