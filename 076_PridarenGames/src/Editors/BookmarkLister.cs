using System;
using Pridaren.Controls;
using Pridaren.Dom.Editors;
using Sce.Atf.Applications;
using Sce.Atf;
using Sce.Atf.Controls;
using System.Windows.Forms;
using Pridaren.Dom;
using Pridaren.Collections;
using Pridaren.Editors.Services;
using System.Drawing;
using System.Collections.Generic;

using Pridaren.Dom.Rendering;
using Pridaren.Games.Viewers;

namespace Pridaren.Games.Editors
{
    /// <summary>
	/// Lister for Bookmarks, ie CameraState objects 
	/// </summary>
	public class BookmarkLister : DomEditor, ICommandClient
	{
		#region Private methods
		/// <summary>
		/// Command tags for this lister; CanDoCommand and DoCommand only act on values of this
		/// enum.
		/// </summary>
		enum Command
		{
			AddBookmark,
		}

		private StandardControlGroup m_controlGroup = StandardControlGroup.CenterPermanent;

		private TreeControl m_treeControl;

		// adaptors for syncing to tree control
		private Sce.Atf.Controls.TreeControlAdaptor<DomObject> m_treeControlAdaptor;
		private BookmarkTreeAdaptor m_treeAdaptor;
		private IBookmark m_rootBookmark;

		/// <summary>
		/// Drop target and context menu target, set by drag and mouse handlers; Insert and
		/// AddBookmark depend on it being set first.
		/// </summary>
		private IBookmark m_lastHit;

		private ICommandService m_commandService;


		/// <summary>
		/// Finishes initializing component by setting up services and window layout</summary>
		/// <param name="plugins">Context object of host for this plugin</param>
		/// <returns>True iff this tool can activate its services</returns>
		protected override bool Init(Pridaren.Editors.Plugins.PluginDictionary plugins)
		{
			// save context
			m_commandService = plugins.GetPlugin<ICommandService>();

			Pridaren.Editors.Services.IControlHostService controlHostService = plugins.GetPlugin<Pridaren.Editors.Services.IControlHostService>();
			Pridaren.Editors.Services.IImageService imageService = plugins.GetPlugin<Pridaren.Editors.Services.IImageService>();

			m_treeAdaptor = new BookmarkTreeAdaptor();

			// tree control
			m_treeControl = new TreeControl();
			m_treeControl.Name = Localization.Bookmarks;
			m_treeControl.Dock = DockStyle.Fill;
			m_treeControl.AllowDrop = true;
			// The bookmark folder itself is hidden; its children appear as top-level nodes.
			m_treeControl.ShowRoot = false;
			m_treeControl.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			m_treeControl.ImageList = ResourceUtil.GetImageList16();

			// attach events used to support editing
			m_treeControl.DragOver += new DragEventHandler(treeControl_DragOver);
			m_treeControl.DragDrop += new DragEventHandler(treeControl_DragDrop);
			m_treeControl.MouseDown += new MouseEventHandler(treeControl_MouseDown);
			m_treeControl.MouseUp += new MouseEventHandler(treeControl_MouseUp);
			m_treeControl.NodeLabelEdited += new EventHandler<TreeControl.NodeEventArgs>(treeControl_NodeLabelEdited);

			m_treeControlAdaptor = new Sce.Atf.Controls.TreeControlAdaptor<DomObject>(m_treeControl);

			// register the tree control with the bookmark icon
			Image bookmarkImage = imageService.GetImage(Resources.BookmarkImage);
			// Passing this as the client ties the control's activation to this editor's command
			// handling.
			controlHostService.RegisterControl(m_treeControl, m_controlGroup, bookmarkImage, this);

			RegisterCommands(m_commandService);

			return base.Init(plugins);
		}

		/// <summary>
		/// Gets or sets the type of the bookmark control</summary>
		public StandardControlGroup ControlGroup
		{
			get { return m_controlGroup; }
			set { m_controlGroup = value; }
		}

		protected override DomEditorContext SelectContext(IEnumerable<DomEditorContext> openContexts)
		{
			foreach (DomEditorContext context in openContexts)
				if (context is IGameDocument)
					return context;

			return null;
		}

		protected override void Unbind()
		{
			m_rootBookmark = null;
			m_lastHit = null;
			m_treeControlAdaptor.Bind(null, null);
			m_treeAdaptor.Bind(null);
		}

