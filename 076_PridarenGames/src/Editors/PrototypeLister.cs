/*
 * Shows the game's prototype folder in a tree control. Init builds the control and adaptor and
 * registers them with the host. Bind reacts only to GameDocument contexts, and Load finds the
 * folder through the root IGame and binds the tree to it. Mouse and drag handlers record the item
 * under the cursor in m_lastHit, which Insert reads to pick the category that receives a dropped
 * game object. Right-click opens a context menu for that item. Label edits rename nameable items
 * through the context's recorder.
 */
using System;
using System.Collections.Generic;
using Pridaren.Collections;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Controls;
using Pridaren.Editors.Commands;
using Pridaren.Editors.Models;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Dom.Rendering;
using System.Windows.Forms;
using Pridaren.Utilities;
using System.Drawing;

namespace Pridaren.Games.Editors
{
	/// <summary>
	/// PrototypeLister is an editor that shows the currently available
	/// prototypes in an game project.
	/// </summary>
	public class PrototypeLister : DomEditor
	{
        ITreeControl<DomObject> m_treeControl;
        PrototypeLister.PrototypeTreeAdaptor m_treeAdaptor;
        PrototypeFolder m_prototypeFolder;
        GameDocument m_gameDocument;
        /// <summary>
        /// The item under the cursor at the last mouse-down, right-click, drag-over or drop; Unload
        /// clears it.
        /// </summary>
        DomObject m_lastHit;
        ICommandService m_commandService;

        protected override bool Init(PluginDictionary plugins)
        {
            m_commandService = plugins.GetPlugin<ICommandService>();
            IControlHostService controlHostService = plugins.GetPlugin<IControlHostService>();
            IControlService controlService = plugins.GetPlugin<IControlService>();
            IImageService imageService = plugins.GetPlugin<IImageService>();

            m_treeAdaptor = new PrototypeTreeAdaptor(imageService.GetImageList16());
            
            m_treeControl = controlService.GetTreeControl<DomObject>();
            m_treeControl.Control.Text = Localization.List;
            m_treeControl.Control.DragOver += new DragEventHandler(treeControl_DragOver);
            m_treeControl.Control.DragDrop += new DragEventHandler(treeControl_DragDrop);
            m_treeControl.Control.MouseDown += new MouseEventHandler(treeControl_MouseDown);
            m_treeControl.Control.MouseUp += new MouseEventHandler(treeControl_MouseUp);
            m_treeControl.LabelEdited += new EventHandler<LabelEditedEventArgs<DomObject>>(treeControl_LabelEdited);
            // The tree is registered in the hierarchy control group with the factory image and
            // this editor as its client.
            controlHostService.RegisterControl(m_treeControl.Control, StandardControlGroup.Hierarchy,
                imageService.GetImage("Pridaren.Games.Editors.Resources.factory.png"), this);
            // Returns whatever the base initialization returns.
            return base.Init(plugins);
        }

        /// <summary>
        /// Contexts that are not a GameDocument are ignored and keep the current binding; a
        /// previously loaded document is unloaded before base.Bind and the reload.
        /// </summary>
        protected override void Bind()
        {
            DomEditorContext context = Context;
            GameDocument doc = context as GameDocument;
            if (doc != null)
            {
                if (m_gameDocument != null)
                    Unload();
                base.Bind();
                m_gameDocument = doc;
                Load();
            }
        }

        #region IDomObjectEditor
        protected override bool CanInsert(DomObject domObject)
        {
            DomComplexType type = domObject.Type;
            // Accepts categories and any object that adapts to IGameObject.
            return type == PrototypeCategory.Type ||
                domObject.CanCreateInterface<IGameObject>();
        }

        protected override DomObject Insert(DomObject domObject)
        {
            // An object already inside a category is detached and moved. Anything else is cloned,
            // so its source stays where it was.
            if (domObject.Parent != null && domObject.Parent.Type == PrototypeCategory.Type)
                domObject.Parent.RemoveChild(domObject);
            else
                domObject = domObject.Clone();

            DomComplexType type = domObject.Type;
            // Categories go straight into the folder; game objects need a category, chosen below.
            if (type == PrototypeCategory.Type)
                m_prototypeFolder.InternalObject.AddChild(PrototypeFolder.CategoryElement, domObject);
            else if (domObject.CanCreateInterface<IGameObject>())
            {
                PrototypeCategory category = null;
                // The category under the cursor is preferred. If there is none, the last existing
                // category is used, and if the folder has no categories a new one is created with
                // the localized default name.
                if (m_lastHit != null)
                    category = m_lastHit.CreateInterface<PrototypeCategory>();
                if (category == null)
                {
                    IList<PrototypeCategory> categories = m_prototypeFolder.Categories;
                    int n = categories.Count;
                    if (n > 0)
                    {
                        category = categories[n - 1];
                    }
                    else
                    {
                        category = m_prototypeFolder.CreateChild<PrototypeCategory>("category");
                        category.Name = Localization.CategoryName;
                        categories.Add(category);
                    }
                }
                category.InternalObject.AddChild(PrototypeCategory.GameObjectElement, domObject);
            }
            // Returns the inserted object, which is the clone when one was made.
            return domObject;
        }
        #endregion

