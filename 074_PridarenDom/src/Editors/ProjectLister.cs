using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using Pridaren.Collections;
using Pridaren.Editors.Models;
using Sce.Atf.Controls;
using Pridaren.Editors.PropertyEditing;

using Pridaren.Controls;
using Pridaren.DataBinding;
using Pridaren.Editors;
using Pridaren.Editors.Commands;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Selection;
using Pridaren.Editors.Services;
using Pridaren.Util;

namespace Pridaren.Dom.Editors
{
	/// <summary>
	/// Edits the content of a Project represented as an outline tree view</summary>
	public class ProjectLister : DomEditor
	{
		
		/// <summary>
		/// Creates a project lister with the default control name</summary>
		public ProjectLister()
			: this(Localization.Project)
		{
		}


		/// <summary>
		/// Constructor that takes a control name.
		/// Allows deriving classes to provide their own names </summary>
		/// <param name="controlName">Name for the tree control</param>
		public ProjectLister(string controlName)
		{
			m_controlName = controlName;
		}


		protected override bool Init(PluginDictionary plugins)
		{

			m_commandService = plugins.GetPlugin<ICommandService>();
			IControlHostService controlHost = plugins.GetPlugin<IControlHostService>();

			m_sourceControlService = plugins.TryGetPlugin<ISourceControlService>();
			if (m_sourceControlService != null)
			{
				m_sourceControlService.StatusChanged += sourceControl_StatusChanged;
			}

			m_selectionAdaptor = new SelectionAdaptor();

			m_treeControl = new TreeControl();
			m_treeControl.Text = m_controlName;
			m_treeControl.AllowDrop = true;
			m_treeControl.SelectionMode = SelectionMode.MultiExtended;
			m_treeControl.ImageList = ResourceUtil.GetImageList16();
			m_treeControl.StateImageList = ResourceUtil.GetImageList13();
			m_treeControl.DragOver += treeControl_DragOver;
			m_treeControl.DragDrop += treeControl_DragDrop;
			m_treeControl.MouseDown += treeControl_MouseDown;
			m_treeControl.MouseUp += treeControl_MouseUp;
			m_treeControl.NodeLabelEdited += treeControl_NodeLabelEdited;

			m_treeControlAdaptor = new TreeControlAdaptor<object>(m_treeControl);
			m_treeControlAdaptor.AutoExpand = true;
			
			m_treeAdaptor = GetAdaptor();
			
			// Hook up filtering control

			m_filterTreeView = new FilteredTreeView(m_treeAdaptor, m_treeControlAdaptor);
			this.TreeControl.Controls.Add(m_filterTreeView.Control);
			// Putting the filter control at child index 0 puts it in front of the other controls
			// in the tree.
			this.TreeControl.Controls.SetChildIndex(m_filterTreeView.Control, 0);
			m_filterTreeView.AddFilter("Search Name", null, DomNameFilter);
			m_filterTreeView.Control.Visible = false;

			controlHost.RegisterControl(m_treeControl, m_controlGroup, s_packageImage, this);
			
			var settingsService = plugins.GetPlugin<ISettingsService>();
			var descriptors = new PropertyDescriptorCollection(new PropertyDescriptor[]
			{
				new BoundPropertyDescriptor(this, "Indent", Localization.Indentation, null, Localization.IndentationDescription),
			});
			// Registers the same Indent descriptor both as app settings under a fixed Guid and as
			// a per-editor user setting.
			settingsService.RegisterSettings(new Guid("{8D2EDCA0-0D8A-4bf3-A8EF-5F215BC1DDEC}"), descriptors);
			settingsService.RegisterUserSettings(Localization.Editors + "/" + m_controlName, descriptors);
			
			DomLogicalHierarchy.HierarchyChanged += logicalHierarchyChanged;

			return base.Init(plugins);
		}


		public string ControlName
		{
			get { return m_controlName; }
			set { m_controlName = value; }
		}

		public StandardControlGroup ControlGroup
		{
			get { return m_controlGroup; }
			set { m_controlGroup = value; }
		}

		/// <summary>
		/// Gets the tree control that this editor populates</summary>
		public TreeControl TreeControl
		{
			get { return m_treeControlAdaptor.TreeControl; }
		}
		
