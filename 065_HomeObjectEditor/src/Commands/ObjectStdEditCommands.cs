/*
 * Gives the standard Undo, Redo, Cut, Copy, Delete and Paste commands their behaviour in the
 * object editor. DoCommand is called with doing false to ask whether a command is available, and
 * with doing true to carry it out; each helper follows the same pattern. Copy fills one of two
 * clipboard slots on the document editor, CopiedObject or CopiedGridItem, and clears the other;
 * Paste reads whichever is set. Delete and Paste run their command first and queue it for undo
 * only if it succeeded. HasSelection and the active control decide the target.
 */
using System;
using Pridaren.Editors.Services;
using Pridaren.Editors.Commands;
using Pridaren.Dom.Editors;
using Home.Object;
using Home.Localisation;
using System.Windows.Forms;

namespace Home.ObjectEditor.Commands
{
    public class ObjectStdEditCommands : StandardEditCommands
    {
        public ObjectStdEditCommands()
            : base()
        {
        }

        /// <summary>
        /// Override standard behaviour to change the text of the undo and redo item to reflect the undo or redo command
        /// </summary>
        /// <param name="commandTag"></param>
        /// <param name="state"></param>
        /// <param name="editor"></param>
        protected override void UpdateCommand(object commandTag, CommandState state, DomEditor editor)
        {
            // Undo and Redo labels join the localised word, a space and the name the command queue
            // reports for the next undo or redo. Any other command, or a tag that is not a
            // standard command, gets the base labelling.
            if (commandTag is StandardCommand)
            {
                StandardCommand stdCommand = (StandardCommand)commandTag;
                if (stdCommand == StandardCommand.Undo)
                {
                    state.Text = ApplicationLocalisation.Instance.GetPhrase("Undo") + " " + editor.Context.CommandQueue.UndoName;
                    return;
                }
                else if (stdCommand == StandardCommand.Redo)
                {
                    state.Text = ApplicationLocalisation.Instance.GetPhrase("Redo") + " " + editor.Context.CommandQueue.RedoName;
                    return;
                }
            }
            base.UpdateCommand(commandTag, state, editor);
        }

        /// <summary>
        /// The empty body means nothing runs after a command here.
        /// </summary>
        protected override void DoAfterCommand(object commandTag, DomEditor editor)
        {
        }

        /// <summary>
        /// Override standard behaviour to make use of our own ObjectEditorCommands where appropriate and for cut and paste
        /// </summary>
        /// <param name="commandTag"></param>
        /// <param name="editor"></param>
        /// <param name="doing"></param>
        /// <returns></returns>
        protected override bool DoCommand(object commandTag, DomEditor editor, bool doing)
        {
            // With doing false, availability is only queried; with doing true, the action is also
            // performed. Without a current object, every command is unavailable.
            bool canDo = false;
            ObjectDocumentEditor objEditor = (ObjectDocumentEditor)editor;
            if (objEditor.CurrentObject == null) return false;

            switch ((StandardCommand)commandTag)
            {
                case StandardCommand.Undo:
                    canDo = editor.Context.CommandQueue.CanUndo;
                    if (canDo && doing)
                    {
                        editor.Context.CommandQueue.Undo();
                    }
                    break;
                case StandardCommand.Redo:
                    canDo = editor.Context.CommandQueue.CanRedo;
                    if (canDo && doing)
                    {
                        editor.Context.CommandQueue.Redo();
                    }
                    break;
                case StandardCommand.Cut:
                    // Cut is a copy followed by a delete that passes askIfSure false. Because &&
                    // short-circuits, no delete is tried when nothing can be copied.
                    if (DoCopy(doing) && DoDelete(doing, false))
                    {
                        canDo = true;
                    }
                    break;
                case StandardCommand.Delete:
                    // A plain Delete passes askIfSure true.
                    canDo = DoDelete(doing, true);
                    break;
                case StandardCommand.Copy:
                    canDo = DoCopy(doing);
                    break;
                case StandardCommand.Paste:
                    canDo = DoPaste(doing);
                    break;
            }
            return canDo;
        }

