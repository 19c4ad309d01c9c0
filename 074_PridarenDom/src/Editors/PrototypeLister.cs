using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

using Pridaren.Collections;
using Pridaren.Editors.Models;
using Sce.Atf.Controls;
using Pridaren.Editors.PropertyEditing;

using Pridaren.Editors;
using Pridaren.Editors.Commands;
using Pridaren.Editors.Controls;
using Pridaren.Editors.Properties;
using Pridaren.Editors.Plugins;


namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Lister for Prototypes</summary>
    public class PrototypeLister : DomEditor
    {
        /// <summary>
        /// Loaded once and shared by every lister instance; it is the icon shown when the tree is
        /// registered as a docked control.
        /// </summary>
        private static Image s_factoryImage = ResourceUtil.GetImage16(Resources.FactoryImage);

        private TreeControl m_treeControl;
        private TreeControlAdaptor<DomObject> m_treeControlAdaptor;
        private PrototypeTreeAdaptor m_treeAdaptor;

        private IPrototypeFolder m_prototypeFolder;
        private DomObject m_lastHit;

        private ICommandService m_commandService;
        
        #region DomEditor

        /// <summary>
        /// Initializes the instance (events subscribed, statuses set, commands registered, etc)</summary>
        /// <param name="plugins">Plugins that this instance can use</param>
        /// <returns>True iff successful</returns>
        protected override bool Init(PluginDictionary plugins)
        {
            // Kept for the right-click context menu in treeControl_MouseUp.
            m_commandService = plugins.GetPlugin<Sce.Atf.Applications.ICommandService>();            
            var debuggerService = plugins.GetPlugin<Pridaren.Editors.Services.IControlHostService>();

            m_treeAdaptor = new PrototypeTreeAdaptor();
            m_treeControl = new TreeControl(TreeControl.Style.CategorizedPalette);
            
            m_treeControl.Text = Localization.Prototypes;
            m_treeControl.AllowDrop = true;
            // The prototype folder object itself is not shown, so its categories appear as the
            // top-level rows.
            m_treeControl.ShowRoot = false;            
            m_treeControl.SelectionMode = SelectionMode.One;
            m_treeControl.ImageList = ResourceUtil.GetImageList16();

            // Both drag handlers record the item under the cursor in m_lastHit, which Insert uses
            // to choose the target category.
            m_treeControl.DragOver += treeControl_DragOver;
            m_treeControl.DragDrop += treeControl_DragDrop;

            m_treeControl.MouseDown += treeControl_MouseDown;
            m_treeControl.MouseUp += treeControl_MouseUp;

            // Label edits are committed through the context's recorder so they can be undone.
            m_treeControl.NodeLabelEdited += treeControl_NodeLabelEdited;

            // Created unbound; Bind attaches it to the tree adaptor and selection once a context
            // with a prototype folder exists.
            m_treeControlAdaptor = new TreeControlAdaptor<DomObject>(m_treeControl);

            // Docks the tree in the left control group.
            debuggerService.RegisterControl(m_treeControl,
                                                  StandardControlGroup.Left,
                                                  s_factoryImage,
                                                  this);
            return base.Init(plugins);
            
        }

        /// <summary>
        /// Select the context to use</summary>
        /// <param name="openContexts">Current open contexts</param>
        /// <returns>Null if none to edit</returns>
        protected override DomEditorContext SelectContext(IEnumerable<DomEditorContext> openContexts)
        {
            // The first open context whose project has a prototype folder wins, so the order of
            // openContexts decides which one is edited.
            foreach (var context in openContexts)
            {
                if (GetPrototypeFolder(context.MasterCollection) != null)
                {
                    return context;
                }
            }
            return null;
        }

        /// <summary>
        /// Unbind from the current context</summary>
        protected override void Unbind()
        {
            // Cleared so an object from the previous context is never used as a drop target.
            m_lastHit = null;
            m_treeControlAdaptor.Bind((ITreeAdaptor<DomObject>)null, null);
            m_treeAdaptor.Bind(null);
            m_prototypeFolder = null;
        }

        /// <summary>
        /// Bind context events to this object</summary>
        protected override void Bind()
        {
            // If the project has no prototype folder, both adaptors stay unbound and the tree is
            // empty.
            m_prototypeFolder = GetPrototypeFolder(Context.MasterCollection);
            if (m_prototypeFolder != null)
            {
                m_treeAdaptor.Bind(m_prototypeFolder.InternalObject);
                m_treeControlAdaptor.Bind(m_treeAdaptor, Context.Selection);
            }
        }

        /// <summary>
        /// Determine whether the given DomObject can be inserted</summary>
        /// <param name="domObject">The subtree to check</param>
        /// <returns>True iff the given DomObject can be inserted</returns>
        protected override bool CanInsert(DomObject domObject)
        {
            // Only categories and instantiable objects are accepted.
            return domObject.CanCreateInterface<IPrototypeCategory>() || domObject.CanCreateInterface<IInstantiable>(); 

        }

        /// <summary>
        /// Inserts the given DomObject
        /// If the object already belongs to a category it is moved, otherwise a copy of the subtree is inserted
        /// </summary>
        /// <param name="domObject">Subtree to be inserted</param>
        /// <returns>A reference to the inserted DomObject, or null</returns>
        protected override DomObject Insert(DomObject domObject)
        {
            // An object already inside a category is moved: it is detached from its old category
            // before being added again below. Anything else is cloned so the source object is left
            // in place.
            if (domObject.Parent != null && domObject.Parent.CanCreateInterface<IPrototypeCategory>())
            {
                domObject.Parent.RemoveChild(domObject);
            }
            else
            {
                domObject = domObject.Clone();
            }

            // Categories are appended at folder level, never nested in another category.
            IPrototypeCategory category = domObject.CreateInterface<IPrototypeCategory>();
            if (category != null) 
            {
                m_prototypeFolder.Categories.Add(category);
            }
            else if (domObject.CanCreateInterface<IInstantiable>())
            {
                IInstantiable instantiable = domObject.CreateInterface<IInstantiable>();
                if(instantiable != null)
                {
                    // m_lastHit is the item last hit by the mouse or a drag; it only serves as
                    // target when it adapts to a category.
                    if (m_lastHit != null)
                    {
                        category = m_lastHit.CreateInterface<IPrototypeCategory>();
                    }
                    if (category == null)
                    {
                        // Fallback: the last category, or a new one when the folder has none, so a
                        // prototype always ends up in a category.
                        var categories = m_prototypeFolder.Categories;
                        int count = categories.Count;
                        if (count > 0)
                        {
                            category = categories[count - 1];
                        }
                        else
                        {
                            category = m_prototypeFolder.CreateCategory();
                            categories.Add(category);
                        }
                    }
                    category.Prototypes.Add(instantiable);                
                }
            }
            // This is the moved object or the clone, not necessarily the argument.
            return domObject;
        }

        /// <summary>
        /// Method called to handle DomNode.AttributeChanged
        /// This method will be called only if bound to a context and will be called within the context's transaction processing
        /// </summary>
        /// <param name="sender">DomNode notifying of the attribute change</param>
        /// <param name="e">AttributeEventArgs with change info</param>
        protected override void OnAttributeChanged(object sender, AttributeEventArgs e)
        {
            m_treeAdaptor.OnAttributeChanged(sender, e);            
        }

        /// <summary>
        /// Method called to handle DomNode.ValueChanged
        /// This method will be called only if bound to a context and will be called within the context's transaction processing.
        /// </summary>
        /// <param name="sender">DomNode notifying of the value change</param>
        /// <param name="e">ValueEventArgs with change info</param>
        protected override void OnValueChanged(object sender, ValueEventArgs e)
        {
            m_treeAdaptor.OnValueChanged(sender, e);            
        }

        /// <summary>
        /// Method called to handle DomNode.ChildInserted
        /// This method will be called only if bound to a context and will be called within the context's transaction processing.
        /// </summary>
        /// <param name="sender">DomNode notifying of the inserted child</param>
        /// <param name="e">ChildEventArgs with change info</param>
        protected override void OnChildInserted(object sender, ChildEventArgs e)
        {
            m_treeAdaptor.OnChildInserted(sender, e);
        }

        /// <summary>
        /// Method called to handle DomNode.ChildRemoved
        /// This method will be called only if bound to a context and will be called within the context's transaction processing.
        /// </summary>
        /// <param name="sender">DomNode notifying of the removed child</param>
        /// <param name="e">ChildEventArgs with change info</param>
        protected override void OnChildRemoved(object sender, ChildEventArgs e)
        {
            m_treeAdaptor.OnChildRemoved(sender, e);
        }

        /// <summary>
        /// Method called to handle the CollectionEventArgs.Reloaded event
        /// This method will be called only if bound to a context and will be called within the context's transaction processing.
        /// </summary>
        /// <param name="sender">DomCollection calling OnLoaded</param>
        /// <param name="e">CollectionEventArgs with reloaded event</param>
        protected override void OnCollectionReloaded(object sender, CollectionEventArgs e)
        {
            // After a reload the folder's object no longer belongs to a collection, so the lister
            // rebinds to pick up the folder from the reloaded project.
            if (m_prototypeFolder != null && m_prototypeFolder.InternalObject.Collection == null)
            {
                Unbind();
                Bind();
            }

        }
        #endregion


        #region UI handling
        private void treeControl_DragOver(object sender, DragEventArgs e)
        {
            // Drops are refused until the dragged data is recognized.
            e.Effect = DragDropEffects.None;
            // Drag events report screen coordinates, unlike mouse events, so they are converted
            // before hit-testing.
            Point p = m_treeControl.PointToClient(new Point(e.X, e.Y));
            m_lastHit = m_treeControlAdaptor.GetItemAt(p);
    
            ICollection<DomObject> items = Convert(e.Data);

            if (items != null)
            {
                // Only Move is offered; whether the drop really moves or copies is decided per
                // object in Insert.
                e.Effect = DragDropEffects.Move;
            }
        }

        private void treeControl_DragDrop(object sender, DragEventArgs e)
        {
            // Hit-tested again at the exact drop point.
            Point p = m_treeControl.PointToClient(new Point(e.X, e.Y));
            m_lastHit = m_treeControlAdaptor.GetItemAt(p);
            Drop(Convert(e.Data));
        }

        private void treeControl_MouseDown(object sender, MouseEventArgs e)
        {
            Point p = new Point(e.X, e.Y);
            m_lastHit = m_treeControlAdaptor.GetItemAt(p);
        }
        private void treeControl_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Point p = new Point(e.X, e.Y);
                // The menu's command tags depend on the item under the cursor, which is null over
                // empty space.
                m_lastHit = m_treeControlAdaptor.GetItemAt(p);
                // Query the user for an option.
                var popupTags = new List<object>(GetPopupCommandTags(m_lastHit));

                // RunContextMenu expects screen coordinates.
                Point m = m_treeControl.PointToScreen(p);
                m_commandService.RunContextMenu(popupTags, m);
            }
        }

        private void treeControl_NodeLabelEdited(object sender, TreeControl.NodeEventArgs e)
        {
            DomObject node = (DomObject)e.Node.Tag;

            INameable nameable = node.CreateInterface<INameable>();
            if (nameable != null)
            {
                // An empty label is rejected by restoring the current name; no command is recorded
                // in that case.
                if (e.Node.Label != String.Empty)
                {
                    this.Context.Recorder.DoLogicalCommand(
                        (
                            delegate
                            {
                                nameable.Name = e.Node.Label;
                            }
                        ),
                        Localization.EditLabel
                        );
                }
                else
                {
                    e.Node.Label = nameable.Name;
                }
            }
        }
                #endregion


        private IPrototypeFolder GetPrototypeFolder(DomCollection collection)
        {
            IPrototypeFolder folder = null;
            // The collection's root must adapt to a project, otherwise there is no folder and the
            // context is not selected.
            IProject project = collection.RootDomObject.CreateInterface<IProject>();
            if (project != null)
            {                
                folder = project.GetFolder<IPrototypeFolder>();
            }

            return folder;
        }

        private DomObject GetDropCategory()
        {
            DomObject item = null;

            return item;
        }


        #region DomTreeAdaptor
        /// <summary>
        /// A DomTreeAdaptor setting up the proper DragDrop format
        /// </summary>
        private class PrototypeTreeAdaptor : DomTreeAdaptor
        {
            /// <summary>
            /// Initiate a drag and drop operation, using this tree control's
            /// model-specific drag-and-drop logic to format the data.</summary>
            /// <param name="items">Non-empty list of paths to items being dragged</param>
            /// <param name="control">Control from where the drag originated</param>
            public override void DoDragDrop(ICollection<Path<DomObject>> items, Control control)
            {
                // Allowed effects include Move so the Move effect set in DragOver is permitted.
                object data = PrototypeDropConverter.CreateDrop(items);
                control.DoDragDrop(data, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link | DragDropEffects.Scroll);
            }

 
        }

        #endregion
    }


    #region Rename command
    /// <summary>
    /// Dialog that renames a set of objects to numbered names built from optional prefix, base name
    /// and suffix.
    /// </summary>
    internal class RenameCommandDialog : Form
    {
        internal void SetEditor(DomEditor editor)
        {
            m_editor = editor;
        }

        public RenameCommandDialog()
        {
            InitializeComponent();

            // Only the form's direct child controls are hooked; each validation re-evaluates
            // whether Rename is enabled.
            foreach (var control in Controls)
            {
                ((Control)control).Validated += new EventHandler(control_Validated);
            }

            renameButton.Click += new EventHandler(renameButton_Click);
        }

        void control_Validated(object sender, EventArgs e)
        {
            renameButton.Enabled = CanRename();
        }

        /// <summary>
        /// Requires at least one object and at least one checked part with text; the number alone
        /// does not enable renaming.
        /// </summary>
        private bool CanRename()
        {
            var selection = GetSelection();
            if (selection.Count > 0)
            {
                if ((baseNameCheckBox.Checked && !String.IsNullOrEmpty(baseNameTextBox.Text)) ||
                    (prefixCheckBox.Checked && !String.IsNullOrEmpty(prefixTextBox.Text)) ||
                    (suffixCheckBox.Checked && !String.IsNullOrEmpty(suffixTextBox.Text)))
                    return true;
            }
            
            return false;
        }


        void renameButton_Click(object sender, EventArgs e)
        {
            if (m_editor != null)
            {
                // An unchecked part contributes an empty string.
                string baseName = baseNameCheckBox.Checked ? baseNameTextBox.Text : String.Empty;
                string prefix = prefixCheckBox.Checked ? prefixTextBox.Text : String.Empty;
                string suffix = suffixCheckBox.Checked ? suffixTextBox.Text : String.Empty;
                decimal baseNumber = baseNumberNumericUpDown.Value;
                decimal step = stepNumericUpDown.Value;
                
            
                // The object list is taken once, before the command runs.
                var domObjects = GetSelection();
                // All renames form one logical command, so a single undo reverts the whole batch.
                m_editor.Context.Recorder.DoLogicalCommand(
                    delegate
                    {
                        foreach (var obj in domObjects)
                        {
                            // Objects whose type has no id attribute keep their name but still use
                            // up a number, so numbers follow the position in the list. Example:
                            // prefix "p_", base "Box", suffix "_", base number 1, step 2 gives
                            // "p_Box_1", "p_Box_3", "p_Box_5".
                            DomMetaAttribute dma = obj.Type.IdAttribute;
                            if (dma != null)
                            {
                                // The number always comes last, after the suffix.
                                string name = prefix + baseName+suffix + baseNumber.ToString();
                                obj.SetAttribute(dma, name);
                            }
                            baseNumber += step;
                        }
                    }, 
                    "Rename selection"
                    );

            }
            
        }

        private List<DomObject> GetSelection()
        {
            var objects = new List<DomObject>();
            // With the selection option unchecked, or no editor set, the list is empty and
            // CanRename reports false.
            if (selectionRadioButton.Checked)
            {
                if (m_editor != null)
                {
                    foreach (var p in m_editor.LogicalSelection)
                    {
                        // Last is the selected object at the end of each path.
                        objects.Add(p.Last);
                    }
                }
            }

            return objects;
        }

        /// <summary>
        /// Closing is cancelled and the form hidden, so the same instance survives and can be shown
        /// again.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            e.Cancel = true;
            this.Hide(); // prevents our Form from going to the system taskbar
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Null until SetEditor is called; renaming does nothing while it is null.
        /// </summary>
        private DomEditor m_editor;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RenameCommandDialog));
            this.baseNameCheckBox = new System.Windows.Forms.CheckBox();
            this.selectionRadioButton = new System.Windows.Forms.RadioButton();
            this.pickRadioButton = new System.Windows.Forms.RadioButton();
            this.prefixCheckBox = new System.Windows.Forms.CheckBox();
            this.baseNameTextBox = new System.Windows.Forms.TextBox();
            this.prefixTextBox = new System.Windows.Forms.TextBox();
            this.suffixTextBox = new System.Windows.Forms.TextBox();
            this.suffixCheckBox = new System.Windows.Forms.CheckBox();
            this.numberedTextBox = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.baseNumberNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.stepNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.renameButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.baseNumberNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // baseNameCheckBox
            // 
            resources.ApplyResources(this.baseNameCheckBox, "baseNameCheckBox");
            this.baseNameCheckBox.Name = "baseNameCheckBox";
            this.baseNameCheckBox.UseVisualStyleBackColor = true;
            // 
            // selectionRadioButton
            // 
            resources.ApplyResources(this.selectionRadioButton, "selectionRadioButton");
            this.selectionRadioButton.Checked = true;
            this.selectionRadioButton.Name = "selectionRadioButton";
            this.selectionRadioButton.TabStop = true;
            this.selectionRadioButton.UseVisualStyleBackColor = true;
            // 
            // pickRadioButton
            // 
            resources.ApplyResources(this.pickRadioButton, "pickRadioButton");
            this.pickRadioButton.Name = "pickRadioButton";
            this.pickRadioButton.UseVisualStyleBackColor = true;
            // 
            // prefixCheckBox
            // 
            resources.ApplyResources(this.prefixCheckBox, "prefixCheckBox");
            this.prefixCheckBox.Name = "prefixCheckBox";
            this.prefixCheckBox.UseVisualStyleBackColor = true;
            // 
            // baseNameTextBox
            // 
            resources.ApplyResources(this.baseNameTextBox, "baseNameTextBox");
            this.baseNameTextBox.Name = "baseNameTextBox";
            // 
            // prefixTextBox
            // 
            resources.ApplyResources(this.prefixTextBox, "prefixTextBox");
            this.prefixTextBox.Name = "prefixTextBox";
            // 
            // suffixTextBox
            // 
            resources.ApplyResources(this.suffixTextBox, "suffixTextBox");
            this.suffixTextBox.Name = "suffixTextBox";
            // 
            // suffixCheckBox
            // 
            resources.ApplyResources(this.suffixCheckBox, "suffixCheckBox");
            this.suffixCheckBox.Name = "suffixCheckBox";
            this.suffixCheckBox.UseVisualStyleBackColor = true;
            // 
            // numberedTextBox
            // 
            resources.ApplyResources(this.numberedTextBox, "numberedTextBox");
            this.numberedTextBox.Name = "numberedTextBox";
            this.numberedTextBox.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // baseNumberNumericUpDown
            // 
            resources.ApplyResources(this.baseNumberNumericUpDown, "baseNumberNumericUpDown");
            this.baseNumberNumericUpDown.Name = "baseNumberNumericUpDown";
            // 
            // stepNumericUpDown
            // 
            resources.ApplyResources(this.stepNumericUpDown, "stepNumericUpDown");
            this.stepNumericUpDown.Minimum = new decimal(new int[] {
        1,
        0,
        0,
        0});
            this.stepNumericUpDown.Name = "stepNumericUpDown";
            this.stepNumericUpDown.Value = new decimal(new int[] {
        1,
        0,
        0,
        0});
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // renameButton
            // 
            resources.ApplyResources(this.renameButton, "renameButton");
            this.renameButton.Name = "renameButton";
            this.renameButton.UseVisualStyleBackColor = true;
            // 
            // RenameCommandDialog
            // 
            this.AcceptButton = this.renameButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.renameButton);
            this.Controls.Add(this.stepNumericUpDown);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.baseNumberNumericUpDown);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.numberedTextBox);
            this.Controls.Add(this.suffixTextBox);
            this.Controls.Add(this.suffixCheckBox);
            this.Controls.Add(this.prefixTextBox);
            this.Controls.Add(this.baseNameTextBox);
            this.Controls.Add(this.prefixCheckBox);
            this.Controls.Add(this.pickRadioButton);
            this.Controls.Add(this.selectionRadioButton);
            this.Controls.Add(this.baseNameCheckBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "RenameCommandDialog";
            ((System.ComponentModel.ISupportInitialize)(this.baseNumberNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox baseNameCheckBox;
        private System.Windows.Forms.RadioButton selectionRadioButton;
        private System.Windows.Forms.RadioButton pickRadioButton;
        private System.Windows.Forms.CheckBox prefixCheckBox;
        private System.Windows.Forms.TextBox baseNameTextBox;
        private System.Windows.Forms.TextBox prefixTextBox;
        private System.Windows.Forms.TextBox suffixTextBox;
        private System.Windows.Forms.CheckBox suffixCheckBox;
        private System.Windows.Forms.CheckBox numberedTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown baseNumberNumericUpDown;
        private System.Windows.Forms.NumericUpDown stepNumericUpDown;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button renameButton;
    }

    #endregion
}
