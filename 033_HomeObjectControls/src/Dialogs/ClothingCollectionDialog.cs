/*
 * Puts a collection editor and a preview side by side for one object definition. Init loads the
 * definition by Uuid, adds that Uuid to the local test inventory, and hands the same definition to
 * both panes. Every change event from the editor redraws the preview from that definition. Closing
 * runs a validator over it and asks before closing when warnings come back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Home.Inventory;
using Home.Core;

using Home.Object.Controls.Facade;
using Home.Object;
using Home.Validation.Object;
using Home.Dcc.Object;

namespace Home.Object.Controls.Dialogs
{
    public partial class ClothingCollectionDialog : Form
    {
        #region constructor

        public ClothingCollectionDialog()
        {
            InitializeComponent();

            this.clothingCollectionFacade1.ClothingItemAdded += 
                new ClothingCollectionFacade.ClothingItemAddedHandler(clothingCollectionFacade1_ClothingItemAdded);

            this.clothingCollectionFacade1.ClothingItemDeleted +=
                new ClothingCollectionFacade.ClothingItemDeletedHandler(clothingCollectionFacade1_ClothingItemDeleted);

            this.clothingCollectionFacade1.ClothingItemEdited +=
                new ClothingCollectionFacade.ClothingItemEditedHandler(clothingCollectionFacade1_ClothingItemEdited);

            this.clothingCollectionFacade1.RigChanged +=
                new ClothingCollectionFacade.RigChangedHandler(clothingCollectionFacade1_RigChanged);

            // Closing fires for the Close button and for the window's close box, so validation
            // covers every way out.
            this.Closing += new CancelEventHandler(ClothingCollectionDialog_Closing);
        }

        void ClothingCollectionDialog_Closing( object sender, CancelEventArgs e )
        {
            // Call the validation
            ClothingCollectionValidator valiator = new ClothingCollectionValidator();

            List<string> warnings = valiator.Validate(m_objectDef, true);

            if (warnings.Count > 0)
            {
                // Only Yes lets the form close; No and Cancel both keep it open.
                if (DialogResult.Yes != MessageBox.Show("Are you sure you want to close?", "Validation Errors Exist", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning))
                {
                    e.Cancel = true;
                }
            }
        }

        #endregion

        /// <summary>
        /// Stays null until Init runs; the handlers and the closing validator all read it.
        /// </summary>
        private IObjectDef m_objectDef = null;

        #region public interface

        public void Init(Uuid uuid)
        {
            // Init should run before the dialog is shown, because both panes and the validator use
            // this definition.
            m_objectDef = ObjectManager.Instance.GetObject( uuid );

            AddToTestInventory( uuid );

            this.clothingCollectionFacade1.Init(m_objectDef);
            this.clothingCollectionPreview1.UpdateUi(m_objectDef);
        }

        #endregion

        #region private methods

        // BUG #3482: Editing a CCC will automatically add it
        // to the user's test inventory
        public static void AddToTestInventory(Uuid uuid)
        {
            try
            {
                // Loads the Test inventory under the project root and adds the Uuid only when
                // Contains does not find it. It then saves, even if nothing was added.
                Inventory.Inventory test_inv = Inventory.Inventory.CreateFromLocalType(PathUtils.GetProjectRoot(), LocalInventoryType.Test);

                InventoryItem newItem = new InventoryItem(uuid.ToString());

                if (!test_inv.Items.Contains(newItem))
                {
                    test_inv.Items.Add(newItem);
                }

                test_inv.Save();
            }
            catch (Exception e)
            {
                // Any failure is only written to the console, so Init goes on to fill both panes.
                System.Console.WriteLine("Error: Could not write to inventory file. Does this file need to be checked out by Source Control?");
                System.Console.WriteLine("Error: " + e.Message);
            }
        }

        #endregion

        #region ClothingCollectionFacade Event Handlers

        private void clothingCollectionFacade1_ClothingItemEdited(object sender, EventArgs e)
        {
            // Each of the four editor events redraws the preview from the same m_objectDef
            // reference; none of them passes changed data along.
            this.clothingCollectionPreview1.UpdateUi(m_objectDef);
        }

        private void clothingCollectionFacade1_ClothingItemDeleted(object sender, EventArgs e)
        {
            this.clothingCollectionPreview1.UpdateUi(m_objectDef);
        }

        private void clothingCollectionFacade1_ClothingItemAdded(object sender, EventArgs e)
        {
            this.clothingCollectionPreview1.UpdateUi(m_objectDef);
        }

        private void clothingCollectionFacade1_RigChanged(object sender, EventArgs e)
        {
            this.clothingCollectionPreview1.UpdateUi(m_objectDef);
        }

        #endregion

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Closing through here still raises Closing, so the validation prompt can keep the
            // dialog open.
            Close();
        }
    }
}
