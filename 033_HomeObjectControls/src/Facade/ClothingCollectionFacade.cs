/*
 * Edits a clothing collection object definition in a WinForms control: Init binds the IObjectDef,
 * loads the rig list, works out whether the stored menu string is the derived default, builds one
 * ClothingItemView per clothing item bag and runs validation. Item views report deletes, item
 * edits and group edits; the control answers each by refreshing group names, recomputing the
 * default menu, redrawing the menu chip and revalidating, and re-raises its own events for deletes
 * and item edits. Adding items goes through a filtered selector dialog, writes new bags into the
 * definition, then builds their views. m_objectDef and m_menuStringUseDefault are the shared
 * state, and Init has to run before the refresh methods, several of which dereference m_objectDef
 * without a null check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Home.Object;
using Home.Object.Controls.Dialogs;
using Home.Validation.Object;
using Home.Core;
using Home.Object.Controls.Selecter;
using Home.Object.Search;
using NameFilter = Home.Object.Controls.Selecter.NameFilter;

namespace Home.Object.Controls.Facade
{
    public partial class ClothingCollectionFacade : UserControl
    {
        /// <summary>
        /// Set only by Init; its metadata holds the rig and menu strings and its clothing item bags
        /// back every view, so all refreshes read and write through it.
        /// </summary>
        private IObjectDef m_objectDef;

        /// <summary>
        /// True while the menu string is meant to track the slot-derived default;
        /// UpdateClothingMenu rewrites the menu only in that case, and the lock label is shown when
        /// it is false. Init recomputes it from the stored menu.
        /// </summary>
        private bool m_menuStringUseDefault = true;

        public ClothingCollectionFacade()
        {
            // Builds the designer controls only; no object definition exists until Init is called.
            InitializeComponent();
        }

        /// <summary>
        /// Raised after a view reports its item deleted and the control has refreshed; sender is
        /// that item view and the EventArgs is null.
        /// </summary>
        public event ClothingItemDeletedHandler ClothingItemDeleted;
        public delegate void ClothingItemDeletedHandler(object sender, EventArgs e);

        /// <summary>
        /// Raised after a view changes its item's UUID and the control has revalidated and redrawn
        /// the menu; sender is the item view, args are null.
        /// </summary>
        public event ClothingItemEditedHandler ClothingItemEdited;
        public delegate void ClothingItemEditedHandler(object sender, EventArgs e);

        /// <summary>
        /// Raised only when at least one selected object was new to the collection; sender is the
        /// add button or the item panel that was double-clicked.
        /// </summary>
        public event ClothingItemAddedHandler ClothingItemAdded;
        public delegate void ClothingItemAddedHandler(object sender, EventArgs e);

        /// <summary>
        /// Raised by the rig setter after the metadata write and revalidation, with this control as
        /// sender and null args.
        /// </summary>
        public event RigChangedHandler RigChanged;
        public delegate void RigChangedHandler(object sender, EventArgs e);

        #region Views

        private Control GetClothingItemViewsContainer()
        {
            return panelItemContainer;
        }

        /// <summary>
        /// The foreach casts every child of the container to ClothingItemView, so the container
        /// must hold item views only; any other control type would make the cast throw.
        /// </summary>
        private List<ClothingItemView> GetClothingItemViews()
        {
            List<ClothingItemView> views = new List<ClothingItemView>();
            foreach (ClothingItemView itemView in GetClothingItemViewsContainer().Controls)
            {
                views.Add(itemView);
            }
            return views;
        }

        /// <summary>
        /// Linear scan with BagEquals; AddMissingViews relies on it so a bag already on screen
        /// never gets a second view.
        /// </summary>
        private bool IsClothingItemBagAdded(ObjectBag clothingItemBag)
        {
            foreach (ClothingItemView itemView in GetClothingItemViews())
            {
                if (itemView.BagEquals(clothingItemBag))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Stored under the "rigs" metadata key; the getter returns "Rig not found" when there is
        /// no definition or no stored value, and the setter ignores writes while no definition is
        /// bound.
        /// </summary>
        public string ClothingCollectionRig
        {
            get
            {
                if (m_objectDef == null)
                {
                    return "Rig not found";
                }
                return SafeObjectAccess.SafeGetMetaDataString(m_objectDef.Metadata, "rigs", "Rig not found");
            }
            set
            {
                if (m_objectDef == null)
                {
                    return;
                }

                // Update Character Component Collection
                SafeObjectAccess.SafeSetMetaDataString(m_objectDef.Metadata, "rigs", value);

                // If we change the rig, we need to update validation messages, so clothing referencing a rig not in the 
                // collection will give a warning.
                RefreshValidationMessages();

                // Raised after revalidation so handlers already see the refreshed item statuses.
                if (RigChanged != null)
                {
                    RigChanged(this, null);
                }
            }
        }

        /// <summary>
        /// Stored under the "clothing" metadata key as space-separated menu ids, for example "Tors
        /// Legs"; reads fall back to "Menu not found".
        /// </summary>
        public string ClothingCollectionMenu
        {
            get
            {
                return SafeObjectAccess.SafeGetMetaDataString(m_objectDef, "clothing", "Menu not found");
            }
            set
            {
                // Writing and revalidating only on a real change means repeatedly assigning the
                // same derived default costs no full validation.
                if (ClothingCollectionMenu != value)
                {
                    SafeObjectAccess.SafeSetMetaDataString(m_objectDef, "clothing", value);
                    RefreshValidationMessages();
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Called when the facade is created.
        /// </summary>
        public void Init(IObjectDef objectDef)
        {
            m_objectDef = objectDef;

            comboBoxRig.DropDownStyle = ComboBoxStyle.DropDownList;
            // Rig ids are the values and their display texts are shown, so SelectedValue and
            // ClothingCollectionRig both carry the rig id.
            comboBoxRig.DataSource = HomeIds.GetRigKvpList();
            comboBoxRig.ValueMember = "Key";
            comboBoxRig.DisplayMember = "Value";
            // The stored rig is selected before the change handler is attached on the next line,
            // so loading it neither writes it back nor raises RigChanged.
            comboBoxRig.SelectedValue = ClothingCollectionRig;
            comboBoxRig.SelectedValueChanged += new EventHandler(comboBoxRig_SelectedValueChanged);

            // deduce if the menu string given is one of the default strings
            m_menuStringUseDefault = ClothingMenusAreEquivalent(ClothingCollectionMenu, DeriveDefaultClothingMenu());

            // Clearing first makes a repeated Init rebuild the views from the new definition
            // instead of keeping views of the previous one.
            GetClothingItemViewsContainer().Controls.Clear();

            // Views must exist before group names and validation statuses are pushed into them by
            // the next two calls.
            AddMissingViews();
            RefreshSelectableItemGroupNames();
            RefreshValidationMessages();
            UpdateUiForClothingMenu();
        }

        private void comboBoxRig_SelectedValueChanged(object sender, EventArgs e)
        {
            ClothingCollectionRig = comboBoxRig.SelectedValue as string;
        }

        /// <summary>
        /// Equivalent means equal total length and the same sorted list of space-separated tokens,
        /// compared ordinally. Example: "Tors Legs" and "Legs Tors" are both 9 characters and sort
        /// to Legs, Tors, so true; "Legs  Tors" with two spaces is 10 characters and fails the
        /// length check although its tokens match. Null arguments throw at the Length access.
        /// </summary>
        public bool ClothingMenusAreEquivalent(string a, string b)
        {
            if (a.Length != b.Length)
            {
                return false;
            }

            List<string> aa = new List<string>(a.Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries));
            aa.Sort();

            List<string> bb = new List<string>(b.Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries));
            bb.Sort();

            if (aa.Count != bb.Count)
            {
                return false;
            }

            for (int i = 0; i < aa.Count; i++)
            {
                if (!string.Equals(aa[i], bb[i]))
                {
                    return false;
                }
            }

            return true;
        }

        private void UpdateUiForClothingMenu()
        {
            string menus = "";
            if (string.IsNullOrEmpty(ClothingCollectionMenu))
            {
                menus = "<none>";
            }
            else
            {
                // Every token, even an empty one, is prefixed with a space, so the text starts
                // with one: "Tors Legs" becomes a space, Tors's alt name, a space, Legs's alt
                // name, with the raw id used where no alt name exists.
                foreach (string menu in ClothingCollectionMenu.Split(" ".ToCharArray()))
                {
                    string menuAlt = HomeIds.GetComponentAltFromId(menu);
                    menus += " ";
                    menus += menuAlt == null ? menu : menuAlt;
                }
            }

            labelLock.Visible = !m_menuStringUseDefault;
            chipValueLabel.Text = menus;
            toolTipHelp.SetToolTip(chipValueLabel, "This Collection will appear in these menus:\n\n" + menus);

            // show validation for the menu and the collection
            {
                // Menu messages come first, the validator is initialised with that same list, and
                // general messages are appended to it, so the error count covers both.
                List<string> messages = ClothingCollectionValidator.ValidateClothingMenu(m_objectDef);
                ClothingCollectionValidator validator = new ClothingCollectionValidator();
                validator.Init(m_objectDef, messages);

                messages.AddRange(validator.ValidateGeneral(m_objectDef));

                // No messages hides the panel; otherwise only the count is shown and the full
                // messages, one per line, go into the validation tooltip.
                if (messages.Count == 0)
                {
                    panelMenuValidation.Visible = false;
                    labelMenuValidationText.Text = "";
                    toolTipHelp.SetToolTip(labelMenuValidationText, "");
                }
                else
                {
                    panelMenuValidation.Visible = true;
                    String displayText = "Found " + messages.Count + " error(s).";
                    labelMenuValidationText.Text = displayText;
                    toolTipValidation.SetToolTip(labelMenuValidationText, String.Join("\n", messages.ToArray()));
                }
            }
        }

        private void AddMissingViews()
        {
            if (m_objectDef == null)
            {
                return;
            }

            // Only bags without a view get one; existing views and their handlers are left in
            // place.
            foreach (ObjectBag clothingItemBag in SafeObjectAccess.GetClothingItemBags(m_objectDef))
            {
                if (!IsClothingItemBagAdded(clothingItemBag))
                {
                    ClothingItemView itemView = new ClothingItemView(clothingItemBag);
                    itemView.ClothingItemDeleted += new ClothingItemView.ClothingItemDeletedHandler(clothingItemView_ClothingItemDeleted);
                    itemView.ClothingItemUuidEdited += new ClothingItemView.ClothingItemUuidEditedHandler(clothingItemView_ClothingItemEdited);
                    itemView.ClothingItemGroupEdited += new ClothingItemView.ClothingItemGroupEditedHandler(clothingItemView_ClothingItemGroupEdited);

                    // Layout is suspended around the add and the reorder so docking is computed
                    // once per new view.
                    GetClothingItemViewsContainer().SuspendLayout();

                    itemView.Dock = DockStyle.Top;
                    GetClothingItemViewsContainer().Controls.Add(itemView);
                    // Index 0 makes the new view the last one docked, so with DockStyle.Top it
                    // lands below the views already present and the list keeps bag order top to
                    // bottom.
                    GetClothingItemViewsContainer().Controls.SetChildIndex(itemView, 0);

                    GetClothingItemViewsContainer().ResumeLayout();
                }
            }
        }

        /// <summary>
        /// Every view gets the same full list of group names from the validator, so a group added
        /// or renamed on one item becomes selectable on all.
        /// </summary>
        private void RefreshSelectableItemGroupNames()
        {
            // make a up to date list of Clothing Item Groups
            Dictionary<string, List<Uuid>> itemGroupsInfo = ClothingCollectionValidator.GetItemGroupsInfo(m_objectDef.Uuid);

            // make a list of just the keys (Group names)
            List<string> allGroupNames = new List<string>(itemGroupsInfo.Keys);

            List<ClothingItemView> views = GetClothingItemViews();

            foreach (ClothingItemView itemView in views)
            {
                itemView.SetSelectableGroupNames(allGroupNames);
            }
        }

        private void RefreshValidationMessages()
        {
            ClothingCollectionValidator validator = new ClothingCollectionValidator();
            // do a full validation
            validator.Validate(m_objectDef, true);

            List<ClothingItemView> views = GetClothingItemViews();

            // blank the icons
            foreach (ClothingItemView itemView in views)
            {
                // All icons go to the waiting state and the control is repainted with Update
                // before the per-item checks run.
                itemView.SetValidationMessage(ClothingItemView.ValidationMessageType.Wait, null);
                this.Update();
            }

            // now set them to the correct status
            foreach (ClothingItemView itemView in views)
            {
                Uuid uuid = itemView.GetClothingItemUuid();

                List<string> validationMessages;
                // A passing item clears its icon; a failing one shows the error icon with the
                // validator's messages for that UUID.
                bool res = validator.ValidateClothingItem(uuid, out validationMessages);
                if (res)
                {
                    itemView.SetValidationMessage(ClothingItemView.ValidationMessageType.None, null);
                }
                else
                {
                    itemView.SetValidationMessage(ClothingItemView.ValidationMessageType.Error, validationMessages);
                }
            }
        }

        /// <summary>
        /// A custom menu is never overwritten; only default mode replaces it with the freshly
        /// derived string.
        /// </summary>
        private void UpdateClothingMenu()
        {
            if (m_menuStringUseDefault)
            {
                ClothingCollectionMenu = DeriveDefaultClothingMenu();
            }
        }

        /// <summary>
        /// Picks the default menu from which slots hold items. Examples: items in Tors and Legs
        /// give "Outfits"; only Tors gives "Tors"; Hair and FacialHair with exactly two avatar
        /// slots give "Hair FacialHair"; items in JewelLeftEar and Feet give "JewelLeftEar Feet";
        /// no matching items give an empty string.
        /// </summary>
        private string DeriveDefaultClothingMenu()
        {
            ClothingCollectionValidator validator = new ClothingCollectionValidator();
            // there are no messages for us
            validator.Init(m_objectDef, null);

            bool hasTors = validator.GetNumItemsInSlots("Tors", ClothingCollectionValidator.SlotSpec.Inclusive) > 0;
            bool hasLegs = validator.GetNumItemsInSlots("Legs", ClothingCollectionValidator.SlotSpec.Inclusive) > 0;
            int numOutfits = validator.GetNumItemsInSlots("Tors Legs", ClothingCollectionValidator.SlotSpec.Exclusive);

            if (hasTors && hasLegs)
            {
                return "Outfits";
            }
            if (hasTors)
            {
                return "Tors";
            }
            if (hasLegs)
            {
                return "Legs";
            }

            bool hasHair = validator.GetNumItemsInSlots("Hair", ClothingCollectionValidator.SlotSpec.Inclusive) > 0;
            bool hasFachair = validator.GetNumItemsInSlots("FacialHair", ClothingCollectionValidator.SlotSpec.Inclusive) > 0;
            int numF = validator.GetAvatarSlots().Count;

            // Requires the avatar slot count to be exactly two, so a third slot falls through to
            // the ear and accessory checks.
            bool isHairFachair = hasHair && hasFachair && numF == 2;
            if (isHairFachair)
            {
                return "Hair FacialHair";
            }
            
            List<string> ears = new List<string>();
            bool hasLeftEar = validator.GetNumItemsInSlots("JewelLeftEar", ClothingCollectionValidator.SlotSpec.Inclusive) > 0;
            bool hasRightEar = validator.GetNumItemsInSlots("JewelRightEar", ClothingCollectionValidator.SlotSpec.Inclusive) > 0;
            // combine both ear string
            if (hasLeftEar && hasRightEar)
            {
                ears.Add("JewelBothEars");
            }
            else if (hasLeftEar && !hasRightEar)
            {
                ears.Add("JewelLeftEar");
            }
            else if (!hasLeftEar && hasRightEar)
            {
                ears.Add("JewelRightEar");
            }

            // Fixed order, so the derived string and its tokens always appear in this sequence
            // after any ear entry.
            string[] slotNames = { "Hands", "Feet", "Hat", "Glasses", "HeadPhones" };
            foreach (string slotName in slotNames)
            {
                if (validator.GetNumItemsInSlots(slotName, ClothingCollectionValidator.SlotSpec.Inclusive) > 0)
                {
                    ears.Add(slotName);
                }
            }

            return String.Join(" ", ears.ToArray());
        }

        private void chipEditButton_Click(object sender, EventArgs e)
        {
            ClothingMenuChooser chooser = new ClothingMenuChooser();
            chooser.UseDefault = m_menuStringUseDefault;
            chooser.CustomMenu = ClothingCollectionMenu;

            // Cancel leaves both the menu and the default flag untouched.
            DialogResult result = chooser.ShowDialog();
            if (result == DialogResult.Cancel)
            {
                return;
            }

            m_menuStringUseDefault = chooser.UseDefault;
            // The chosen menu is stored first; if default mode was picked, UpdateClothingMenu then
            // replaces it with the derived string, so default mode always ends with the computed
            // menu.
            ClothingCollectionMenu = chooser.CustomMenu;
            UpdateClothingMenu();

            UpdateUiForClothingMenu();
        }

        private void clothingItemView_ClothingItemDeleted(object sender, EventArgs e)
        {
            // Group names are refreshed first because the deleted item may have been the last in
            // its group; the menu and chip follow, then validation, then the outward event.
            RefreshSelectableItemGroupNames();
            UpdateClothingMenu();
            UpdateUiForClothingMenu();

            RefreshValidationMessages();

            // throw out event
            if (ClothingItemDeleted != null)
            {
                ClothingItemDeleted(sender, null);
            }
        }

        private void clothingItemView_ClothingItemGroupEdited(object sender, EventArgs e)
        {
            // We need to update the clothing  group in the item group menus, 
            // in case we change the clothing group of a clothing item
            RefreshSelectableItemGroupNames();
            // Item slots do not change here, so the default menu is not recomputed and no outward
            // event is raised.
            UpdateUiForClothingMenu();

            RefreshValidationMessages();
        }

        /// <summary>
        /// Called when a view itself changes clothing item
        /// </summary>
        private void clothingItemView_ClothingItemEdited(object sender, EventArgs e)
        {
            // Some validation messages will change
            RefreshValidationMessages();

            // Only the default clothing menu will change.
            UpdateClothingMenu();
            // Runs after UpdateClothingMenu so the chip shows the menu derived from the edited
            // item.
            UpdateUiForClothingMenu();

            if (ClothingItemEdited != null)
            {
                ClothingItemEdited(sender, null);
            }
        }

        /// <summary>
        /// Get a list of Clothing Item UUIDs
        /// </summary>
        /// <param name="objectDef"></param>
        private static List<string> GetClothingItemUuids(IObjectDef objectDef)
        {
            List<string> itemUuids = new List<string>();
            foreach (ObjectBag clothingItemBag in SafeObjectAccess.GetClothingItemBags(objectDef))
            {
                // A bag without an item id yields an empty string; ids are lowercased so
                // DoLetUserAdd can compare them without regard to case.
                string clothingItemUuid = SafeObjectAccess.SafeGetBagString(clothingItemBag, "item_id", "");
                itemUuids.Add(clothingItemUuid.ToLower());
            }
            return itemUuids;
        }

        /// <summary>
        /// Displays an object search dialog, which returns a filtered list of objects. Put them into this Collection.
        /// </summary>
        private void buttonAdd_Click(object sender, EventArgs e)
        {
            DoLetUserAdd(sender);
        }

        private void panelItemContainer_DoubleClick(object sender, EventArgs e)
        {
            DoLetUserAdd(sender);
        }

        private void DoLetUserAdd(object sender)
        {
            // There are two filters we need to apply:
            // First we need to get all objects with clothing metadata
            // This filter will make sure when we add an Item to a Component Collection, it really is a component
            List<SearchFilter> searchFilters = new List<SearchFilter>();
            // Restricts the search to objects carrying clothing metadata.
            searchFilters.Add(new MetadataSearchFilter("clothing"));

            // Setup UI filters
            List<SearchFilterBase> filters = new List<SearchFilterBase>();
            filters.Add(new ComponentFilter().Init("clothing", FilterLogicEnabled.Yes, FilterUiVisibile.No));
            // The rig filter starts at the collection's current rig and the character component
            // filter at "Hands"; the UUID and name filters are visible but start with their logic
            // disabled.
            filters.Add(new RigFilter().Init(ClothingCollectionRig, FilterLogicEnabled.Yes, FilterUiVisibile.Yes));
            filters.Add(new CharComponentFilter().Init("Hands", FilterLogicEnabled.Yes, FilterUiVisibile.Yes));

            filters.Add(new UuidFilter().Init("", FilterLogicEnabled.No, FilterUiVisibile.Yes));
            filters.Add(new NameFilter().Init("", FilterLogicEnabled.No, FilterUiVisibile.Yes));

            // Fire up the UI window
            List<IObjectDef> objects = FilteredSelector.GetObjectsFromUser(searchFilters, filters, true);

            // Get the existing Clothing Items' Uuids
            List<string> itemUuids = GetClothingItemUuids(m_objectDef);

            // Add all not existing items to the Collection
            bool wasAdded = false;
            foreach (IObjectDef objectDef in objects)
            {
                // Selected objects whose lowercased UUID is already in the collection are skipped,
                // so re-adding an existing item changes nothing.
                if (!itemUuids.Contains(objectDef.Uuid.ToString().ToLower()))
                {
                    wasAdded = true;
                    SafeObjectAccess.AddClothingItemBag(m_objectDef, objectDef.Uuid);
                }
            }

            // Add views for new items
            if (wasAdded)
            {
                // Runs only when something was added, building the new views before group names,
                // validation and the menu are refreshed, and ending with the outward event.
                AddMissingViews();
                RefreshSelectableItemGroupNames();
                RefreshValidationMessages();
                UpdateClothingMenu();
                UpdateUiForClothingMenu();

                if (ClothingItemAdded != null)
                {
                    ClothingItemAdded(sender, null);
                }
            }
        }

        #endregion

        private void labelMenuValidationText_MouseEnter(object sender, EventArgs e)
        {
            // We need to reset the tool tip in order for it to show up.
            toolTipValidation.Active = false;
            toolTipValidation.Active = true;
        }
    }
}