		/// <summary>
		/// The field starts at 12, while the DefaultValue attribute says 6. The setter pushes the
		/// value to the control only once the control exists.
		/// </summary>
		private int m_indent=12;
		/// <summary>
		/// Gets or sets the indentation of child nodes below their parents in the tree, in pixels.</summary>
		[DefaultValue(6)]
		public int Indent
		{
			get { return m_indent; }
			set
			{ 
				m_indent = value;
				if (m_treeControl != null)
					m_treeControl.Indent=value;
			}
		}
		
		/// <summary>
		/// Gets or sets if filtering is enabled</summary>
		public bool FilteringEnabled
		{
			get { return m_filterTreeView.Enabled; }
			set { m_filterTreeView.Enabled = value; }
		}

		/// <summary>
		/// Return a custom ITreeAdaptor<object> instance
		/// </summary>
		protected virtual ProjectAdaptor GetAdaptor()
		{
			return new ProjectAdaptor(this);

		}

		/// <summary>
		/// Expand the project nodes</summary>
		public void ExpandAll()
		{
			m_treeControl.ExpandAll();
		}

		/// <summary>
		/// Respond to a DragOver event on the tree control; derived classes may override. When overriding,
		/// call this base method to determine whether to allow the transfer item.</summary>
		/// <param name="e">DragEventArgs</param>
		protected virtual void OnTreeControlDragOver(DragEventArgs e)
		{
			// by default, drag and drop is not allowed
			e.Effect = DragDropEffects.None;
			
			// accept Dom Content
			ICollection<DomObject> data = Convert(e.Data);
			if (data != null)
				e.Effect = DragDropEffects.Move;
		}

		/// <summary>
		/// Respond to a DragDrop event on the tree control that was allowed; derived classes
		/// can override. When overriding, call this base method to update the selection.</summary>
		/// <param name="e">DragEventArgs</param>
		protected virtual void OnTreeControlDragDrop(DragEventArgs e)
		{
			Drop(Convert(e.Data));
		}


		/// <summary>
		/// Called when a MouseDown event occurs on the tree control; derived classes can override.</summary>
		/// <param name="e">MouseEventArgs</param>
		protected virtual void OnTreeControlMouseDown(MouseEventArgs e) { }

		/// <summary>
		/// Called when a MouseUp event occurs on the tree control; derived classes can override.</summary>
		/// <param name="e">MouseEventArgs</param>
		protected virtual void OnTreeControlMouseUp(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				// Popup a context menu

				List<object> popupCommandList = new List<object>(GetPopupCommandTags(m_lastHit));
				 // Context menu commands are taken from the item under the cursor at mouse-up,
				 // with the point converted to screen coordinates.
				 var ptScreen=TreeControl.PointToScreen(new Point(e.X, e.Y));
				 m_commandService.RunContextMenu(popupCommandList, ptScreen);
			}

		}

		private bool DomTypeFilter(object item, string pattern)
		{
			DomObject domObject = item as DomObject;
			
			if ((domObject != null) &&
				(domObject.Type.Name.Name.IndexOf(pattern,StringComparison.InvariantCultureIgnoreCase) != -1))
				return true;
			return false;
		}
		
		private bool DomNameFilter(object item, string pattern)
		{
			if (string.IsNullOrEmpty(pattern))
				return true;
			
			DomObject domObject = item as DomObject;
			if (domObject != null)
			{
				object attr = domObject.TryGetAttribute("name");
				if (attr != null)
				{
					string name = attr as string;
					if ((name != null) &&
						(name.IndexOf(pattern, StringComparison.InvariantCultureIgnoreCase) != -1))
						return true;
				}
			}	
			return false;
		}

		/// <summary>
		/// Returns a DomEditorContext to use for binding this editor to its Project data. Returns
		/// the first open context whose collection holds a project, or null if there is none.</summary>
		/// <returns>DomEditorContext to use for binding</returns>
		protected override DomEditorContext SelectContext(IEnumerable<DomEditorContext> openContexts)
		{
			foreach (var context in openContexts)
			{
				if (GetProject(context.MasterCollection) != null)
					return context;
			}
			return null;

		}

		/// <summary>
		/// Unbinds the editor from the data model. Used to implement the Service version,
		/// but can also be called by user code when intending to change the Project.</summary>
		protected override void Unbind()
		{
			m_project = null;
			m_lastHit = null;

			// Clears the tree binding before the adaptor's root, so the control stops reading from
			// the old root.
			m_treeControlAdaptor.Bind(null, null);
			m_selectionAdaptor.Other = null;
			m_treeAdaptor.Bind(null);
		}

