/*
 * Shows the document root's prototype folder as a tree of categories and the prototypes they
 * contain. Drags out of the tree carry a PrototypeDropConverter payload with the Move effect.
 * Drops into the tree go through Convert and then Insert. Insert moves objects that already sit in
 * a category and clones the rest. It places the result in a category chosen from the item under
 * the pointer, then the last existing category, then a newly created "Default". Mouse and drag
 * handlers keep that item in m_lastHit, and Unload clears it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using Pridaren.Collections;
using Pridaren.Editors;
using Pridaren.Editors.Controls;
using Pridaren.Editors.Models;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;

namespace Pridaren.Dom.Editors.Projects
{
    public class PrototypeLister : DomEditor
    {
        private ITreeControl<DomObject> m_treeControl;
        private PrototypeTreeAdaptor m_treeAdaptor;

        private IPrototypeFolder m_prototypeFolder;

        /// <summary>
        /// Set by mouse-down, right-click release, drag-over and drop; read by Insert and by the
        /// context menu.
        /// </summary>
        private DomObject m_lastHit;

        private ICommandService m_commandService;

        /// <summary>
        /// Wires mouse, drag and label-edit handlers and registers the tree in the right-hand
        /// control group; data binding waits for Bind.
        /// </summary>
        protected override bool Init(PluginDictionary plugins)
        {
            this.m_commandService = plugins.GetPlugin<ICommandService>();
            IControlHostService controlHostService = plugins.GetPlugin<IControlHostService>();
            IControlService controlService = plugins.GetPlugin<IControlService>();
            IImageService imageService = plugins.GetPlugin<IImageService>();

            this.m_treeAdaptor = new PrototypeTreeAdaptor(imageService.GetImageList16());

            this.m_treeControl = controlService.GetTreeControl<DomObject>();
            this.m_treeControl.Control.Text = "Prototype List";
            this.m_treeControl.Control.DragOver += new DragEventHandler(treeControl_DragOver);
            this.m_treeControl.Control.DragDrop += new DragEventHandler(treeControl_DragDrop);
            this.m_treeControl.Control.MouseDown += new MouseEventHandler(treeControl_MouseDown);
            this.m_treeControl.Control.MouseUp += new MouseEventHandler(treeControl_MouseUp);
            this.m_treeControl.LabelEdited += new EventHandler<LabelEditedEventArgs<DomObject>>(treeControl_LabelEdited);

            controlHostService.RegisterControl(this.m_treeControl.Control, StandardControlGroup.Right, null, this);

            return base.Init(plugins);
        }

        public override void Bind(DomEditorContext context)
        {
            // Binds only when the document root has a prototype folder; otherwise the tree is
            // unloaded and CanInsert refuses, so Insert can assume m_prototypeFolder is set.
            if (context != null 
                && context.MasterCollection.RootDomObject.CreateInterface<IPrototypeFolder>() != null)
            {
                base.Bind(context);
                Load();
            }
            else
            {
                Unload();
            }
        }

        /// <summary>
        /// True only while a folder is loaded, since Insert dereferences m_prototypeFolder.
        /// </summary>
        public override bool CanInsert(DomObject domObject)
        {
            return m_prototypeFolder != null;
        }

        /// <summary>
        /// Example: the folder holds categories [Props, Lights] and a prototype from another source
        /// is dropped on blank space. The object is cloned, no category is under the pointer, and
        /// the clone is added to Lights. With no categories at all, a "Default" category is created
        /// to hold it.
        /// </summary>
        public override DomObject Insert(DomObject domObject)
        {
            IPrototypeCategory category = null;
            if (domObject.Parent != null)
            {
                category = domObject.Parent.CreateInterface<IPrototypeCategory>();
            }
            if (category != null)
            {
                // move domObject
                domObject.Parent.RemoveChild(domObject);
            }
            else
            {
                // make copy
                domObject = domObject.Clone();
            }
            // Refers to the same list that is used below for
            // m_prototypeFolder.PrototypeCategories.
            IList<IPrototypeCategory> categories = m_prototypeFolder.PrototypeCategories;
            // add by category type
            category = domObject.CreateInterface<IPrototypeCategory>();
            if (category != null)
            {
                m_prototypeFolder.PrototypeCategories.Add(category);
            }
            else
            {
                // If the hit item is not a category, the fallback is the last category in the
                // folder.
                if (m_lastHit != null)
                {
                    category = m_lastHit.CreateInterface<IPrototypeCategory>();
                }
                if (category == null)
                {
                    int count = categories.Count;
                    if (count > 0)
                        category = categories[count - 1];
                    else
                    {
                        category = m_prototypeFolder.CreatePrototypeCategory();
                        category.Name = "Default";
                        categories.Add(category);
                    }
                }
                category.Prototypes.Add(domObject);
            }
            return domObject;
        }

        #region Drag Drop


        private void treeControl_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
            Point dragPoint = m_treeControl.Control.PointToClient(new Point(e.X, e.Y));
            this.m_lastHit = this.m_treeControl.GetItemAt(dragPoint);

            ICollection<DomObject> dragList = Convert(e.Data);
            if (dragList != null)
            {
                e.Effect = DragDropEffects.Move;
            }
        }

        /// <summary>
        /// Refreshes m_lastHit at the drop point before Drop, because Insert reads it to choose the
        /// category.
        /// </summary>
        private void treeControl_DragDrop(object sender, DragEventArgs e)
        {
            Point dragPoint = m_treeControl.Control.PointToClient(new Point(e.X, e.Y));
            this.m_lastHit = this.m_treeControl.GetItemAt(dragPoint);

            NotifyEditors();
            Drop(Convert(e.Data));
        }

        #endregion

        #region Tree Control Event Handling

        private void treeControl_MouseDown(object sender, MouseEventArgs e)
        {
            Point pnt = new Point(e.X, e.Y);
            this.m_lastHit = this.m_treeControl.GetItemAt(pnt);
        }

        /// <summary>
        /// Re-reads the item under the pointer on a right-click, so the menu targets the clicked
        /// item, or null on blank space.
        /// </summary>
        private void treeControl_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Point pnt = new Point(e.X, e.Y);
                m_lastHit = m_treeControl.GetItemAt(pnt);

                List<Object> commandTags = new List<Object>(GetPopupCommandTags(this.m_lastHit));
                Point popupPoint = this.m_treeControl.Control.PointToScreen(pnt);
                this.m_commandService.RunContextMenu(commandTags, popupPoint);

            }
        }

        private void treeControl_LabelEdited(object sender, LabelEditedEventArgs<DomObject> e)
        {
            INameable nameable = e.Item.CreateInterface<INameable>();
            if (nameable != null)
            {
                Context.Recorder.DoLogicalCommand(delegate()
                {
                    nameable.Name = e.Label;
                }, "Edit Label");
            }
        }

        #endregion

        /// <summary>
        /// Rebuilds the tree from the current context's prototype folder.
        /// </summary>
        private void Collection_Reloaded(object sender, EventArgs e)
        {
            Load();
        }

        /// <summary>
        /// Unload runs first, so a missing folder leaves an empty tree. Label editing is enabled
        /// here, which lets renames reach treeControl_LabelEdited.
        /// </summary>
        private void Load()
        {
            this.Unload();
            this.m_prototypeFolder = Context.MasterCollection.RootDomObject.CreateInterface<IPrototypeFolder>();
            if (m_prototypeFolder != null)
            {
                this.m_treeAdaptor.Bind(m_prototypeFolder.InternalObject);
                this.m_treeControl.Bind(this.m_treeAdaptor, Context.Selection, TreeControlMode.Explore | TreeControlMode.AllowLabelEdit | TreeControlMode.AllowDrop);
            }
        }

        private void Unload()
        {
            this.m_prototypeFolder = null;
            this.m_lastHit = null;
            this.m_treeAdaptor.Bind(null);
        }

        /// <summary>
        /// Items dragged from this tree are wrapped by PrototypeDropConverter, so its Convert
        /// recognises them and returns the originals when dropped back here.
        /// </summary>
        private class PrototypeTreeAdaptor : DomTreeAdaptor
        {
            public PrototypeTreeAdaptor(ImageList imageList)
                : base(imageList)
            {
            }

            public override void DoDragDrop(ICollection<Path<DomObject>> items, Control control)
            {
                object drop = PrototypeDropConverter.CreateDrop(items);
                control.DoDragDrop(drop, DragDropEffects.Move);
            }

            /// <summary>
            /// The folder lists its categories, a category returns its own Prototypes list
            /// directly, and every other item has no children.
            /// </summary>
            public override IEnumerable<DomObject> GetChildren(DomObject parent)
            {
                IPrototypeFolder folder = parent.CreateInterface<IPrototypeFolder>();
                if (folder != null)
                {
                    List<DomObject> children = new List<DomObject>();
                    foreach (IPrototypeCategory category in folder.PrototypeCategories)
                        children.Add(category.InternalObject);
                    return children;
                }
                IPrototypeCategory cat = parent.CreateInterface<IPrototypeCategory>();
                if (cat != null)
                    return cat.Prototypes;
                return new DomObject[0];
            }

        }
    }
}