		protected override void Bind()
		{
			// The root is null when the document root is not a project, leaving the tree unbound.
			m_rootBookmark = GetBookmarkFolder(Context.MasterCollection);

			if (m_rootBookmark != null)
			{
				m_treeAdaptor.Bind(m_rootBookmark.InternalObject);
				m_treeControlAdaptor.Bind(m_treeAdaptor, Context.Selection);
			}
		}

		public override ICollection<Path<DomObject>> LogicalSelection
		{
			get
			{
				List<Path<DomObject>> logicalSelection = new List<Path<DomObject>>();
				foreach (Path<DomObject> path in Context.Selection)
				{
					if (path.Last.CanCreateInterface<IBookmark>())
						logicalSelection.Add(path);
				}

				return logicalSelection;
			}
		}

		protected override bool CanInsert(DomObject domObject)
		{
			// Insert adds under m_lastHit, so nothing is taken (dropped or pasted) while no node or
			// root folder is hit.
			return m_lastHit != null && domObject.CanCreateInterface<IBookmark>();
		}

		protected override DomObject Insert(DomObject domObject)
		{
			// Detach first so a node moved within the tree is not parented twice.
			if (domObject.Parent != null)
				domObject.Parent.RemoveChild(domObject);

			// m_lastHit must be non-null here; the drag handlers set it to the hit node's bookmark
			// or to the root folder before Drop runs.
			m_lastHit.InternalObject.AddChild("bookmark", domObject); //This REQUIRES that we drop on a node

			return domObject;
		}

		protected override void OnAttributeChanged(object sender, AttributeEventArgs e)
		{
			m_treeAdaptor.OnAttributeChanged(sender, e);
		}

		protected override void OnValueChanged(object sender, ValueEventArgs e)
		{
			m_treeAdaptor.OnValueChanged(sender, e);
		}

		protected override void OnChildInserted(object sender, ChildEventArgs e)
		{
			m_treeAdaptor.OnChildInserted(sender, e);
		}

		protected override void OnChildRemoved(object sender, ChildEventArgs e)
		{
			m_treeAdaptor.OnChildRemoved(sender, e);
		}

		protected override void OnCollectionReloaded(object sender, CollectionEventArgs e)
		{
			// Rebind only when the bound folder no longer belongs to any collection, meaning the
			// document's collection was replaced.
			if ((m_rootBookmark != null) && (m_rootBookmark.InternalObject.Collection == null))
			{
				// if the contexts collection has been removed/replaced
				Unbind();
				Bind();
			}
		}
		#endregion

		#region ICommandClient Members

		public bool CanDoCommand(object commandTag)
		{
			if (commandTag is Command)
			{
				Command command = (Command)commandTag;
				// Adding needs a target node, which is only known after a click or drag over the
				// tree.
				return command == Command.AddBookmark && m_lastHit != null;
			}
			return false;
		}

		public void DoCommand(object commandTag)
		{
			if (commandTag is Command)
			{
				Command command = (Command)commandTag;

				switch (command)
				{
					case Command.AddBookmark:
						// Wrapping the edits in one logical command makes creating, naming and
						// attaching the bookmark undo as a single step.
						Context.Recorder.DoLogicalCommand(() =>
						{
							// add new bookmark to the "selected" node - even if selected node is a bookmark
							IBookmark bookmark = m_lastHit.CreateBookmark();
							bookmark.Name = Localization.Bookmark;

							// get current camera and use it for the new bookmark
							IRenderableView renderableView = this.Plugins.GetPlugin<IRenderableView>();
							DesignControl activeControl = renderableView.ActiveControl;

							// The bookmark stores the camera of the view that is active when the
							// command runs.
							bookmark.Camera = activeControl.Camera;

							m_lastHit.SubBookmarks.Add(bookmark);
						}, "Add Bookmark");
						break;

				}
			}
		}

		public void UpdateCommand(object commandTag, CommandState state)
		{
			if (commandTag is Command)
			{
				Command command = (Command)commandTag;

				switch (command)
				{
					case Command.AddBookmark:
						break;

				}
			}
		}
		#endregion