        /// <summary>
        /// Returns the first non-null selection in a fixed order: component, localisation item,
        /// bag, list, resource, then metadata, or null when none is set. A selected component
        /// therefore hides any other kind of selection held at the same time.
        /// </summary>
        private IParentable HasSelection(ObjectDocumentEditor objEditor)
        {
            if (objEditor.SelectedComponent != null)
            {
                return objEditor.SelectedComponent;
            }
            else if (objEditor.SelectedLocalisationItem != null)
            {
                return objEditor.SelectedLocalisationItem;
            }
            else if (objEditor.SelectedObjectBag != null)
            {
                return objEditor.SelectedObjectBag;
            }
            else if (objEditor.SelectedObjectList != null)
            {
                return objEditor.SelectedObjectList;
            }
            else if (objEditor.SelectedResource != null)
            {
                return objEditor.SelectedResource;
            }
            else if (objEditor.SelectedMetadata != null)
            {
                return objEditor.SelectedMetadata;
            }

            return null;
        }

        private bool CanPasteWithSelectedObject(IParentable selected, IParentable copied)
        {
            // Components, bags and lists accept a component, bag or list; localised items and
            // resources accept only their own kind. Any other pairing, such as a resource onto a
            // component, is refused.
            if (selected is ObjectComponent || selected is ObjectBag || selected is ObjectList)
            {
                if (copied is ObjectComponent || copied is ObjectBag || copied is ObjectList)
                {
                    return true;
                }
            }
            else if (selected is ObjectLocalisedItem && copied is ObjectLocalisedItem)
            {
                return true;
            }
            else if (selected is ObjectResource && copied is ObjectResource)
            {
                return true;
            }

            return false;
        }