        #region Event handling
        private void treeControl_DragOver(object sender, DragEventArgs e)
        {
            // The effect stays None unless the dragged data converts to DOM items, which are then
            // offered as a move.
            e.Effect = DragDropEffects.None;
            // Drag coordinates are in screen space, so they are converted to client space before
            // hit-testing.
            Point p = m_treeControl.Control.PointToClient(new Point(e.X, e.Y));
            m_lastHit = m_treeControl.GetItemAt(p);
            ICollection<DomObject> items = Convert(e.Data);
            if (items != null)
                e.Effect = DragDropEffects.Move;
        }

        private void treeControl_DragDrop(object sender, DragEventArgs e)
        {
            Point p = m_treeControl.Control.PointToClient(new Point(e.X, e.Y));
            // m_lastHit is refreshed from the drop point before Drop runs, and Insert picks its
            // target category from m_lastHit.
            m_lastHit = m_treeControl.GetItemAt(p);
            Drop(Convert(e.Data));
        }

        private void treeControl_MouseDown(object sender, MouseEventArgs e)
        {
            // Mouse event coordinates are already client coordinates, so no conversion is needed.
            Point point = new Point(e.X, e.Y);
            m_lastHit = m_treeControl.GetItemAt(point);
        }

        private void treeControl_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Point point = new Point(e.X, e.Y);
                m_lastHit = m_treeControl.GetItemAt(point);
                // Command tags for the item under the cursor (null when nothing is hit) feed a
                // context menu placed at the matching screen point.
                List<Object> tags = new List<Object>(GetPopupCommandTags(m_lastHit));
                Point screenPoint = m_treeControl.Control.PointToScreen(point);
                m_commandService.RunContextMenu(tags, screenPoint);
            }
        }

        private void treeControl_LabelEdited(object sender, LabelEditedEventArgs<DomObject> e)
        {
            // Only items that adapt to INameable are renamed. A failed rename is reported in the
            // status bar and the output, with its stack trace, and is not rethrown.
            INameable nameable = e.Item.CreateInterface<INameable>();
            if (nameable != null)
            {
                try
                {
                    Context.Recorder.DoLogicalCommand(delegate() { nameable.Name = e.Label; }, Localization.Label);
                }
                catch (Exception ex)
                {
                    ShowStatus(ex.Message);
                    OutDevice.OutLine(MessageType.Error, ex.Message);
                    OutDevice.OutLine(MessageType.Info, ex.StackTrace);
                }
            }
        }

        private void Collection_Reloaded(object sender, EventArgs e)
        {
            Load();
        }
        #endregion

        #region Utilities
        private void Unload()
        {
            m_lastHit = null;
            // Unbinding the adaptor detaches the tree from the old folder.
            m_treeAdaptor.Bind(null);
        }

        private void Load()
        {
            // Load always unloads first and forgets the old folder. Without a game or a prototype
            // folder the tree stays unbound.
            Unload();
            m_prototypeFolder = null;
            IGame game = m_gameDocument.MasterCollection.RootDomObject.CreateInterface<IGame>();
            if (game != null)
                m_prototypeFolder = game.GetFolder<PrototypeFolder>();

            if (m_prototypeFolder != null)
            {
                m_treeAdaptor.Bind(m_prototypeFolder.InternalObject);
                // The control shares the context's selection and shows icons, hierarchy and
                // resolved references and files, and allows label editing.
                m_treeControl.Bind(m_treeAdaptor, Context.Selection, TreeControlMode.ShowHierarchy | TreeControlMode.ResolveReferences | TreeControlMode.ResolveFiles | TreeControlMode.AllowEditing | TreeControlMode.ShowIcons);
            }
        }

        private DomObject GetDropCategory()
        {
            DomObject category=null;

            return category;
        }
        #endregion

        #region PrototypeTreeAdaptor : DomTreeAdadptor
        private class PrototypeTreeAdaptor : DomTreeAdaptor
        {
            public PrototypeTreeAdaptor(ImageList imageList) : base(imageList)
            {
            }

            public override void DoDragDrop(ICollection<Path<DomObject>> items, System.Windows.Forms.Control control)
            {
                // Dragged tree paths are packaged by PrototypeDropConverter and offered with every
                // drag effect allowed.
                Object data = PrototypeDropConverter.CreateDrop(items);
                control.DoDragDrop(data, DragDropEffects.All);
            }
        }
        #endregion
    }
}