		#region Event handlers
		private void treeControl_DragOver(object sender, DragEventArgs e)
		{
			e.Effect = DragDropEffects.None;

			// find the item that the mouse is over (special case: if there is no hit-item, select the root object)
			System.Drawing.Point pt = m_treeControl.PointToClient(new System.Drawing.Point(e.X, e.Y));
			// DragOver recomputes the target every time so Insert sees the node currently under
			// the cursor.
			DomObject domObject = m_treeControlAdaptor.GetItemAt(pt);
			// An empty area targets the root folder, so a drop outside any node appends at the top
			// level.
			if (domObject == null)
				m_lastHit = m_rootBookmark;
			else
				m_lastHit = domObject.CreateInterface<IBookmark>();

			// if our drop object type is acceptable, set the DragEvent effect
			ICollection<DomObject> domObjects = this.Convert(e.Data);
			if (domObjects != null && m_lastHit != null)
				e.Effect = DragDropEffects.Link;
		}

		private void treeControl_DragDrop(object sender, DragEventArgs e)
		{
			// find the item that the mouse is over (special case: if there is no hit-item, select the root object)
			System.Drawing.Point pt = m_treeControl.PointToClient(new System.Drawing.Point(e.X, e.Y));
			DomObject domObject = m_treeControlAdaptor.GetItemAt(pt);
			if (domObject == null)
				m_lastHit = m_rootBookmark;
			else
				m_lastHit = domObject.CreateInterface<IBookmark>();

			ICollection<DomObject> domObjects = this.Convert(e.Data);
			this.Drop(domObjects);
		}

		private void treeControl_MouseDown(object sender, MouseEventArgs e)
		{
			// find the item that the mouse is over (special case: if there is no hit-item, select the root object)
			DomObject domObject = m_treeControlAdaptor.GetItemAt(new System.Drawing.Point(e.X, e.Y));
			if (domObject == null)
			{
				m_lastHit = m_rootBookmark;
				return;
			}

			// A node that is not a bookmark yields null here, and a left click on it leaves the
			// view's camera as it is.
			m_lastHit = domObject.CreateInterface<IBookmark>();

			if (e.Button == MouseButtons.Left && m_lastHit != null)
			{
				
				IRenderableView renderableView = this.Plugins.GetPlugin<IRenderableView>();
				DesignControl activeControl = renderableView.ActiveControl;
				// A left click copies the bookmark's camera into the active view rather than
				// sharing the instance.
				activeControl.Camera.Init(m_lastHit.Camera);
			}
		}


		private void treeControl_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				// get the right clicked item
				System.Drawing.Point clientPoint = new System.Drawing.Point(e.X, e.Y);
				DomObject domObject = m_treeControlAdaptor.GetItemAt(clientPoint);

				List<object> tags = new List<object>();

				// add a command for this lister
				tags.Add(Command.AddBookmark);

				// add commands for any client
				tags.AddRange(this.GetPopupCommandTags(domObject));

				// convert to screen
				System.Drawing.Point screenPoint = m_treeControl.PointToScreen(clientPoint);

				// pop up context menu
				m_commandService.RunContextMenu(tags, screenPoint);
			}
		}

		private void treeControl_NodeLabelEdited(object sender, TreeControl.NodeEventArgs e)
		{
			DomObject domObject = (DomObject)e.Node.Tag;
			INameable nameable = domObject.CreateInterface<INameable>();

			if (nameable != null)
			{
				// The rename goes through the recorder so it can be undone.
				Context.Recorder.DoLogicalCommand(() =>
				{
					nameable.Name = e.Node.Label;
				}, Localization.EditLabel);
			}
		}
		#endregion

		#region Private classes
		private class BookmarkTreeAdaptor : DomTreeAdaptor
		{
            public override void GetInfo(DomObject item, Pridaren.Editors.Models.ItemInfo info)
			{
				base.GetInfo(item, info);
				IBookmark b = item.CreateInterface<IBookmark>();
				// Non-bookmarks and bookmarks without children are shown without an expander.
				info.IsLeaf = (b == null || b.SubBookmarks.Count == 0);
			}
		}
		#endregion

        private IBookmark GetBookmarkFolder(DomCollection collection)
        {
            IBookmark bookmarkFolder = null;
            IProject project = collection.RootDomObject.CreateInterface<IProject>();
            if (project != null)
                bookmarkFolder = project.GetFolder<IBookmark>();
            return bookmarkFolder;
        }

        private void RegisterCommands(ICommandService commandService)
        {
            CommandServices.RegisterCommand(
                commandService,
                Command.AddBookmark,
                StandardMenu.Edit,
                StandardCommandGroup.EditAdd,
                Localization.Add + "/" + Localization.Bookmark,
                Localization.Add + " " + Localization.Bookmark,
                Keys.None,
                null,
                CommandVisibility.ContextMenu,
                this);
        }
    }
}