        private bool CanPasteWithSelectedCategory(IParentable selected, IParentable copied, ObjectDocumentEditor objEditor)
        {
            // With no item selected, the target is judged by the selected tree node's caption
            // compared with the localised category names. A component, bag or list may go under
            // Components, a resource only under Resources, and a localised item only under
            // Localisation; with no node selected, nothing can be pasted.
            TreeNode node = objEditor.TreeLister.SelectedNode;
            if (node != null)
            {
                if (node.Text.Equals(ApplicationLocalisation.Instance.GetPhrase("Components")))
                {
                    if (copied is ObjectComponent)
                    {
                        return true;
                    }
                    else if (copied is ObjectBag)
                    {
                        return true;
                    }
                    else if (copied is ObjectList)
                    {
                        return true;
                    }
                }
                else if (node.Text.Equals(ApplicationLocalisation.Instance.GetPhrase("Resources")))
                {
                    if (copied is ObjectResource)
                    {
                        return true;
                    }
                }
                else if (node.Text.Equals(ApplicationLocalisation.Instance.GetPhrase("Localisation")))
                {
                    if (copied is ObjectLocalisedItem)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private bool DoCopy(bool doing)
        {
            bool canDo = false;
            ObjectDocumentEditor objEditor = ObjectEditorApplication.Editor;

            IParentable selected = HasSelection(objEditor);
            if (selected != null)
            {
                // Metadata can be copied only as a property value, so a grid item must be
                // selected. Bags and lists are never copyable, and other items cannot be copied
                // while the resource override control is the active or last active control.
                if (selected is ObjectMetadata)
                {
                    if (objEditor.SelectedGridItem == null)
                    {
                        return false;
                    }
                }
                else if (selected is ObjectBag || selected is ObjectList)
                {
                    return false;
                }
                else if (ObjectEditorControlHost.ActiveOrLastActiveControl == ObjectEditorControlHost.GetControl<ResourceOverrideControl>())
                {
                    return false;
                }
                canDo = true;
                if (doing)
                {
                    GridItem item = objEditor.SelectedGridItem;
                    // When the property grid is the active or last active control and a grid item
                    // is selected, the property value is copied instead of the tree item. A null
                    // value leaves both slots unchanged even though the command still reports
                    // success.
                    if (item != null
                        && ObjectEditorControlHost.ActiveOrLastActiveControl == ObjectEditorControlHost.GetControl<PropertyContainer>())
                    {
                        if (item.Value != null)
                        {
                            objEditor.CopiedGridItem = item;
                            objEditor.CopiedObject = null;
                        }
                    }
                    else
                    {
                        // Clonable items are stored as a clone made against the current object;
                        // other items are stored by reference.
                        if (selected is IObjectClonable)
                        {
                            objEditor.CopiedObject = ((IObjectClonable)selected).Clone(objEditor.CurrentObject);
                        }
                        else
                        {
                            objEditor.CopiedObject = selected;
                        }
                        // Setting one slot always clears the other, so a paste never has both
                        // kinds of copied data from a single copy.
                        objEditor.CopiedGridItem = null;
                    }
                }
            }
            return canDo;
        }

        private bool DoDelete(bool doing, bool askIfSure)
        {
            bool canDo = false;
            ObjectDocumentEditor objEditor = ObjectEditorApplication.Editor;

            IParentable selected = HasSelection(objEditor);
            if (selected != null)
            {
                // Delete follows the focus: first a selected entry in an active resource override
                // list, then a selected property grid item, then the tree item itself.
                ResourceOverrideControl overControl = ObjectEditorControlHost.GetControl<ResourceOverrideControl>();

                if (overControl.OverrideListView.SelectedItems.Count > 0 && overControl == ObjectEditorControlHost.ActiveOrLastActiveControl)
                {
                    canDo = true;
                    if (doing)
                    {
                        // Only the first selected override is deleted.
                        DeleteResourceOverride command = new DeleteResourceOverride((ObjectLocalResource)selected, (ResourceOverride)overControl.OverrideListView.SelectedItems[0].Tag, askIfSure);
                        command.Do();
                        // The command runs immediately and enters the undo queue only when it
                        // succeeded.
                        if (command.Success)
                        {
                            objEditor.Context.CommandQueue.Add(command);
                        }
                    }
                }
                else if (objEditor.SelectedGridItem != null && ObjectEditorControlHost.ActiveOrLastActiveControl == ObjectEditorControlHost.GetControl<PropertyContainer>())
                {
                    canDo = true;
                    if (doing)
                    {
                        DeleteProperty command = new DeleteProperty(selected, objEditor.SelectedGridItem.Label, objEditor.SelectedGridItem.Value);
                        command.Do();
                        if (command.Success)
                        {
                            objEditor.Context.CommandQueue.Add(command);
                        }
                    }
                }
                else
                {
                    // For tree items, the ObjectCommands plugin decides for components and
                    // resources, while bags and lists are deletable only when their parent is a
                    // list. Any other kind, such as a localised item, leaves canDo false, and
                    // metadata returns false at once.
                    ObjectCommands co = objEditor.Plugins.GetPlugin<ObjectCommands>();
                    if (selected is ObjectComponent)
                    {
                        canDo = co.CanDoCommand(ObjectCommands.Command.kDeleteComponent);
                    }
                    else if (selected is ObjectResource)
                    {
                        canDo = co.CanDoCommand(ObjectCommands.Command.kDeleteResource);
                    }
                    else if (selected is ObjectBag || selected is ObjectList)
                    {
                        canDo = (objEditor.SelectedObjectList != null && objEditor.SelectedObjectList.Parent is ObjectList) ||
                            (objEditor.SelectedObjectBag != null && objEditor.SelectedObjectBag.Parent is ObjectList);
                    }
                    else if (selected is ObjectMetadata)
                    {
                        return false;
                    }
                    if (canDo)
                    {
                        if (doing)
                        {
                            DeleteItem command = new DeleteItem(selected, askIfSure);
                            command.Do();
                            if (command.Success)
                            {
                                objEditor.Context.CommandQueue.Add(command);
                            }
                        }
                    }
                }
            }
            return canDo;
        }

        private bool DoPaste(bool doing)
        {
            bool canDo = false;
            ObjectDocumentEditor objEditor = ObjectEditorApplication.Editor;
            IParentable selected = HasSelection(objEditor);
            // An object on the clipboard takes priority over a copied grid value. With a tree item
            // selected the pairing rules apply; without one, the selected category node decides,
            // and PasteItem is then built with a null selection.
            if (objEditor.CopiedObject != null)
            {
                if (selected != null)
                {
                    canDo = CanPasteWithSelectedObject(selected, objEditor.CopiedObject);
                }
                else
                {
                    canDo = CanPasteWithSelectedCategory(selected, objEditor.CopiedObject, objEditor);
                }
                if (canDo)
                {
                    if (doing)
                    {
                        PasteItem command = new PasteItem(selected, objEditor.CopiedObject);
                        command.Do();
                        if (command.Success)
                        {
                            objEditor.Context.CommandQueue.Add(command);
                        }
                    }
                }
            }
            else if (objEditor.CopiedGridItem != null && objEditor.CopiedGridItemValue != null)
            {
                GridItem item = objEditor.SelectedGridItem;
                if (item != null)
                {
                    canDo = true;
                    if (doing)
                    {
                        PasteProperty command = new PasteProperty(selected, objEditor.SelectedGridItem.Label, objEditor.SelectedGridItem.Value, objEditor.CopiedGridItemValue);
                        command.Do();
                        if (command.Success)
                        {
                            objEditor.Context.CommandQueue.Add(command);
                        }
                    }
                }
            }
            return canDo;
        }
    }
}
