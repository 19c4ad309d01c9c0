/*
 * ChildListEditor edits a list of DomObject children from a property grid in two ways: a modal
 * dialog opened through EditValue, and an inline collection control from GetEditingControl.
 * Initialize must run before the dialog is used, because it builds the array of creatable types
 * that every dialog's Add button offers. The dialog edits the passed list in place, running each
 * add, delete and move through the active context's recorder when one exists, and repeats each
 * change in its list box so both stay aligned by index. The inline control handles drag-and-drop:
 * drop converter plugins turn dropped data into DomObjects, which are inserted under the context's
 * last selected object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Diagnostics.CodeAnalysis;

using Sce.Atf;
using Pridaren.Editors.Models;

namespace Pridaren.Dom.Editors.Internal
{
    /// <summary>UITypeEditor for editing a DomNodeList</summary>
    public class ChildListEditor : UITypeEditor, Pridaren.Controls.PropertyEditing.IPropertyEditor, IAnnotatedParams
    {
        #region UITypeEditor Overrides

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal makes the property grid show a button that opens the dialog, rather than a
            // drop-down.
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(
            ITypeDescriptorContext context,
            IServiceProvider provider,
            object value)
        {
            // Without an editor service no dialog is shown and the value comes back untouched.
            var editorService =
                provider.GetService(typeof(IWindowsFormsEditorService))
                as IWindowsFormsEditorService;
            if (editorService != null)
            {
                // The dialog edits this list directly, so every change made in the form lands in
                // the property value itself.
                var domNodeList = value as IList<DomObject>;
                // m_types comes from Initialize, so a dialog opened before Initialize runs has no
                // types to offer.
                using (var form = new Form(m_types, domNodeList))
                {
                    form.Text = m_displayText;
                    editorService.ShowDialog(form);
                }
            }

            // The same reference is returned because edits were applied to the list in place, not
            // to a copy.
            return value;
        }
        #endregion

        #region IPropertyEditor Members
        public void Initialize(string[] parameters)
        {
            // Parameters are schema name, complex type name and an optional dialog title; fewer
            // than two throws ArgumentException.
            if (parameters.Length >= 2)
            {
                string schemaName = parameters[0];
                string complexTypeName = parameters[1];
                if (parameters.Length >= 3)
                    m_displayText = parameters[2];

                var schema = DomSchemaRegistry.GetSchema(schemaName);
                var listType = schema.GetComplexType(complexTypeName);

                var names = new List<DomComplexType>();
                // GetItemName returns null for abstract types, so only types with a name can be
                // offered for creation.
                string name = Form.GetItemName(listType);
                if (name != null)
                    names.Add(listType);

                foreach (var type in DomSchemaRegistry.GetComplexTypes(listType))
                {
                    name = Form.GetItemName(type);
                    if (name != null)
                        names.Add(type);
                }

                // For example, an abstract list type whose related types all lack a name leaves
                // the list empty, and the editor refuses to initialize.
                if (names.Count == 0)
                    throw new InvalidOperationException("No annotated types to display");

                // The list type comes first, so with one type the form shows a plain Add button
                // and with several the drop-down lists them in this order.
                m_types = names.ToArray();
            }
            else
            {
                throw new ArgumentException("Can't parse parameters");
            }
        }

        /// <summary>Creates editing control for this property editor</summary>
        /// <param name="context">Context</param>
        /// <returns>Control that provides editing functionality for this property editor</returns>
        public virtual System.Windows.Forms.Control GetEditingControl(Pridaren.Controls.PropertyEditing.EditingControlContext context)
        {
            // A fresh control is made on each call and does not use m_types or m_displayText.
            return new CollectionEditingControl(context);
        }
        #endregion

        #region Fields

        /// <summary>
        /// Null until Initialize runs; the same array is handed to every Form this editor opens.
        /// </summary>
        private DomComplexType[] m_types;
        /// <summary>
        /// Dialog title; stays null when Initialize gets only two parameters.
        /// </summary>
        private string m_displayText;

        protected class CollectionEditingControl : Pridaren.Controls.PropertyEditing.CollectionEditingControl, Pridaren.Controls.PropertyEditing.ICacheablePropertyControl
        {
            #region Constructors
            public CollectionEditingControl(Pridaren.Controls.PropertyEditing.EditingControlContext context)
                : base(context)
            {
            }
            #endregion

            #region BaseListControl overrides
            /// <summary>
            /// Label lookup falls through three stages: labels filled in by IListable adapters,
            /// then the type's description for non-abstract types, then ToString.
            /// </summary>
            protected override string GetItemString(object item)
            {
                var domObject = (DomObject)item;
                var itemInfo = new ItemInfo();
                var listables = domObject.CreateInterfaces<IListable>();
                foreach (var listable in listables)
                    listable.GetInfo(itemInfo);

                var label = itemInfo.Label;
                if (String.IsNullOrEmpty(label))
                {
                    var type = domObject.Type;
                    if (!type.IsAbstract)
                        label = Annotations.GetDescription(type);

                    if (label == null)
                        label = domObject.ToString();
                }
                return label;
            }

            protected override PropertyDescriptor[] GetDescriptors(object item)
            {
                return Context.GetPropertyDescriptors(item);
            }

            /// <summary>
            /// The drag carries a one-element array holding the item's path in the tree.
            /// </summary>
            protected override object ConvertDragDropItem(object item)
            {
                var domObject = (DomObject)item;
                var path = new Path<DomObject>(domObject.GetPath());
                return new Path<DomObject>[] { path };
            }

            protected virtual bool CanInsert(DomObject domObject)
            {
                // The object last selected in the context serves as the parent for every insert,
                // both in the CanInsert check and in Insert.
                var lastSelected = (DomObject)Context.LastSelected;
                return lastSelected.CanParent(domObject);
            }

            /// <summary>
            /// Uses the first child slot of the parent that accepts the object, so the move runs
            /// only once.
            /// </summary>
            protected virtual DomObject Insert(int index, DomObject domObject)
            {
                var parent = (DomObject)Context.LastSelected;
                foreach (var metaElement in parent.Type.Children)
                {
                    if (!parent.CanParent(domObject, metaElement))
                        continue;

                    var children = parent.GetChildren(metaElement);
                    // oldIndex is -1 when the object is not already in this child slot.
                    int oldIndex = children.IndexOf(domObject);
                    // Moving forward within the same parent needs one step back because removing
                    // the object first shifts later children down. Example: [A,B,C], drop A at
                    // index 2 gives index 1; after removing A, [B,C] becomes [B,A,C].
                    if (domObject.Parent == parent && index > oldIndex)
                        index--;

                    // Equal indices mean the drop leaves the order unchanged, so no command is
                    // recorded and no refresh happens.
                    if (index != oldIndex)
                    {
                        // Items is reordered at once so the display matches the new order; the
                        // bounds check keeps RemoveAt and Insert within the list.
                        if (domObject.Parent == parent && Items.Count > index && Items.Count > oldIndex)
                        {
                            var listItem = Items[oldIndex];
                            Items.RemoveAt(oldIndex);
                            Items.Insert(index, listItem);
                        }

                        // Removal and insertion run as a single logical command under the
                        // drag-and-drop name; removing first detaches the object from whatever
                        // parent it had, including this one.
                        Context.DoLogicalCommand(() =>
                        {
                            if (domObject.Parent != null)
                                domObject.Parent.RemoveChild(domObject);
                            parent.InsertChild(metaElement, index, domObject);
                        }, Localization.DragAndDrop);
                        Refresh();
                    }
                    break;
                }
                // The same object is returned whether it moved, stayed put, or found no accepting
                // slot.
                return domObject;
            }
            #endregion

            #region Drag-n-drop Support
            protected override void OnDragOver(DragEventArgs e)
            {
                // Move is offered only when some plugin converts the data into objects that can
                // all be inserted; otherwise the effect is left as the base sets it.
                var converted = Convert(e.Data);
                if (converted != null)
                    e.Effect = DragDropEffects.Move;

                base.OnDragOver(e);
            }

            protected override void OnDragDrop(DragEventArgs e)
            {
                var pt = PointToClient(new System.Drawing.Point(e.X, e.Y));
                // The insertion index comes from the drop point's Y in client coordinates;
                // incrementing per item keeps several dropped items in order, e.g. index 2 with
                // three items inserts at 2, 3 and 4.
                int index = GetInsertionIndex(pt.Y);
                var converted = Convert(e.Data);
                if (converted != null)
                    foreach (var item in converted)
                        Insert(index++, item);

                base.OnDragDrop(e);
            }

            // has logic to find an IDropConverterPlugin
            private ICollection<DomObject> Convert(IDataObject dataObject)
            {
                // Plugins are tried in order and the first that returns a non-empty, fully
                // insertable collection wins; a plugin that throws is logged and the next is
                // tried, and null means none succeeded.
                var plugins =
                    Pridaren.Collections.Singleton<Pridaren.Editors.Plugins.PluginDictionary>.Instance.GetPlugins<IDropConverterPlugin>();
                foreach (var plugin in plugins)
                {
                    try
                    {
                        var converted = plugin.Convert(dataObject, null);
                        if (converted != null && converted.Count > 0 && CanInsert(converted))
                            return converted;
                    }
                    catch (System.Exception ex)
                    {
                        Outputs.WriteLine(OutputMessageType.Error, Localization.DragAndDropError + ": " + ex.Message);
                    }
                }
                return null;
            }

            /// <summary>
            /// All-or-nothing: one object that the parent can't accept rejects the whole drop. An
            /// empty collection passes here, but Convert already requires at least one item.
            /// </summary>
            private bool CanInsert(ICollection<DomObject> converted)
            {
                foreach (var domObject in converted)
                    if (!CanInsert(domObject))
                        return false;

                return true;
            }
            #endregion

        }

        private class Form : System.Windows.Forms.Form
        {
            public Form(DomComplexType[] types, IList<DomObject> children)
            {
                m_types = types;
                m_children = children;
                // The context is read once at construction; when it is null, edits go straight to
                // the list without the recorder.
                m_context = DomEditorContext.ActiveContext;

                // With one type, a plain button adds it; with several, each menu item's Tag holds
                // its type so the drop-down handler can read it back.
                if (m_types.Length == 1)
                {
                    var addButton = new ToolStripButton(null, s_addImage, addButton_Click);
                    string name = GetItemName(m_types[0]);
                    addButton.ToolTipText = "Add a new " + name;
                    m_addButton = addButton;
                }
                else
                {
                    var addDropDown = new ToolStripDropDownButton(null, s_addImage);
                    addDropDown.DropDownItemClicked += addButton_DropDownItemClicked;
                    foreach (var type in m_types)
                    {
                        string name = GetItemName(type);
                        var menuItem = new ToolStripMenuItem(name);
                        menuItem.Tag = type;
                        addDropDown.DropDownItems.Add(menuItem);
                    }
                    m_addButton = addDropDown;
                }

                m_deleteButton = new ToolStripButton(null, s_deleteImage, deleteButton_Click);
                m_deleteButton.ToolTipText = "Delete selected item";

                m_moveUpButton = new ToolStripButton(null, s_arrowUpImage, moveUpButton_Click);
                m_moveUpButton.ToolTipText = "Move item up";

                m_moveDownButton = new ToolStripButton(null, s_arrowDownImage, moveDownButton_Click);
                m_moveDownButton.ToolTipText = "Move item down";

                m_toolStrip = new ToolStrip();
                m_toolStrip.GripStyle = ToolStripGripStyle.Hidden;
                m_toolStrip.Dock = DockStyle.Top;
                m_toolStrip.Items.Add(m_addButton);
                m_toolStrip.Items.Add(m_deleteButton);
                m_toolStrip.Items.Add(m_moveUpButton);
                m_toolStrip.Items.Add(m_moveDownButton);

                m_listBox = new ListBox();
                m_listBox.Dock = DockStyle.Fill;
                m_listBox.IntegralHeight = false;
                m_listBox.SelectedIndexChanged += listBox_SelectedIndexChanged;
                // Items are listed before UpdateButtons so the first button states reflect the
                // list with nothing selected, which disables delete and both moves.
                foreach (var child in children)
                    AddListItem(child);
                UpdateButtons();

                m_propertyGrid = new Pridaren.Controls.PropertyEditing.PropertyGrid();
                m_propertyGrid.Dock = DockStyle.Fill;

                m_splitContainer = new SplitContainer();
                m_splitContainer.Dock = DockStyle.Fill;
                m_splitContainer.SuspendLayout();
                m_splitContainer.Panel1.Controls.Add(m_listBox);
                // WinForms docks later-added controls first, so the toolstrip takes the top edge
                // and the list box, added earlier, fills what remains.
                m_splitContainer.Panel1.Controls.Add(m_toolStrip);
                m_splitContainer.Panel2.Controls.Add(m_propertyGrid);
                m_splitContainer.ResumeLayout(true);

                SuspendLayout();
                Text = "Collection Editor";
                Size = new System.Drawing.Size(400, 300);
                AutoScaleDimensions = new System.Drawing.SizeF(8f, 16f);
                AutoScaleMode = AutoScaleMode.Font;
                Controls.Add(m_splitContainer);
                ResumeLayout(true);
            }

            /// <summary>
            /// Static so Initialize can filter types with the same naming rule the form uses for
            /// its buttons and menu items.
            /// </summary>
            public static string GetItemName(DomComplexType type)
            {
                string name = null;
                if (!type.IsAbstract)
                    name = Annotations.GetDescription(type);
                return name;
            }

            private void addButton_Click(object sender, EventArgs e)
            {
                AddDomObject(m_types[0]);
            }

            private void addButton_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
            {
                var type = (DomComplexType)e.ClickedItem.Tag;
                AddDomObject(type);
            }

            private void listBox_SelectedIndexChanged(object sender, EventArgs e)
            {
                UpdateButtons();
            }

            private void deleteButton_Click(object sender, EventArgs e)
            {
                // The delete button is enabled only with a selection, so the index is valid; the
                // model and the list box lose the same index, keeping them aligned.
                int selected = m_listBox.SelectedIndex;
                if (m_context != null)
                    m_context.Recorder.DoLogicalCommand(() => m_children.RemoveAt(selected), "Delete Item");
                else
                    m_children.RemoveAt(selected);

                m_listBox.Items.RemoveAt(selected);
                UpdateButtons();
            }

            private void moveUpButton_Click(object sender, EventArgs e)
            {
                // Move up is enabled only when the selection is past the first item, so selected -
                // 1 is never negative; e.g. selected 2 moves the child to 1.
                int selected = m_listBox.SelectedIndex;
                if (m_context != null)
                {
                    m_context.Recorder.DoLogicalCommand(() =>
                    {
                        var child = m_children[selected];
                        m_children.RemoveAt(selected);
                        m_children.Insert(selected - 1, child);
                    }, "Move Item Up");
                }
                else
                {
                    var child = m_children[selected];
                    m_children.RemoveAt(selected);
                    m_children.Insert(selected - 1, child);
                }

                // After the model swap, the two list box entries are swapped to match, and
                // reselecting the moved entry raises SelectedIndexChanged, which updates the
                // buttons.
                var listItem = m_listBox.Items[selected];
                m_listBox.Items[selected] = m_listBox.Items[selected - 1];
                m_listBox.Items[selected - 1] = listItem;
                m_listBox.SelectedIndex = selected - 1;
            }

            private void moveDownButton_Click(object sender, EventArgs e)
            {
                // Move down is enabled only when the selection isn't last, so selected + 1 stays
                // within the list.
                int selected = m_listBox.SelectedIndex;
                if (m_context != null)
                {
                    m_context.Recorder.DoLogicalCommand(() =>
                    {
                        var child = m_children[selected];
                        m_children.RemoveAt(selected);
                        m_children.Insert(selected + 1, child);
                    }, "Move Item Down");
                }
                else
                {
                    var child = m_children[selected];
                    m_children.RemoveAt(selected);
                    m_children.Insert(selected + 1, child);
                }

                // Mirrors the model swap in the list box and follows the moved item with the
                // selection.
                var listItem = m_listBox.Items[selected];
                m_listBox.Items[selected] = m_listBox.Items[selected + 1];
                m_listBox.Items[selected + 1] = listItem;
                m_listBox.SelectedIndex = selected + 1;
            }

            private void AddDomObject(DomComplexType type)
            {
                // The new object is appended at the end, matching the list box entry that
                // AddListItem appends.
                var domObject = new DomObject(type);
                if (m_context != null)
                    m_context.Recorder.DoLogicalCommand(() => m_children.Add(domObject), "Add Item");
                else
                    m_children.Add(domObject);

                AddListItem(domObject);
                UpdateButtons();
            }

            /// <summary>
            /// List box entries are plain label strings fixed when added; they line up with
            /// m_children only by position.
            /// </summary>
            private void AddListItem(DomObject domObject)
            {
                var listables = domObject.CreateInterfaces<IListable>();
                var itemInfo = new ItemInfo((ImageList)null);
                foreach (var listable in listables)
                    listable.GetInfo(itemInfo);

                if (String.IsNullOrEmpty(itemInfo.Label))
                {
                    // Fallback labels count from one by position at add time, e.g. the third entry
                    // becomes "Item 3".
                    int number = m_listBox.Items.Count + 1;
                    itemInfo.Label = "Item " + number.ToString();
                }
                m_listBox.Items.Add(itemInfo.Label);
            }

            private void UpdateButtons()
            {
                // Example: three items with index 2 selected enables delete and move up but not
                // move down; with no selection (-1), all three stay disabled.
                int selected = m_listBox.SelectedIndex;
                int count = m_listBox.Items.Count;
                bool hasSelection = selected != -1;
                bool isFirst = selected == 0;
                bool isLast = selected == count - 1;
                m_deleteButton.Enabled = hasSelection;
                m_moveUpButton.Enabled = hasSelection && !isFirst;
                m_moveDownButton.Enabled = hasSelection && !isLast;
            }

            private DomComplexType[] m_types;
            private IList<DomObject> m_children;
            private DomEditorContext m_context;
            private ToolStripItem m_addButton;
            private ToolStripButton m_deleteButton;
            private ToolStripButton m_moveUpButton;
            private ToolStripButton m_moveDownButton;
            private ToolStrip m_toolStrip;
            private ListBox m_listBox;
            private Pridaren.Controls.PropertyEditing.PropertyGrid m_propertyGrid;
            private SplitContainer m_splitContainer;

            /// <summary>
            /// Images are loaded once per type and shared by every Form instance.
            /// </summary>
            private static System.Drawing.Image s_addImage = ResourceUtil.GetImage16(Resources.AddItemImage);
            private static System.Drawing.Image s_deleteImage = ResourceUtil.GetImage16(Resources.DeleteItemImage);
            private static System.Drawing.Image s_arrowUpImage = ResourceUtil.GetImage16(Resources.UpArrowImage);
            private static System.Drawing.Image s_arrowDownImage = ResourceUtil.GetImage16(Resources.DownArrowImage);
        }
        #endregion
    }
}