		/// <summary>
		/// Binds the editor to the data model. Used to implement the Service version,
		/// but can also be called by user code when intending to change the Project.</summary>
		protected override void Bind()
		{
			// cache the project interface
			m_project = GetProject(Context.MasterCollection);
			if (m_project != null)
			{
			
				m_treeControlAdaptor.Bind(m_treeAdaptor, m_selectionAdaptor);

				m_treeAdaptor.Bind(m_project.InternalObject);

				// Links the tree's selection to the context's first selection set. Binding happens
				// only when the collection's root exposes a project.
				m_selectionAdaptor.Other = Context.GetSelection(SelectionKeys[0]);
			}
		}

		/// <summary>
		/// Returns whether the given object can be inserted as a child or sibling of the DomObject that
		/// the user hovered over with the last drag or with the last click, or as a child of the project</summary>
		/// <param name="domObject">DomObject to insert</param>
		/// <returns><see langword="true"/> iff the given object can be inserted in the Dom</returns>
		protected override bool CanInsert(DomObject domObject)
		{
			// check the last thing clicked, which could have been an empty spot in the tree.
			var parentObject = m_lastHit as DomObject;
			if (parentObject != null)
			{			
				// don't let an object be inserted into itself or its own parent
				if ((domObject.Parent == parentObject) || (parentObject == domObject))
					return false;
				
				// Only objects that already have a parent can fill a reference. The slot parent is
				// the node one level up the tree from the hovered item.
				if (domObject.Parent != null)
				{
					var xRef = parentObject.CreateInterface<IDomObjectReference>();
					if (xRef != null)
					{
						var slotParent = GetLogicalParentAt(m_clientPoint);

						if (slotParent != null)
						{

							var slotHandler = slotParent.CreateInterface<ISlotHandler>();
							if (slotHandler != null)
							{
								return slotHandler.CanReplace(xRef, domObject);
							}

							return xRef.CanReference(domObject);
						}

					}
				}

			
				return DomLogicalHierarchy.CanAddChild(parentObject, domObject);
			}
	

			// check slots
			var slot = m_lastHit as ObjectSlot;
			// An ObjectSlot target needs the dropped object to already have a parent, the same
			// rule as for references.
			if (slot != null && domObject.Parent != null )
			{


				var parent2 = GetLogicalParentAt(m_clientPoint);
				if (parent2 != null)
				{
					var slotHandler = parent2.CreateInterface<ISlotHandler>();
					if (slotHandler != null)
						return slotHandler.CanAddSlot(slot, domObject);
				}
				return slot.CanAdd(domObject);
			}

			return false;
		}

		/// <summary>
		/// Inserts the given object into the Dom as a child of the DomObject that the user hovered over
		/// with the last drag, as the reference of a hovered-over prototype, or into a hovered-over slot</summary>
		/// <param name="domObject">DomObject to insert</param>
		/// <returns>The inserted DomObject</returns>
		protected override DomObject Insert(DomObject domObject)
		{
			
			var parentObject = m_lastHit as DomObject;		
			if (parentObject != null)
			{
				// If we are dropping onto a prototype, replace the reference it holds
				
				var prototype = parentObject.CreateInterface<IDomObjectReference>();
				if (prototype != null)
				{
					var slotParent = GetLogicalParentAt(m_clientPoint);
					if (slotParent != null)
					{
						var slotHandler = slotParent.CreateInterface<ISlotHandler>();
						if (slotHandler != null)
						{
							slotHandler.Replace(prototype, domObject);
						}
						else
						{
							// Default action replaces the prototype with a new one
							// referencing the dropped object
						
							var parentType = parentObject.MetaElement;
							// Removes the old prototype before adding a new one of the same
							// element type, so the element's child count stays within its limit.
							slotParent.RemoveChild(parentObject);
					
							var prot = slotParent.CreateChild(parentType);
							var reference = prot.CreateInterface<IDomObjectReference>();
							reference.InternalReference = domObject;
							
							slotParent.AddChild(parentType, prot);
						}
					}
				}
				else
				{
					// Detaches the object from its current parent before reparenting, so it never
					// sits under two parents.
					if (domObject.Parent != null)
						domObject.Parent.RemoveChild(domObject);
				
					DomLogicalHierarchy.AddChild(parentObject, domObject);
				}
			}
			else
			{
				// check slots
				var slot = m_lastHit as ObjectSlot;
				var parent2 = GetLogicalParentAt(m_clientPoint);
				if (parent2 != null)
				{
					var slotHandler = parent2.CreateInterface<ISlotHandler>();
					if (slotHandler != null)
					{
						slotHandler.AddSlot(slot, domObject);

					}
					else
					{
						slot.Add(domObject);
					}
				}
			}

			return domObject;
		}


