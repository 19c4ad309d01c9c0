/*
 * Shows and edits one clothing entry stored in an ObjectBag. The bag's "item_id" string names the
 * object, and its optional "item_group" string links the entry to a group. RefreshUi reads both
 * attributes, resolves the object through ObjectManager, and fills the info text, the Link
 * checkbox and combo, and the thumbnail. User edits go through SetUuid and SetItemGroupName, which
 * write the bag, refresh the UI and then raise the matching event; a null UUID removes the bag and
 * the view and raises ClothingItemDeleted. While RefreshUi runs, m_uiRefreshing makes the control
 * handlers return early, so refreshing never feeds back into edits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using Home.Object;
using Home.Object.Controls.Selecter;
using Home.Object.Search;
using NameFilter = Home.Object.Controls.Selecter.NameFilter;
using Home.Core;

namespace Home.Object.Controls.Facade
{
    public class ClothingItemView : UserControl
    {
        public delegate void ClothingItemDeletedHandler(object sender, EventArgs e);
        public event ClothingItemDeletedHandler ClothingItemDeleted;
        public delegate void ClothingItemUuidEditedHandler(object sender, EventArgs e);
        public event ClothingItemUuidEditedHandler ClothingItemUuidEdited;
        public delegate void ClothingItemGroupEditedHandler(object sender, EventArgs e);
        public event ClothingItemGroupEditedHandler ClothingItemGroupEdited;

        /// <summary>
        /// The bag this view reads and writes. BagEquals compares against it by reference, and
        /// SetUuid(null) removes it from its parent ObjectList.
        /// </summary>
        private ObjectBag m_itemBag;
        /// <summary>
        /// True only while RefreshUi assigns control values; the combo and checkbox handlers check
        /// it so programmatic changes are not taken as user edits.
        /// </summary>
        private bool m_uiRefreshing = false;

        public ClothingItemView(ObjectBag itemBag)
        {
            InitializeComponent();

            m_itemBag = itemBag;
            RefreshUi();
        }

        public void SetSelectableGroupNames(List<string> names)
        {
            itemGroupComboBox.Items.Clear();
            foreach (var name in names)
            {
                itemGroupComboBox.Items.Add(name);
            }
        }

        /// <summary>
        /// Reference equality, so an owner can find the view that displays a given bag instance.
        /// </summary>
        public bool BagEquals(ObjectBag clothingItemBag)
        {
            return m_itemBag == clothingItemBag;
        }

        /// <summary>
        /// Any exception while reading "item_id" or constructing the Uuid gives null, which callers
        /// treat as "no valid item".
        /// </summary>
        public Uuid GetClothingItemUuid()
        {
            try
            {
                string uuidString = SafeObjectAccess.SafeGetBagString(m_itemBag, "item_id", "");
                return new Uuid(uuidString);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null if the lookup throws; RefreshUi and Explore treat null as an unresolved
        /// item.
        /// </summary>
        public IObjectDef GetClothingItemObject()
        {
            try
            {
                return ObjectManager.Instance.GetObject(GetClothingItemUuid());
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Falls back to defaultValue when no component id is found; Edit passes "Hands" and
        /// RefreshUi passes null.
        /// </summary>
        string GetClothingItemType(string defaultValue)
        {
            string type = SafeObjectAccess.SafeGetClothingObjectComponentId(GetClothingItemUuid());

            if (type != null)
                return type;
            else
                return defaultValue;
        }

        /// <summary>
        /// Returns the rig UUID as a string, or defaultValue when none is found; Edit supplies a
        /// fixed rig id as the default.
        /// </summary>
        string GetClothingItemRig(string defaultValue)
        {
            Uuid uuid = SafeObjectAccess.SafeGetClothingObjectRigUuid(GetClothingItemUuid());

            if (uuid != null)
                return uuid.ToString();

            return defaultValue;
        }

        void SetClothingItemUuid(Uuid uuid)
        {
            // A null UUID leaves the existing "item_id" untouched.
            if (uuid == null)
                return;

            SafeObjectAccess.SafeSetBagString(m_itemBag, "item_id", uuid.ToString());
        }

        public enum ValidationMessageType { None, Wait, Error }

        // Set validation message and update GUI
        public void SetValidationMessage(ValidationMessageType type, List<string> messageList)
        {
            switch (type)
            {
                case ValidationMessageType.Error:
                    labelWarningIcon.Image = Properties.Resources.Error16x16;
                    panelWarning.Visible = true;
                    // The label shows only the count, for example three messages give "Found 3
                    // error(s).", while the full list joined by newlines goes into the tooltip.
                    string listString = String.Join("\n", messageList.ToArray());
                    labelWarningMessage.Text = "Found " + messageList.Count + " error(s).";
                    toolTipValidation.SetToolTip(labelWarningMessage, listString);
                    break;

                case ValidationMessageType.None:
                    // Hides the banner only; the label and tooltip keep their last values until
                    // the next Error or Wait.
                    panelWarning.Visible = false;
                    break;

                case ValidationMessageType.Wait:
                    labelWarningIcon.Image = Properties.Resources.refresh;
                    panelWarning.Visible = true;
                    string text = "Validating... please wait";
                    labelWarningMessage.Text = text;
                    toolTipValidation.SetToolTip(labelWarningMessage, text);
                    break;
            }
        }

        public string GetClothingItemItemGroupName()
        {
            // A missing attribute reads as null, which RefreshUi treats like an empty string,
            // meaning the entry is not linked.
            return SafeObjectAccess.SafeGetBagString(m_itemBag, "item_group", null);
        }

        void SetClothingItemItemGroupName(string name)
        {
            SafeObjectAccess.SafeSetBagString(m_itemBag, "item_group", name);
        }

        void RefreshUi()
        {
            m_uiRefreshing = true;

            // refresh info area
            Uuid itemUuid = GetClothingItemUuid();
            string itemUuidString = (itemUuid == null) ? "Unknown" : itemUuid.ToString();
            IObjectDef itemObj = GetClothingItemObject();
            // Each field falls back to "Unknown" when the object does not resolve.
            string itemType = (itemObj == null) ? ("Unknown") : (HomeIds.GetComponentAltFromId(GetClothingItemType(null)));
            string itemName = (itemObj == null) ? ("Unknown") : (SafeObjectAccess.SafeGetLocalisedNameString(GetClothingItemObject(), "** Localisation Missing **"));
            string itemRig = (itemObj == null) ? ("Unknown") : (SafeObjectAccess.SafeGetClothingObjectRigName(GetClothingItemObject().Uuid, "Unknown Rig"));
            // Builds three lines: name, UUID, then rig and type. A UUID that parses but is not
            // found gives "Unknown", the UUID, then "Unknown - Unknown".
            textBox1.Text = String.Format("{0}\r\n{1}\r\n{2} - {3}", itemName, itemUuidString, itemRig, itemType);

            // refresh item group
            string itemGroupName = GetClothingItemItemGroupName();
            // A null or empty group means unlinked: the checkbox is cleared, and the combo is
            // disabled and blank.
            bool itemGroupUsed = !String.IsNullOrEmpty(itemGroupName);
            itemGroupCheckBox.Checked = itemGroupUsed;
            itemGroupComboBox.Enabled = itemGroupUsed;
            itemGroupComboBox.Text = itemGroupUsed ? itemGroupName : "";
            if (itemGroupUsed)
                itemGroupComboBox.Text = itemGroupName;

            // refresh thumbnail
            chipThumbnail.ThumbnailImage = SafeObjectAccess.GetSmallThumbnail(GetClothingItemObject());

            m_uiRefreshing = false;
        }

        void SetItemGroupName(string name)
        {
            string oldName = GetClothingItemItemGroupName();
            // Compares ordinally, and null differs from empty. An unchanged name returns without a
            // refresh or an event.
            if (String.Equals(oldName, name))
                return;

            // The bag is written and the UI refreshed before the event fires, so listeners see the
            // new state.
            SetClothingItemItemGroupName(name);
            RefreshUi();

            // broadcast item group edited
            if (ClothingItemGroupEdited != null)
                ClothingItemGroupEdited(this, null);
        }

        void SetUuid(Uuid uuid)
        {
            // on null, self destruct
            if (uuid == null)
            {
                (m_itemBag.Parent as ObjectList).Remove(m_itemBag);
                // Removes the bag from the data first, then the view from its container, and only
                // then raises ClothingItemDeleted with this detached view as sender.
                this.Parent.Controls.Remove(this);

                // broadcast item removed
                if (ClothingItemDeleted != null)
                    ClothingItemDeleted(this, null);
            }
            else
            {
                // set attribute in bag
                SetClothingItemUuid(uuid);
                // Refreshes before raising ClothingItemUuidEdited so the displayed info already
                // matches the new item.
                RefreshUi();

                // broadcast item uuid edited
                if (ClothingItemUuidEdited != null)
                    ClothingItemUuidEdited(this, null);
            }
        }

        void itemGroupComboBox_Validated(object sender, EventArgs e)
        {
            if (m_uiRefreshing)
                return;

            // Validated fires after the combo loses focus, so a typed or picked name is committed
            // only then.
            SetItemGroupName(itemGroupComboBox.Text);
        }

        void itemGroupCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_uiRefreshing)
                return;
            
            // Checking links the entry to "default_group"; unchecking writes an empty group name,
            // which counts as unlinked.
            itemGroupComboBox.Visible = itemGroupCheckBox.Checked;
            if (itemGroupComboBox.Visible == false)
                SetItemGroupName(String.Empty);
            else
                SetItemGroupName("default_group");
        }

        void buttonRemove_Click(object sender, EventArgs e)
        {
            var itemObj = GetClothingItemObject();
            string name = SafeObjectAccess.SafeGetLocalisedNameString(itemObj, "");
            string prompt = String.Format("Remove '{0}' from Character Component Collection.\n\nAre you sure?", name);
            string caption = "Confirm Remove";
            // Cancel is the default button, so pressing Enter does not remove; only OK goes on to
            // SetUuid(null).
            if (DialogResult.Cancel == MessageBox.Show(prompt, caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2))
                return;

            // clear attribute in bag, broadcast item removed
            SetUuid(null);
        }

        void buttonBrowse_Click(object sender, EventArgs e)
        {
            Edit();
        }

        void panelInfo_DoubleClick(object sender, EventArgs e)
        {
            Edit();
        }

        void chipThumbnail_DoubleClick(object sender, EventArgs e)
        {
            Edit();
        }

        void textBox1_DoubleClick(object sender, EventArgs e)
        {
            Edit();
        }

        void buttonExplore_Click(object sender, EventArgs e)
        {
            Explore();
        }

        void Edit()
        {
            // The selector is limited to "clothing" metadata. The component, rig and
            // character-component filters are active and pre-filled from the current item, while
            // the UUID and name filters are shown but start inactive.
            var filters = new List<SearchFilter>();
            filters.Add(new MetadataSearchFilter("clothing"));

            var fieldFilters = new List<SearchFilterBase>();
            fieldFilters.Add(new ComponentFilter().Init("clothing", FilterLogicEnabled.Yes, FilterUiVisibile.No));
            fieldFilters.Add(new RigFilter().Init(GetClothingItemRig("00000000-00000000-00000010-00000000"), FilterLogicEnabled.Yes, FilterUiVisibile.Yes));
            fieldFilters.Add(new CharComponentFilter().Init(GetClothingItemType("Hands"), FilterLogicEnabled.Yes, FilterUiVisibile.Yes));
            fieldFilters.Add(new UuidFilter().Init("", FilterLogicEnabled.No, FilterUiVisibile.Yes));
            fieldFilters.Add(new NameFilter().Init("", FilterLogicEnabled.No, FilterUiVisibile.Yes));

            List<IObjectDef> objs = FilteredSelector.GetObjectsFromUser(filters, fieldFilters, true);
            // Only the first returned object is used; an empty result leaves the item as it was.
            bool success = (objs.Count > 0);
            if (success)
            {
                IObjectDef selectedObj = objs[0];

                // make sure we have a selected object
                SetUuid(selectedObj.Uuid);
            }
        }

        void Explore()
        {
            // Does nothing when the item does not resolve to an object.
            if (GetClothingItemObject() == null)
                return;

            String objectFile = ObjectManager.Instance.GetObject(GetClothingItemObject().Uuid).Uri.LocalPath;
            // Forward slashes become backslashes and quotes are stripped before the path is
            // wrapped in quotes, so a path with spaces reaches explorer.exe as one argument.
            Process.Start("explorer.exe", "\"" + objectFile.Replace(@"/", @"\").Replace("\"", "") + "\"");
        }

        private void labelWarningMessage_MouseEnter(object sender, EventArgs e)
        {
            // Turning Active off and on resets the tooltip each time the pointer enters the label.
            toolTipValidation.Active = false;
            toolTipValidation.Active = true;
        }

        /// <summary>
        /// Owns the two tooltips; Dispose releases it.
        /// </summary>
        private IContainer components = null;
        private Button buttonBrowse;
        private Button buttonDelete;
        private Panel panelInfo;
        private Panel panelBorder;
        private Chip chipThumbnail;
        private Panel panelWarning;
        private Label labelWarningMessage;
        private Label labelWarningIcon;
        private ToolTip toolTipValidation;
        private TextBox textBox1;
        private Button buttonExplore;
        private ToolTip toolTipHelp;
        private CheckBox itemGroupCheckBox;
        private ComboBox itemGroupComboBox;
        private Panel panel1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The combo starts disabled and the warning panel hidden until RefreshUi
        /// or SetValidationMessage change them.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ClothingItemView));
            this.panelInfo = new Panel();
            this.itemGroupComboBox = new ComboBox();
            this.itemGroupCheckBox = new CheckBox();
            this.textBox1 = new TextBox();
            this.panelWarning = new Panel();
            this.labelWarningMessage = new Label();
            this.labelWarningIcon = new Label();
            this.panelBorder = new Panel();
            this.buttonBrowse = new Button();
            this.chipThumbnail = new Chip();
            this.buttonDelete = new Button();
            this.buttonExplore = new Button();
            this.panel1 = new Panel();
            this.toolTipValidation = new ToolTip(this.components);
            this.toolTipHelp = new ToolTip(this.components);
            this.panelInfo.SuspendLayout();
            this.panelWarning.SuspendLayout();
            this.panelBorder.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelInfo
            // 
            this.panelInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.panelInfo.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.panelInfo.BackColor = SystemColors.Control;
            this.panelInfo.Controls.Add(this.itemGroupComboBox);
            this.panelInfo.Controls.Add(this.itemGroupCheckBox);
            this.panelInfo.Controls.Add(this.textBox1);
            this.panelInfo.Location = new Point(77, 0);
            this.panelInfo.Name = "panelInfo";
            this.panelInfo.Padding = new Padding(0, 3, 10, 10);
            this.panelInfo.Size = new Size(275, 73);
            this.panelInfo.TabIndex = 6;
            this.panelInfo.DoubleClick += new EventHandler(this.panelInfo_DoubleClick);
            // 
            // itemGroupComboBox
            // 
            this.itemGroupComboBox.Enabled = false;
            this.itemGroupComboBox.FormattingEnabled = true;
            this.itemGroupComboBox.Location = new Point(55, 48);
            this.itemGroupComboBox.Name = "itemGroupComboBox";
            this.itemGroupComboBox.Size = new Size(118, 21);
            this.itemGroupComboBox.TabIndex = 7;
            this.toolTipHelp.SetToolTip(this.itemGroupComboBox, "For tool-preview purposes only. Clothing Collections with 'Links' cannot be packaged/submitted.");
            this.itemGroupComboBox.Validated += new EventHandler(this.itemGroupComboBox_Validated);
            // 
            // itemGroupCheckBox
            // 
            this.itemGroupCheckBox.AutoSize = true;
            this.itemGroupCheckBox.CheckAlign = ContentAlignment.BottomRight;
            this.itemGroupCheckBox.Location = new Point(3, 50);
            this.itemGroupCheckBox.Name = "itemGroupCheckBox";
            this.itemGroupCheckBox.Size = new Size(46, 17);
            this.itemGroupCheckBox.TabIndex = 6;
            this.itemGroupCheckBox.Text = "Link";
            this.toolTipHelp.SetToolTip(this.itemGroupCheckBox, "For tool-preview purposes only. Clothing Collections with 'Links' cannot be packaged/submitted.");
            this.itemGroupCheckBox.UseVisualStyleBackColor = true;
            this.itemGroupCheckBox.CheckedChanged += new EventHandler(this.itemGroupCheckBox_CheckedChanged);
            // 
            // textBox1
            // 
            this.textBox1.BorderStyle = BorderStyle.None;
            this.textBox1.Location = new Point(2, 2);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new Size(274, 40);
            this.textBox1.TabIndex = 5;
            this.textBox1.Text = "Example name.\r\nExample UUID.\r\nExample Rig - Slots.";
            this.textBox1.DoubleClick += new EventHandler(this.textBox1_DoubleClick);
            // 
            // panelWarning
            // 
            this.panelWarning.BackColor = SystemColors.Info;
            this.panelWarning.BorderStyle = BorderStyle.FixedSingle;
            this.panelWarning.Controls.Add(this.labelWarningMessage);
            this.panelWarning.Controls.Add(this.labelWarningIcon);
            this.panelWarning.Dock = DockStyle.Fill;
            this.panelWarning.Location = new Point(5, 3);
            this.panelWarning.Name = "panelWarning";
            this.panelWarning.Padding = new Padding(0, 0, 5, 0);
            this.panelWarning.Size = new Size(462, 27);
            this.panelWarning.TabIndex = 4;
            this.panelWarning.Visible = false;
            // 
            // labelWarningMessage
            // 
            this.labelWarningMessage.AutoEllipsis = true;
            this.labelWarningMessage.Dock = DockStyle.Fill;
            this.labelWarningMessage.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.labelWarningMessage.Location = new Point(28, 0);
            this.labelWarningMessage.Name = "labelWarningMessage";
            this.labelWarningMessage.Size = new Size(427, 25);
            this.labelWarningMessage.TabIndex = 1;
            this.labelWarningMessage.Text = "Validation message goes here";
            this.labelWarningMessage.TextAlign = ContentAlignment.MiddleLeft;
            this.labelWarningMessage.MouseEnter += new EventHandler(this.labelWarningMessage_MouseEnter);
            // 
            // labelWarningIcon
            // 
            this.labelWarningIcon.Dock = DockStyle.Left;
            this.labelWarningIcon.Image = Properties.Resources.Error16x16;
            this.labelWarningIcon.Location = new Point(0, 0);
            this.labelWarningIcon.Name = "labelWarningIcon";
            this.labelWarningIcon.Size = new Size(28, 25);
            this.labelWarningIcon.TabIndex = 0;
            // 
            // panelBorder
            // 
            this.panelBorder.BackColor = SystemColors.Control;
            this.panelBorder.BorderStyle = BorderStyle.FixedSingle;
            this.panelBorder.Controls.Add(this.buttonBrowse);
            this.panelBorder.Controls.Add(this.chipThumbnail);
            this.panelBorder.Controls.Add(this.panelInfo);
            this.panelBorder.Controls.Add(this.buttonDelete);
            this.panelBorder.Controls.Add(this.buttonExplore);
            this.panelBorder.Controls.Add(this.panel1);
            this.panelBorder.Dock = DockStyle.Fill;
            this.panelBorder.Location = new Point(2, 2);
            this.panelBorder.Name = "panelBorder";
            this.panelBorder.Size = new Size(474, 110);
            this.panelBorder.TabIndex = 8;
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.AutoSize = true;
            this.buttonBrowse.BackColor = SystemColors.Control;
            this.buttonBrowse.Dock = DockStyle.Right;
            this.buttonBrowse.FlatStyle = FlatStyle.Flat;
            this.buttonBrowse.ForeColor = SystemColors.Control;
            this.buttonBrowse.Image = Properties.Resources.Edit;
            this.buttonBrowse.Location = new Point(359, 0);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new Size(38, 75);
            this.buttonBrowse.TabIndex = 2;
            this.buttonBrowse.Text = "...";
            this.toolTipHelp.SetToolTip(this.buttonBrowse, "Change this Character Component");
            this.buttonBrowse.UseVisualStyleBackColor = false;
            this.buttonBrowse.Click += new EventHandler(this.buttonBrowse_Click);
            // 
            // chipThumbnail
            // 
            this.chipThumbnail.AutoSize = true;
            this.chipThumbnail.BorderStyle = BorderStyle.FixedSingle;
            this.chipThumbnail.Image = (Image)resources.GetObject("chipThumbnail.Image");
            this.chipThumbnail.Location = new Point(-1, -1);
            this.chipThumbnail.MaximumSize = new Size(71, 73);
            this.chipThumbnail.MinimumSize = new Size(71, 73);
            this.chipThumbnail.Name = "chipThumbnail";
            this.chipThumbnail.Size = new Size(71, 73);
            this.chipThumbnail.TabIndex = 6;
            this.chipThumbnail.ThumbnailImage = (Image)resources.GetObject("chipThumbnail.ThumbnailImage");
            this.chipThumbnail.ThumbnailName = "";
            this.chipThumbnail.DoubleClick += new EventHandler(this.chipThumbnail_DoubleClick);
            // 
            // buttonDelete
            // 
            this.buttonDelete.AutoSize = true;
            this.buttonDelete.BackColor = SystemColors.Control;
            this.buttonDelete.Dock = DockStyle.Right;
            this.buttonDelete.FlatStyle = FlatStyle.Flat;
            this.buttonDelete.ForeColor = SystemColors.Control;
            this.buttonDelete.Image = Properties.Resources.Delete;
            this.buttonDelete.Location = new Point(397, 0);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new Size(33, 75);
            this.buttonDelete.TabIndex = 4;
            this.toolTipHelp.SetToolTip(this.buttonDelete, "Remove this Character Component");
            this.buttonDelete.UseVisualStyleBackColor = false;
            this.buttonDelete.Click += new EventHandler(this.buttonRemove_Click);
            // 
            // buttonExplore
            // 
            this.buttonExplore.Dock = DockStyle.Right;
            this.buttonExplore.FlatStyle = FlatStyle.Flat;
            this.buttonExplore.ForeColor = SystemColors.Control;
            this.buttonExplore.Image = Properties.Resources.Explore;
            this.buttonExplore.Location = new Point(430, 0);
            this.buttonExplore.Name = "buttonExplore";
            this.buttonExplore.Size = new Size(42, 75);
            this.buttonExplore.TabIndex = 7;
            this.toolTipHelp.SetToolTip(this.buttonExplore, "Explore this Character Component");
            this.buttonExplore.UseVisualStyleBackColor = true;
            this.buttonExplore.Click += new EventHandler(this.buttonExplore_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panelWarning);
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Location = new Point(0, 75);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new Padding(5, 3, 5, 3);
            this.panel1.Size = new Size(472, 33);
            this.panel1.TabIndex = 8;
            // 
            // toolTipValidation
            // 
            this.toolTipValidation.AutomaticDelay = 1;
            this.toolTipValidation.AutoPopDelay = 6000000;
            this.toolTipValidation.InitialDelay = 1;
            this.toolTipValidation.ReshowDelay = 0;
            this.toolTipValidation.ShowAlways = true;
            this.toolTipValidation.ToolTipIcon = ToolTipIcon.Error;
            this.toolTipValidation.ToolTipTitle = "Validation Error";
            this.toolTipValidation.UseFading = false;
            // 
            // toolTipHelp
            // 
            this.toolTipHelp.ToolTipIcon = ToolTipIcon.Info;
            // 
            // ClothingItemView
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.ControlDark;
            this.Controls.Add(this.panelBorder);
            this.Name = "ClothingItemView";
            this.Padding = new Padding(2);
            this.Size = new Size(478, 114);
            this.panelInfo.ResumeLayout(false);
            this.panelInfo.PerformLayout();
            this.panelWarning.ResumeLayout(false);
            this.panelBorder.ResumeLayout(false);
            this.panelBorder.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
