/*
 * Two undoable editor commands. PasteItem inserts a copied item into the current object in a way
 * chosen by the item's runtime type, and keeps whatever was actually inserted in m_copied so that
 * Undo can remove it again. ReorderResourceOverride moves one override of a resource between two
 * indices and moves it back on Undo, refreshing the override control on every run except the first
 * Do. Both set m_success on a successful Do and clear it on Undo.
 */
using System.Windows.Forms;
using Home.Localisation;
using Home.Object;
using Pridaren.Editors.Commands;

namespace Home.ObjectEditor.Commands
{
    /// <summary>
    /// m_selected is the item that was selected when the command was built and may be null.
    /// m_copied starts as the clipboard item and is replaced by the clone or new item that actually
    /// went in.
    /// </summary>
    internal class PasteItem : ObjectEditorCommand
    {
        public IParentable Copied { get => m_copied; }

        private IParentable m_selected;
        private IParentable m_copied;

        public PasteItem(IParentable selected, IParentable copied)
            : base(ApplicationLocalisation.Instance.GetPhrase("PasteItem"))
        {
            m_selected = selected;
            m_copied = copied;
        }

        public override void Do()
        {
            ObjectDocumentEditor objEditor = ObjectEditorApplication.Editor;
            // Components are added as they are. A duplicate component shows the exception's
            // message, and m_success is not set.
            if (m_copied is ObjectComponent)
            {
                try
                {
                    objEditor.CurrentObject.AddExistingComponent((ObjectComponent)m_copied);
                    objEditor.TreeLister.RefreshNodes();
                    m_success = true;
                }
                catch (ObjEdMultipleComponentException e)
                {
                    System.Windows.Forms.MessageBox.Show(e.Message, "Error");
                }
            }
            else if (m_copied is ObjectLocalisedItem)
            {
                try
                {
                    objEditor.CurrentObject.AddLocalisedItem((ObjectLocalisedItem)m_copied);
                    objEditor.TreeLister.RefreshNodes();
                    m_success = true;
                }
                catch (ObjEdObjectAlreadyExistsException e)
                {
                    // On a reference clash, a clone under the copied item's parent is retried with
                    // the reference oldItem.Reference + i, for i = 1, 2, 3 and so on, one step per
                    // failed add, until an add succeeds; no cap is applied here, unlike the
                    // resource case below.
                    uint i = 1;
                    bool couldAdd = false;
                    ObjectLocalisedItem oldItem = (ObjectLocalisedItem)m_copied;
                    ObjectLocalisedItem newItem = (ObjectLocalisedItem)((IObjectClonable)m_copied).Clone((IObjectDef)m_copied.Parent);
                    do
                    {
                        try
                        {
                            newItem.SetReference(oldItem.Reference, oldItem.Reference + i++);
                            objEditor.CurrentObject.AddLocalisedItem(newItem);
                            objEditor.TreeLister.RefreshNodes();
                            // Keeping the clone rather than the original lets Undo remove what was
                            // really inserted.
                            m_copied = newItem;
                            couldAdd = true;
                        }
                        catch (ObjEdObjectAlreadyExistsException ex) { };

                    } while (!couldAdd);
                    m_success = true;
                }
            }
            // if this is a bag or a list and you have something else selected then make sure the bag is added to the component or bag.
            else if (m_copied is ObjectBag)
            {
                // A bag is pasted only under a selected component, bag or list; with any other
                // selection, or none, nothing happens and m_success is not set.
                if (m_selected != null &&
                    (m_selected is ObjectComponent || m_selected is ObjectBag || m_selected is ObjectList))
                {
                    // The object returns the bag it actually inserted, and that is what Undo will
                    // remove.
                    m_copied = objEditor.CurrentObject.AddExistingObjectBag((ObjectBag)m_copied, m_selected);
                    objEditor.TreeLister.RefreshNodes();
                    m_success = true;
                }
            }
            // if this is a bag or a list and you have something else selected then make sure the list is added to the component or bag.
            else if (m_copied is ObjectList)
            {
                if (m_selected != null &&
                    (m_selected is ObjectComponent || m_selected is ObjectBag || m_selected is ObjectList))
                {
                    // As for a bag, the inserted list is kept: Undo, and a deletion redone, act on it.
                    m_copied = objEditor.CurrentObject.AddObjectList(((ObjectList)m_copied).Name, m_selected);
                    objEditor.TreeLister.RefreshNodes();
                    m_success = true;
                }
            }
            else if (m_copied is ObjectResource)
            {
                try
                {
                    objEditor.CurrentObject.AddLocalResource((ObjectLocalResource)m_copied);
                    objEditor.TreeLister.RefreshNodes();
                    m_success = true;
                }
                catch (ObjEdMultipleResourceException e)
                {
                    // On a name clash, a clone is retried with the name oldItem.Name + i. Because
                    // i is tested after it is incremented, the counters tried run from 1 to at
                    // most 100: the try with 100 leaves i at 101, which ends the loop.
                    uint i = 1;
                    bool couldAdd = false;
                    ObjectLocalResource oldItem = (ObjectLocalResource)m_copied;
                    ObjectLocalResource newItem = (ObjectLocalResource)((IObjectClonable)m_copied).Clone((IObjectDef)m_copied.Parent);
                    do
                    {
                        try
                        {
                            newItem.Name = oldItem.Name + i++;
                            objEditor.CurrentObject.AddLocalResource(newItem);
                            objEditor.TreeLister.RefreshNodes();
                            m_copied = newItem;
                            couldAdd = true;
                        }
                        catch (ObjEdMultipleResourceException ex) { };
                    } while (!couldAdd && i <= 100);
                    m_success = true;
                    // The user is warned when every one of the hundred names was taken.
                    if (!couldAdd) MessageBox.Show("Could not paste resource", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Removes the item held in m_copied, which after Do is the inserted clone, bag or list
        /// rather than necessarily the original clipboard item.
        /// </summary>
        public override void Undo()
        {
            ObjectEditorApplication.Editor.RemoveItem(m_copied);
            m_success = false;
        }
    }



    /// <summary>
    /// Moves one resource override from m_oldIndex to m_newIndex. The redoing flag records whether
    /// a first Do has already succeeded.
    /// </summary>
    internal class ReorderResourceOverride : ObjectEditorCommand
    {
        private int m_oldIndex;
        private int m_newIndex;
        private ObjectResource m_resource;
        private bool redoing;

        public ReorderResourceOverride(ObjectResource resource, int oldIndex, int newIndex)
            : base(ApplicationLocalisation.Instance.GetPhrase("ReorderResourceOverride"))
        {
            m_resource = resource;
            m_oldIndex = oldIndex;
            m_newIndex = newIndex;
            redoing = false;
        }

        public override void Do()
        {
            m_success = m_resource.MoveOverride(m_oldIndex, m_newIndex);
            // The first Do leaves the override control alone, and only a success then sets
            // redoing; every later Do, that is a redo, refreshes the control.
            if (redoing)
            {
                ResourceOverrideControl control = ObjectEditorControlHost.GetControl<ResourceOverrideControl>();
                control.Refresh();
            }
            else
            {
                redoing = m_success;
            }
        }

        public override void Undo()
        {
            // Undo swaps the indices, so a move from 0 to 2 is reversed as a move from 2 to 0, and
            // it always refreshes the control.
            m_resource.MoveOverride(m_newIndex, m_oldIndex);
            ResourceOverrideControl control = ObjectEditorControlHost.GetControl<ResourceOverrideControl>();
            control.Refresh();
            m_success = false;
        }
    }
}