		/// <summary>
		/// Called when an object's attributes change</summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event args</param>
		protected override void OnAttributeChanged(object sender, AttributeEventArgs e)
		{
			m_treeAdaptor.OnAttributeChanged(sender, e);
			m_filterTreeView.CacheDirty = true;

		}

		/// <summary>
		/// Called when an attribute's value has changed</summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event args</param>
		protected override void OnValueChanged(object sender, ValueEventArgs e)
		{
			m_treeAdaptor.OnValueChanged(sender, e);
			m_filterTreeView.CacheDirty = true;
		}

		/// <summary>
		/// Called when an object has been inserted</summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event args</param>
		protected override void OnChildInserted(object sender, ChildEventArgs e)
		{
			m_treeAdaptor.OnChildInserted(sender, e);
		}
		
		/// <summary>
		/// Called when an object has been removed</summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event args</param>
		protected override void OnChildRemoved(object sender, ChildEventArgs e)
		{
			m_treeAdaptor.OnChildRemoved(sender, e);
		}

		/// <summary>
		/// Called when collection is reloaded
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event args</param>
		protected override void OnCollectionReloaded(object sender, CollectionEventArgs e)
		{
			// Rebind if project object is no longer bound
			if (m_project != null && m_project.InternalObject.Collection == null)
			{
				Unbind();
				Bind();
			}
		}



		/// <summary>
		/// Called when a DragOver event occurs on the tree control</summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event args</param>
		private void treeControl_DragOver(object sender, DragEventArgs e)
		{
			
			// Drag coordinates are in screen space. They are stored as client coordinates because
			// CanInsert and Insert reuse them to find slot parents.
			m_clientPoint = m_treeControl.PointToClient(new Point(e.X, e.Y));
			m_lastHit = m_treeControlAdaptor.GetItemAt(m_clientPoint);
			OnTreeControlDragOver(e);

		}

		/// <summary>
		/// Called when a DragDrop event occurs on the tree control</summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event args</param>
		private void treeControl_DragDrop(object sender, DragEventArgs e)
		{
			m_clientPoint = m_treeControl.PointToClient(new Point(e.X, e.Y));

			m_lastHit = m_treeControlAdaptor.GetItemAt(m_clientPoint);
			OnTreeControlDragDrop(e);
		}

		/// <summary>
		/// Called when a MouseDown event occurs on the tree control</summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event args</param>
		private void treeControl_MouseDown(object sender, MouseEventArgs e)
		{
			
			m_lastHit = m_treeControlAdaptor.GetItemAt(new Point(e.X, e.Y));
			OnTreeControlMouseDown(e);
		}

		/// <summary>
		/// Called when a MouseUp event occurs on the tree control</summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event args</param>
		private void treeControl_MouseUp(object sender, MouseEventArgs e)
		{
			
			m_lastHit = m_treeControlAdaptor.GetItemAt(new Point(e.X, e.Y));
			OnTreeControlMouseUp(e);
		}

		/// <summary>
		/// Happens when a node's label is edited</summary>
		/// <param name="sender">event sender</param>
		/// <param name="e">Event args</param>
		private void treeControl_NodeLabelEdited(object sender, TreeControl.NodeEventArgs e)
		{
			var domObject = e.Node.Tag as DomObject;
			if (domObject != null)
			{
				INameable nameable = domObject.CreateInterface<INameable>();
				if (nameable != null)
				{
					// An empty label is rejected by restoring the current name. Other renames go
					// through the recorder as one logical command.
					if (e.Node.Label != String.Empty)
					{
						Context.Recorder.DoLogicalCommand(() => nameable.Name = e.Node.Label, Localization.EditLabel);
					}
					else
					{
						// User has entered an empty label, reject it
						e.Node.Label = nameable.Name;
					}
				}
			}			
		}
		
