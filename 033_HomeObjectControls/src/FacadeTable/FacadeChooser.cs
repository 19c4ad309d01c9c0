/*
 * Two-pane control: a list of named facade groups on the left and, on the right, the stacked
 * facade controls for the selected group. Init picks the groups from the object type, binds the
 * list and builds the first group. Each later selection change rebuilds the right pane, creating
 * every facade through FacadeFactory and attaching it to the stored uuid and scene info. Init is
 * meant to run once, since _facadeInfos is only ever appended to.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Home.Object;
using Home.Object.Controls;
using Home.Dcc.Object;

namespace Home.Object.Controls.FacadeTable
{
    public partial class FacadeChooser : UserControl
    {
        ObjectType _objectType;
        Uuid _uuid;
        List<FacadeInfo> _facadeInfos = new List<FacadeInfo>();
        SceneInfo _sceneInfo;

        public FacadeChooser()
        {
            InitializeComponent();
        }

        private void RefreshFacades()
        {
            // The old facades are disposed, so they drop their handlers on the object.
            Control[] oldFacades = new Control[facadeHolderPanel.Controls.Count];
            facadeHolderPanel.Controls.CopyTo(oldFacades, 0);
            facadeHolderPanel.Controls.Clear();
            foreach (Control oldFacade in oldFacades)
                oldFacade.Dispose();

            if (facadeChooserListBox.SelectedIndex == -1)
            {
                return;
            }

            // SelectedValue is the FacadeInfo itself because no ValueMember is set.
            FacadeInfo info = facadeChooserListBox.SelectedValue as FacadeInfo;

            // The list is copied so that reversing it leaves info.FacadeTypes untouched. Each
            // control docked Top appears above those added before it, so adding in reverse shows
            // the group's own order from top to bottom, with Summary first.
            List<FacadeType> facades = new List<FacadeType>(info.FacadeTypes);
            facades.Reverse();

            foreach (FacadeType type in facades)
            {
                IObjectFacade facade = FacadeFactory.GetObjectFacade(type);
                Control ctrl = facade as Control;
                facade.Attach(this._uuid, this._sceneInfo);
                ctrl.Dock = DockStyle.Top;
                facadeHolderPanel.Controls.Add(ctrl);
            }
        }

        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshFacades();
        }

        /// <summary>
        /// Each object type maps to a fixed set of groups, and every set starts with Summary. The
        /// handler is subscribed after DataSource is set, so binding alone does not rebuild the
        /// pane. The final RefreshFacades call builds the first group even if setting SelectedIndex
        /// to 0 raises no change event.
        /// </summary>
        public void Init(Uuid uuid, ObjectType objectType, SceneInfo sceneInfo)
        {
            this._objectType = objectType;
            this._uuid = uuid;
            this._sceneInfo = sceneInfo;

            switch (_objectType)
            {
                case ObjectType.Furniture:
                    _facadeInfos.Add(new FacadeInfo("Furniture", new List<FacadeType>(new FacadeType[]{ FacadeType.Summary, FacadeType.Header, FacadeType.Furniture })));
                    break;
                case ObjectType.Clothing:
                    _facadeInfos.Add(new FacadeInfo("Info", new List<FacadeType>(new FacadeType[] { FacadeType.Summary, FacadeType.Header, FacadeType.Clothing })));
                    _facadeInfos.Add(new FacadeInfo("Materials", new List<FacadeType>(new FacadeType[] { FacadeType.Summary, FacadeType.Materials })));
                    break;
                default:
                    _facadeInfos.Add(new FacadeInfo("Header", new List<FacadeType>(new FacadeType[] { FacadeType.Summary, FacadeType.Header })));
                    break;
            }

            this.facadeChooserListBox.DataSource = _facadeInfos;
            facadeChooserListBox.DisplayMember = "Name";
            facadeChooserListBox.SelectedIndexChanged += new EventHandler(listBox1_SelectedIndexChanged);
            facadeChooserListBox.SelectedIndex = 0;

            // With a single group the list pane is collapsed; the designer's Panel1MinSize of 0
            // allows a splitter distance of 0.
            if(_facadeInfos.Count == 1)
            {
                splitContainer1.SplitterDistance = 0;
            }

            RefreshFacades();
        }
    }
}