		/// <summary>
		/// called when there is a source control change for redrawing icons</summary>
		/// <param name="sender">sender event</param>
		/// <param name="e">Event args</param>
		private void sourceControl_StatusChanged(object sender, SourceControlEventArgs e)
		{
			if (m_treeAdaptor.Root != null)
				m_treeControlAdaptor.Refresh(m_treeAdaptor.Root);
		}


		private void logicalHierarchyChanged(object sender, DomLogicalHierarchyEventArgs e)
		{
			m_treeControlAdaptor.Refresh(sender);
		}


		/// <summary>
		/// Tree control adaptor that needs to be accessed using the Lock() mechanism</summary>
		protected TreeControlAdaptor<object> TreeControlAdaptor
		{
			get { return m_treeControlAdaptor; }
		}

		/// <summary>
		/// Gets the item (if any) that was last passed to a handler for mouse-down, mouse-up, or drag-over events</summary>
		protected object LastHitObject
		{
			get { return m_lastHit; }
		}

		/// <summary>
		/// Gets the project interface of the given collection's root object</summary>
		private IProject GetProject(DomCollection collection)
		{
			return collection.RootDomObject.CreateInterface<IProject>();
		}

		/// <summary>
		/// Gets the logical parent of the item at the given client point, or null</summary>
		private DomObject GetLogicalParentAt(Point clientPoint)
		{
			DomObject parent = null;
			Path<object> path = m_treeControlAdaptor.GetPathAt(clientPoint);
			if (path != null && path.Count > 1)
			{
				// The logical parent is the second-to-last item on the hit path. A root-level item
				// (path length 1) has none, so null is returned.
				parent = path[path.Count - 2] as DomObject;
			}
			return parent;
		}

		private string m_controlName;
		private TreeControl m_treeControl;
		private TreeControlAdaptor<object> m_treeControlAdaptor;
		private ProjectAdaptor m_treeAdaptor;
		private SelectionAdaptor m_selectionAdaptor;
		private IProject m_project;
		private object m_lastHit;
		private Point m_clientPoint;
		private StandardControlGroup m_controlGroup;
		private ICommandService m_commandService;
		private ISourceControlService m_sourceControlService;
		private FilteredTreeView m_filterTreeView;

		private static Image s_packageImage = ResourceUtil.GetImage16(Resources.PackageImage);

		#region SelectionAdaptor

		private class SelectionAdaptor : MultiSelectionAdaptor<Path<DomObject>, Path<object>>
		{


			/// <summary>
			/// Convert Path(object) to Path(DomObject)</summary>
			protected override Path<DomObject> Convert(Path<object> path)
			{
				// Paths ending in something other than a DomObject, such as a slot, convert to
				// null and so are not forwarded as DOM selection.
				var lastObj = path.Last as DomObject;
				if (lastObj != null)
				{
					return path.Convert<DomObject>();
				}
				return null;
			}

			/// <summary>
			/// Convert Path(DomObject) to Path(object)</summary>
			protected override Path<object> Convert(Path<DomObject> path)
			{
				return path.Convert<object>();
			}
		}

		#endregion

		protected class ProjectAdaptor : ITreeAdaptor<object>
		{
			private static DomObject[] s_emptyDomObjectList = new DomObject[0];
			private static object[] s_emptyChildList = new object[0];
			private object m_lock = new Object();
			private Set<DomObject> m_invalid = new Set<DomObject>();

			public ProjectAdaptor(ProjectLister projectLister)
			{

				m_projectLister = projectLister;
				// Refreshes are batched on a 100 ms guard tied to the tree control. The lister's
				// m_treeControl must already exist when this adaptor is built, so GetAdaptor runs
				// after the control is created in Init.
				m_updateGuard = new UpdateGuardTimer(m_projectLister.m_treeControl, 100);
				m_updateGuard.Update += updateGuard_Update;
			}

			public void Bind(DomObject root)
			{
				// Binding the same root twice does nothing. A new root cancels any pending batched
				// refresh, because queued nodes belong to the old tree.
				if (m_root != root)
				{
					m_updateGuard.Stop();

					m_root = root;
					OnReloaded();
				}
			}

			public object Root
			{
				get { return m_root; }
			}

			public event EventHandler<ItemInsertedEventArgs<object>> ItemInserted;
			public event EventHandler<ItemRemovedEventArgs<object>> ItemRemoved;
			public event EventHandler<ItemChangedEventArgs<object>> ItemChanged;
			public event EventHandler Reloaded;


			public virtual IEnumerable<object> GetChildren(object parent)
			{
				if (CanFilter())
				{
					return m_projectLister.m_filterTreeView.GetFilteredChildren(parent);
				}
				var po = parent as DomObject;
				if (po != null)
				{
					List<object> children = new List<object>();
					var projectLister = po.CreateInterface<ITreeListable>();
					if (projectLister != null)
					{
						foreach (DomObject obj in projectLister.GetListableChildren())
						{
							children.Add(obj);
						}
					}
					else
					{
						foreach (DomObject obj in DomLogicalHierarchy.GetChildren(po))
						{
							children.Add(obj);
						}
					}
				
					var slotHandler = po.CreateInterface<ISlotHandler>();
					if (slotHandler != null)
					{
						foreach (var obj in slotHandler.GetSlots())
						{
							children.Add(obj);
						}
					}
					else
					{
						// Include any remaining reference slots that need to be shown
						foreach (var element in po.Type.Children)
						{
							// Adds a placeholder slot for each reference child element that is not
							// yet full. Example: MaxOccurs 2 with 1 existing child still shows one
							// empty slot.
							if (element.Type.HasRegisteredInterface<IDomObjectReference>())
							{
								if (po.GetChildren(element).Count < element.MaxOccurs)
								{
									children.Add(new ObjectSlot(po, element));
								}
							}
						}
					}
					

					// Sorts as plain objects first, then reference objects, then empty slots, each
					// group by name.
					children.Sort(Compare);
					return children;
				}
				
				return s_emptyChildList;
			}

			public virtual bool HasChildren(object parent)
			{
				if (CanFilter())
				{
					return !m_projectLister.m_filterTreeView.IsLeaf(parent);
				}
				var po = parent as DomObject;
				if (po != null)
				{
					var projectLister = po.CreateInterface<ITreeListable>();
					if (projectLister != null)
					{
						// Returns on the first child found, so only as much of each enumeration is
						// read as needed. The checks follow the same branches as GetChildren.
						foreach (DomObject obj in projectLister.GetListableChildren())
						{
							return true;
						}
					}
					else
					{
						foreach (DomObject obj in DomLogicalHierarchy.GetChildren(po))
						{
							return true;
						}
					}

					var slotHandler = po.CreateInterface<ISlotHandler>();
					if (slotHandler != null)
					{
						foreach (var obj in slotHandler.GetSlots())
						{
							return true;
						}
					}
					else
					{
						foreach (var element in po.Type.Children)
						{
							if (element.Type.HasRegisteredInterface<IDomObjectReference>())
							{
								if (po.GetChildren(element).Count < element.MaxOccurs)
								{
									return true;
								}
							}
						}
					}
					
				}
				return false;
			}
			public virtual void GetInfo(object item, ItemInfo info)
			{
				var po = item as DomObject;
				if (po != null)
				{
					foreach (var listable in po.CreateInterfaces<IListable>())
					{
						listable.GetInfo(info);
					}

					// Reference objects are labelled with their element name in brackets, and
					// "<missing>" is used when there is no meta element.
					if (po.CanCreateInterface<IDomObjectReference>())
					{
						info.Label = String.Format("[{0}] {1}", po.MetaElement != null ? po.MetaElement.Name : "<missing>", info.Label);
					}

					if (m_projectLister.m_sourceControlService != null)
					{
						var sourceControlled = po.CreateInterface<ISourceControlled>();
						if (sourceControlled != null)
						{
							var status = m_projectLister.m_sourceControlService.GetStatus(sourceControlled.FilePath);


							// Statuses not listed here leave the state image unchanged.
							switch (status)
							{
								case SourceControlStatus.NotManaged:
									info.StateImageIndex = info.StateImageList.Images.IndexOfKey(Controls.Resources.GreenPlusIndicatorImage);
									break;
								case SourceControlStatus.Locked:
									info.StateImageIndex = info.StateImageList.Images.IndexOfKey(Controls.Resources.LockIndicatorImage);
									break;
								case SourceControlStatus.ModifyConflict:
									info.StateImageIndex = info.StateImageList.Images.IndexOfKey(Controls.Resources.RedCheckIndicatorImage);
									break;
								default:
									break;
							}
						}

					}
				}
				var slot = item as ObjectSlot;
				if (slot != null)
				{
					info.Label = slot.Child.Name;
					info.ImageIndex = info.ImageList.Images.IndexOfKey(Resources.ReferenceNullImage);
				}

				// While a filter is active, leaf state and child count come from the filtered
				// view. Example: a node with 3 matching children gets the label "Name(3)".
				if (CanFilter())
				{
					if (m_projectLister.m_filterTreeView.IsLeaf(item))
					{
						info.IsLeaf = true;
					}
					else
					{
						info.IsLeaf = false;
						// Count the number of children being displayed
						var count = 0;
						foreach (var child in m_projectLister.m_filterTreeView.GetFilteredChildren(item))
						{
							count++;
						}
						info.Label = info.Label + "(" + count.ToString() + ")";

					}
				}
				else
				{
					info.IsLeaf = !HasChildren(item);
				}
			}

			public void DoDragDrop(ICollection<Path<object>> items, Control control)
			{
				// Only paths that end in a DomObject are dragged, so slots are dropped from the
				// set. No drag starts if nothing is left.
				var paths = new List<Path<DomObject>>(items.Count);
				foreach (Path<object> path in items)
				{
					var lastItem = path.Last as DomObject;
					if (lastItem != null)
					{
						paths.Add(path.Convert<DomObject>());
					}
				}
				if (paths.Count > 0)
				{
					var pathArray = paths.ToArray();
					control.DoDragDrop(pathArray, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link | DragDropEffects.Scroll);

				}
			}

			/// <summary>
			/// Compares two objects by their Ids</summary>
			protected virtual int Compare(DomObject domObject1, DomObject domObject2)
			{
				string id1 = domObject1.Id;
				string id2 = domObject2.Id;

				// A null Id sorts after a non-null one, and two null Ids compare equal. Example:
				// "a" vs null gives a positive result from CompareTo, and null vs "a" gives 1.
				if (id1 != null)
					return id1.CompareTo(id2);
				if (id2 != null)
					return 1;

				return 0;
			}

			/// <summary>
			/// Compares tree items by type, then by name, then by Id</summary>
			private int Compare(object obj1, object obj2)
			{
				// Sorting by both name and type
				// keep similar types together
				string name1 = string.Empty;
				int type1 = 0;
				GetNameAndType(obj1, ref name1, ref type1);

				string name2 = string.Empty;
				int type2 = 0;
				GetNameAndType(obj2, ref name2, ref type2);

				// Compare types first
				var last = type1.CompareTo(type2);
				if (last == 0)
				{
					// Sort by name
					last = name1.CompareTo(name2);
				}
				// Type 0 items are plain DomObjects; type 1 marks objects that carry a reference
				// and type 2 marks slots. Only plain objects fall back to Id order, so the cast to
				// DomObject is valid there.
				if ((last == 0) && (type1 == 0))
				{
					// Sort by Id
					last = Compare((DomObject)obj1, (DomObject)obj2);
				}
				return last;
			}

			/// <summary>
			/// Leaves name and type at their defaults (empty string and 0) for items that are
			/// neither a DomObject nor an ObjectSlot.
			/// </summary>
			static void GetNameAndType(object obj, ref string name, ref int type)
			{
				var d = obj as DomObject;
			 	if (d != null)
				{
					name = d.MetaElement.Name;
					if (d.CanCreateInterface<IDomObjectReference>())
					{
						type = 1;				
					}
				}
				else
				{
					var slot = obj as ObjectSlot;
					if (slot!=null)
					{
						name = slot.Child.Name;
						type = 2;
					}
				}
			}

			/// <summary>
			/// Handles when Dom Object's attribute changes are sent to the model</summary>
			/// <param name="sender">sender event</param>
			/// <param name="e">Event args</param>
			protected internal virtual void OnAttributeChanged(object sender, AttributeEventArgs e)
			{
				OnItemChanged(new ItemChangedEventArgs<object>(-1, e.DomObject, e.DomObject));
			}

			/// <summary>
			/// Handles when Dom Object's value changes are sent to the model</summary>
			/// <param name="sender">event sender</param>
			/// <param name="e">Event args</param>
			protected internal virtual void OnValueChanged(object sender, ValueEventArgs e)
			{
				OnItemChanged(new ItemChangedEventArgs<object>(-1, e.DomObject, e.DomObject));

			}

			/// <summary>
			/// Raises the ItemChanged event</summary>
			/// <param name="e">Item changed event</param>
			private void OnItemChanged(ItemChangedEventArgs<object> e)
			{
				var handler = ItemChanged;
				if (handler != null)
					handler(this, e);
			}

			/// <summary>
			/// Handles when a child is inserted into the model</summary>
			/// <param name="sender">event sender</param>
			/// <param name="e">Event args</param>
			protected internal virtual void OnChildInserted(object sender, ChildEventArgs e)
			{
				// m_invalid is shared with the timer callback. Both the owning parent and every
				// referencing parent are marked, because a referencing parent's reference slot or
				// label may change too.
				lock (m_lock)
				{
					m_invalid.Add(e.NewChild.Parent);
					foreach (var reference in e.NewChild.GetReferences())
					{
						m_invalid.Add(reference.Parent);
					}
				}
				m_projectLister.m_filterTreeView.CacheDirty = true;
				m_updateGuard.RequestUpdate();
  			}

			/// <summary>
			/// Handles when a child is removed from the model</summary>
			/// <param name="sender">event sender</param>
			/// <param name="e">Event args</param>
			protected internal virtual void OnChildRemoved(object sender, ChildEventArgs e)
			{

				// Marks the old parent and every referencing parent, in the same way as an insert.
				lock (m_lock)
				{
					m_invalid.Add(e.OldChild.Parent);
					foreach (var reference in e.OldChild.GetReferences())
					{
						m_invalid.Add(reference.Parent);
					}
				}
				m_projectLister.m_filterTreeView.CacheDirty = true;
				m_updateGuard.RequestUpdate();
  			}

			/// <summary>
			/// Runs when the update guard timer fires, so inserts and removals that arrive in a
			/// burst are collapsed into one pass over m_invalid.
			/// </summary>
			private void updateGuard_Update(object sender, EventArgs e)
			{

				lock (m_lock)
				{
					// Walks upward from each invalid node until it reaches a node the tree shows.
					// Hidden nodes are swapped for their parent and for the parents of objects
					// that reference them. onceAgainSet keeps a node from being visited twice, so
					// reference cycles still end.
					var nodesToProcess = new Queue<DomObject>(m_invalid);
					m_invalid.Clear();
					var onceAgainSet = new Set<DomObject>();
					while (nodesToProcess.Count > 0)
					{
						DomObject current = nodesToProcess.Dequeue();
						if (!onceAgainSet.Contains(current))
						{
							onceAgainSet.Add(current);
							if (m_projectLister.m_treeControlAdaptor.IsVisible(current))
							{
								m_invalid.Add(current);
							}
							else
							{
								if (current.Parent != null)
									nodesToProcess.Enqueue(current.Parent);
								foreach (var reference in current.GetReferences())
								{
									nodesToProcess.Enqueue(reference.Parent);
								}
							}
						}
					}

					// Holds only the visible nodes from the walk. The set is cleared before
					// refreshing, so anything queued later starts a fresh batch.
					var final = new List<DomObject>(m_invalid);
					m_invalid.Clear();

					foreach (var item in final)
					{
						m_projectLister.m_treeControlAdaptor.Refresh(item);
						
					}
				}
			}

			/// <summary>
			/// Only runs its body when a handler is attached. With no subscriber, the filter state
			/// and cache are left untouched.
			/// </summary>
			protected virtual void OnReloaded()
			{			
				var handler = Reloaded;
				if (handler != null)
				{
					// Turns filtering off while Reloaded handlers rebuild the tree, so they see
					// the full, unfiltered hierarchy. The old state is restored afterwards and the
					// filter cache is reset.
					bool oldFiltering = m_projectLister.FilteringEnabled;
					m_projectLister.FilteringEnabled = false;
					
					handler(this, EventArgs.Empty);

					m_projectLister.FilteringEnabled = oldFiltering;
					m_projectLister.m_filterTreeView.Reset();
				}
			}

			private bool CanFilter()
			{
				return m_projectLister.m_filterTreeView.IsFiltering;
			}

			private DomObject m_root;
			private ProjectLister m_projectLister;
			private UpdateGuardTimer m_updateGuard;
		}

	}
}
